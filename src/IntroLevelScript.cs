/*
 * Runs the intro timeline. Once the player and camera are found through MainScript, it fires
 * one-shot events by time since level load: shakes, then waking the player with a blink.
 */
using UnityEngine;

public class IntroLevelScript : MonoBehaviour
{
	private void Start()
	{
		this.mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
	}

	private void Update()
	{
		// This is retried every frame until MainScript has a player; isSleeping is set only on the
		// frame it is first found.
		if (this.player == null)
		{
			this.player = this.mainScript.player;
			if (this.player == null)
			{
				return;
			}
			this.player.isSleeping = true;
		}
		if (this.cameraScript == null)
		{
			this.cameraScript = this.mainScript.mainCamera;
			if (this.cameraScript == null)
			{
				return;
			}
		}
		// index is set to 0, 1, 2, 3 each frame, so each slot of events is only ever set true once
		// and never cleared. Shakes come at 5 s and 10 s.
		this.index = 0;
		if ((!this.events[this.index]) && Time.timeSinceLevelLoad > 5f)
		{
			this.cameraScript.Shake(7f, 1f);
			this.events[this.index] = true;
		}
		this.index = 1;
		if ((!this.events[this.index]) && Time.timeSinceLevelLoad > 10f)
		{
			this.cameraScript.Shake(11f, 1f);
			this.events[this.index] = true;
		}
		this.index = 2;
		if ((!this.events[this.index]) && Time.timeSinceLevelLoad > 11f)
		{
			// The player wakes at 11 s, one second after the second shake.
			this.player.isSleeping = false;
			this.player.Blink();
			this.events[this.index] = true;
		}
		this.index = 3;
		if ((!this.events[this.index]) && Time.timeSinceLevelLoad > 15f)
		{
			this.events[this.index] = true;
		}
	}

	private MainScript mainScript;

	private MarioScript player;

	private CameraScript cameraScript;

	private int index;

	/// <summary>
	/// Only slots 0 to 3 are used here.
	/// </summary>
	private bool[] events = new bool[32];
}
