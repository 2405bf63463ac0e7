using UnityEngine;

public class SpikedWallLinkScriptSkulls : MonoBehaviour {

	public tk2dSprite sprite;
	
	public bool isHorizontal;
	
	public SpikedWallScriptSkulls parentWall;
	
	private static readonly string HORZ_SPRITE = "spikedwall_02";
	
	// Use this for initialization
	void Start () {
		// Cached in Start, so the parent wall sets isHorizontal right after instantiating, before
		// Start runs.
		sprite = ((tk2dSprite) GetComponent("tk2dSprite"));
		if (isHorizontal) {
			// Vertical links keep the sprite set on the prefab.
			sprite.SetSprite(HORZ_SPRITE);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
