/*
 * Holds a fixed table of level data and looks rows up by level name. Each of the 56 rows gives the
 * level name, the name shown on the save profile, a second title and a requirement number stored
 * as text. Name lookups compare without regard to case and scan from the first row. They return an
 * empty string or 0 when no row matches. GetUnlocks instead picks the rows of one world whose
 * requirement was crossed between two values.
 */
using UnityEngine;

public class LevelMappingScript {

    /*
     * Mapping from the text seen on save profile, to the name of the level.
     * Ex: "Purple_alt_01" (the level) -> "Challenge 01" (what is seen on save profile)
     */

    public LevelMappingScript()
    {

    }
    
    /// <summary>
    /// The columns are level name, display name, fun name and requirement. The 56 here must match
    /// every loop bound below, since each loop counts to 56 rather than reading the array's length.
    /// </summary>
    public static string[,] mapping = new string[56, 4]
	{ 
		{"Purple_01", 		        "Purple 01",            "Hello World",      "0"}, 
        {"Purple_02", 		        "Purple 02",            "Night Sky",        "3"},
        {"Purple_03", 		        "Purple 03",            "Three's Company",  "7"},
        {"Purple_Scroll_01", 	    "Purple 04",            "Run",              "12"},
        {"Purple_04", 		        "Purple 05",            "Up Down",          "16"},
        {"Purple_Scroll_02", 	    "Purple 06",            "Impending?",       "20"},
        {"Purple_05",               "Purple 07",            "Violet Space",     "24"},
        {"Purple_06",               "Purple 08",            "Indigo Cycles",    "28"},
        {"Purple_Scroll_03",        "Purple 09",            "Quickly",          "32"},
        {"Purple_alt_01", 		    "Challenge 01",         "From Dust",        "36"},
        {"Purple_alt_02", 		    "Challenge 02",         "From Dirt",        "40"},
        {"Purple_alt_03", 		    "Challenge 03",         "From Stone",       "44"},
        {"Purple_alt_04", 		    "Challenge 04",         "From Light",       "48"},
        {"Purple_boss2", 		    "The Vultures",         "Dark Guardians",   "40"},

        {"Blue_01", 		        "Blue 01",              "Igloos",           "0"},
        {"Blue_02", 		        "Blue 02",              "Crystalline",      "3"},
        {"Blue_03", 		        "Blue 03",              "Let it Go",        "7"},
        {"Blue_Scroll_01", 	        "Blue 04",              "Absolute Zero",    "12"},
        {"Blue_04", 		        "Blue 05",              "Yeti Crossing",    "16"},
        {"Blue_Scroll_02", 	        "Blue 06",              "Lazuli Mines",     "20"},
        {"Blue_05",                 "Blue 07",              "Crazy Diamond",    "24"},
        {"Blue_06",                 "Blue 08",              "Froggin'",         "28"},
        {"Blue_Scroll_03",          "Blue 09",              "Fire and Ice",     "32"},
        {"Blue_alt_01", 		    "Challenge 05",         "Silhouette",       "36"},
        {"Blue_alt_02", 	        "Challenge 06",         "Blue Steel",       "40"},
        {"Blue_alt_03", 		    "Challenge 07",         "Midnight Tower",   "44"},
        {"Blue_alt_04", 		    "Challenge 08",         "Winter Overpass",  "48"},
        {"Blue_boss", 		        "Ice Golem",            "Frost Guardian",   "40"},

        {"Green_01", 		        "Green 01",             "Summer Plains",    "0"},
        {"Green_02", 		        "Green 02",             "Ooga Booga",       "3"},
        {"Green_03", 		        "Green 03",             "Three Ways",       "7"},
        {"Green_Scroll_01", 	    "Green 04",             "Spelunker",        "12"},
        {"Green_04", 		        "Green 05",             "Just One Shot",    "16"},
        {"Green_Scroll_02", 	    "Green 06",             "Parkour",          "20"},
        {"Green_05", 		        "Green 07",             "Poison Vial",      "24"},
        {"Green_06", 		        "Green 08",             "A Head Start",     "28"},
        {"Green_Scroll_03", 	    "Green 09",             "Back and Forth",   "32"},
        {"Green_alt_01", 	        "Challenge 09",         "Towers of Brass",  "36"},
        {"Green_alt_02", 	        "Challenge 10",         "There and Back",   "40"},
        {"Green_alt_03", 	        "Challenge 11",         "Tight Fit",        "44"},
        {"Green_alt_04", 	        "Challenge 12",         "Gust of Spring",   "48"},
        {"Green_boss", 		        "Web Weaver",           "Nature's Guardian","40"},

        {"Red_01", 		            "Red 01",               "Dem Bones",        "0"},
        {"Red_02", 		            "Red 02",               "Crimson Spark",    "3"},
        {"Red_03", 		            "Red 03",               "Heating up",       "7"},
        {"Red_Scroll_01", 	        "Red 04",               "Ruby Way",         "12"},
        {"Red_04", 		            "Red 05",               "Patience",         "16"},
        {"Red_Scroll_02", 	        "Red 06",               "Searing Panic",    "20"},
        {"Red_05", 		            "Red 07",               "Aerials",          "24"},
        {"Red_06", 		            "Red 08",               "Critters",         "28"},
        {"Red_Scroll_03", 	        "Red 09",               "Heat Rises",       "32"},
        {"Red_alt_01", 		        "Challenge 13",         "Inferno Hop",      "36"},
        {"Red_alt_02", 		        "Challenge 14",         "Sleeping Volcano", "40"},
        {"Red_alt_03", 		        "Challenge 15",         "Out of the Frying Pan","44"},
        {"Red_alt_04", 		        "Challenge 16",         "In to the Fire",   "48"},
        {"Red_boss", 		        "Red Boss",             "Molten Guardian",  "40"}
	};

