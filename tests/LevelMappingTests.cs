/*
 * Checks LevelMappingScript's lookups of display names, pigment requirements and unlocks. A
 * lower-case id still finds "PURPLE 04", and an unknown level needs 0. Counts of 10 and 20 unlock
 * three Purple levels, while 48 and 60 give three null entries.
 */
using Xunit;

public class LevelMappingTests
{
    [Fact]
    public void LevelTable_GivesDisplayNameRequirementAndUnlocks()
    {
        Assert.Equal("PURPLE 04", LevelMappingScript.GetDisplayName("purple_scroll_01"));
        Assert.Equal("CHALLENGE 09", LevelMappingScript.GetDisplayName("Green_alt_01"));
        Assert.Equal("CHALLENGE 16", LevelMappingScript.GetDisplayName("Red_alt_04"));
        Assert.Equal(16, LevelMappingScript.GetRequirement("Purple_04"));
        Assert.Equal(0, LevelMappingScript.GetRequirement("Nowhere"));
        Assert.Equal(new[] { "Purple_Scroll_01", "Purple_04", "Purple_Scroll_02" }, LevelMappingScript.GetUnlocks("Purple", 10, 20));
        Assert.Equal(new string[3], LevelMappingScript.GetUnlocks("Purple", 48, 60));
    }
}
