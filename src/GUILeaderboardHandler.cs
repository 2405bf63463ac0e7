/*
 * Leaderboard GUI component that disables itself on Start; Update and Init are empty.
 */
using UnityEngine;

public class GUILeaderboardHandler : GUIParentScript {


	void Start () {
		this.enabled = false;
	}
	
	void Update () {
		
	}

	internal void Init(){
	}
}