    //Given a name of a level: Purple_01, will return the display name: Purple 01, uppercased
    public static string GetDisplayName(string name)
    {
        // For "purple_alt_01" the lowered names match row 9, and the result is "CHALLENGE 01".
        for (int i = 0; i < 56; i++)
        {
            if (name.ToLower().Equals(mapping[i, 0].ToLower()))
                return mapping[i, 1].ToUpper();
        }
        return string.Empty;
    }

    //Given a name of a level: Purple_01, will return the fun name: Hello World, uppercased
    public static string GetFunName(string name)
    {
        // For "Purple_03" the result is "THREE'S COMPANY", and the first matching row wins.
        for (int i = 0; i < 56; i++)
        {
            if (name.ToLower().Equals(mapping[i, 0].ToLower()))
                return mapping[i, 2].ToUpper();
        }
        return string.Empty;
    }
    
    internal static int GetRequirement(string name)
    {
        for (int i = 0; i < 56; i++)
        {
            if (name.ToLower().Equals(mapping[i, 0].ToLower()))
            {
                int requirement = 0;
                // A requirement text that fails to parse leaves requirement at 0, so such a row
                // reads the same as a row whose requirement is "0".
                int.TryParse(mapping[i, 3], out requirement);
                return requirement;
            }
        }
        // An unknown name also gives 0, the same value as the first level of each world, so
        // callers cannot tell the two apart from the result alone.
        return 0;
    }
    public static string [] GetUnlocks(string world, int then, int now)
    {
        // At most three names are returned, and unused slots stay null, so a result may hold null
        // entries.
        string[] unlocks = new string[3];
        int index = 0;
        for (int i = 0; i < 56; i++)
        {
            // The world is matched as a substring of the lowered level name, so "Purple" selects
            // all fourteen Purple rows, the boss row included.
            if (mapping[i, 0].ToLower().Contains(world.ToLower()))
            {
                int requirement = 0;
                int.TryParse(mapping[i, 3], out requirement);
                // A row unlocks only when then is below its requirement and now reaches it. With
                // world "Purple", then 38 and now 40, the rows Purple_alt_02 and Purple_boss2
                // (both 40) are picked, and the third slot stays null.
                if (then < requirement && now >= requirement)
                {
                    unlocks[index] = mapping[i,0];
                    index++;
                    // Once three are found the scan stops early. With then 35 and now 48,
                    // Purple_alt_01, _02 and _03 fill the array, and Purple_alt_04 and
                    // Purple_boss2 are never reached.
                    if (index >= unlocks.Length)
                        return unlocks;
                }
            }
        }
        return unlocks;
    }
}
