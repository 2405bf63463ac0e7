using UnityEngine;

/// <summary>
/// A grey block that takes on full colour once the player has touched it.
/// </summary>
public class GreyBlockScript : MonoBehaviour {
	public bool touched;

	public static void touch(GreyBlockScript block) {
		if (block == null || block.touched) { return; }
		block.touched = true;
		block.GetComponent<tk2dSprite>().color = Color.white;
	}
}
