using UnityEngine;
using Xunit;

public class IntroTests
{
    /// <summary>An intro scene: the MainScript object, ground, the player, the intro's timeline object, a blue wizard and two pixies.</summary>
    [Fact]
    public void Intro()
    {
        Play.NewWorld("Purple_Intro");
        new GameObject("MainScript").AddComponent<MainScript>();
        Play.Box("Ground", new Vector3(0, -16, 0), new Vector3(4000, 32, 1), MainScript.LAYER_GROUND);
        new GameObject("IntroLevel").AddComponent<IntroLevelScript>();
        var hue = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(0, 16, 0), Quaternion.identity)).GetComponent<MarioScript>();
        var anim = hue.GetComponent<tk2dSpriteAnimator>();
        var pixies = new IntroPixieAnimatorScript[2];
        for (int i = 0; i < 2; i++)
        {
            pixies[i] = new GameObject("IntroPixie", typeof(tk2dSpriteAnimator)).AddComponent<IntroPixieAnimatorScript>();
            pixies[i].transform.position = new Vector3(100 + 50 * i, 80, 0);
        }
        var wizard = new GameObject("BlueWizard", typeof(tk2dSprite), typeof(tk2dSpriteAnimator)).AddComponent<IntroWizardAnimatorScript>();
        wizard.transform.position = new Vector3(300, 80, 0);
        wizard.projectile = new GameObject("Bubble");
        wizard.pixies_to_bubble = pixies;
        CameraScript cam = MainScript.m_instance.mainCamera;

        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(4.9f);
        Assert.True(hue.isSleeping && anim.IsPlaying("Sleeping"));
        Assert.Equal(0f, hue.transform.position.x);
        Assert.Equal(0f, cam.shake_intensity);
        Assert.True(pixies[0].GetComponent<tk2dSpriteAnimator>().IsPlaying("PixieFlash"));
        Assert.True(wizard.GetComponent<tk2dSpriteAnimator>().IsPlaying("BlueIdle"));
        Play.Seconds(0.2f);
        Assert.InRange(cam.shake_intensity, 5f, 7f);
        Play.Seconds(5f);
        Assert.InRange(cam.shake_intensity, 9f, 11f);
        Assert.Equal(0f, hue.transform.position.x);
        Play.Seconds(1f);
        Assert.False(hue.isSleeping);
        Assert.True(anim.IsPlaying("Blink"));
        Play.Seconds(1f);
        Assert.True(hue.transform.position.x > 50, "ran " + hue.transform.position.x);

        wizard.GetComponent<tk2dSprite>().scale.z = 2; // the scene's animation turns the wizard to his cast
        Play.Frames(1);
        Assert.True(wizard.GetComponent<tk2dSpriteAnimator>().IsPlaying("BlueCast"));
        Assert.True(Play.Until(() => pixies[0].bubble && pixies[1].bubble, 2f));
        Play.Frames(2);
        Assert.True(pixies[1].GetComponent<tk2dSpriteAnimator>().IsPlaying("PixieBubble"));
        Assert.Null(GameObject.Find("Bubble(Clone)"));
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }
}
