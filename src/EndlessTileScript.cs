/*
 * Carries a 4-by-2 integer array and disables its own updates on Start.
 */
using UnityEngine;

public class EndlessTileScript : MonoBehaviour {
	public int[,] array = new int[4, 2];
	
	void Start () {
		enabled = false;
	}
}
