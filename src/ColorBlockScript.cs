using UnityEngine;

public class ColorBlockScript : MonoBehaviour {

	/// <summary>
	/// Type values are 0 red, 1 green and 2 blue; the default -1 matches none of them.
	/// </summary>
	private const int TYPE_RED = 0;
	private const int TYPE_GREEN = 1;
	private const int TYPE_BLUE = 2;
	public int type = -1;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
