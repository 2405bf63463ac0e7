using UnityEngine;
using Xunit;

/// <summary>Platforms, traps and switches (issue 16).</summary>
public class PlatformTests
{
    [Fact]
    public void Decorations_TurnFadeAndSnap()
    {
        Play.NewWorld("Purple_01");
        var exit = new GameObject("Exit").AddComponent<ExitScript>();
        var slow = new GameObject("Slow").AddComponent<SlowRotateScript>();
        slow.speed = 90;
        var spin = new GameObject("Spin").AddComponent<RotateScript>();
        var cloud = new GameObject("Cloud");
        cloud.AddComponent<tk2dSprite>();
        var fader = cloud.AddComponent<CloudFaderScript>();
        fader.start_rotation = 45;
        var round = new GameObject("Round").AddComponent<RounderScript>();
        round.transform.position = new Vector3(10.4f, -3.6f, 0.5f);

        Play.Frames(60);
        Assert.Equal(330, exit.transform.eulerAngles.z, 1);
        Assert.Equal(90, slow.transform.eulerAngles.z, 1);
        Assert.InRange(spin.transform.eulerAngles.z, 196 * 0.775f - 2, 196 * 1.225f + 2);
        Assert.Equal(45, cloud.transform.eulerAngles.z, 1);
        Assert.Equal(new Vector3(10, -4, 0), round.transform.position);
        Assert.False(round.enabled);
        float low = 1, high = 0;
        for (int i = 0; i < 30; i++)
        {
            Play.Frames(1);
            float a = cloud.GetComponent<tk2dSprite>().color.a;
            low = Mathf.Min(low, a);
            high = Mathf.Max(high, a);
        }
        Assert.InRange(low, 0f, 0.25f);
        Assert.InRange(high, 0.75f, 1.1f);
    }
}
