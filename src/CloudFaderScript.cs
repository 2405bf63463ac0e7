/*
 * Pulses a tk2d sprite's alpha between about 0.25 and 0.75 while turning it around the world Z
 * axis at speed degrees per second, starting from start_rotation.
 */
using UnityEngine;

public class CloudFaderScript : MonoBehaviour 
{
	private tk2dSprite sprite;
	private bool direction = false; //true for up, false for down
	private float alpha = .75f;
	public float rate = 16;
	public float speed;
	public float start_rotation;

	// Use this for initialization
	void Start () 
	{
		sprite = this.GetComponent<tk2dSprite>();
		transform.Rotate(Vector3.forward*start_rotation, Space.World);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// A rate of 0 freezes the alpha and leaves the sprite colour alone, but rotation goes on.
		// The bounds are soft: at rate 16 a 60 fps frame moves alpha by about 0.27.
		if (rate != 0) {
			if(direction)
			{
				if(alpha < .75)
				{
					alpha += Time.deltaTime * rate;
				}
				else
				{
					direction = false;
				}
			}
			else
			{
				if(alpha > .25)
				{
					alpha -= Time.deltaTime * rate;
				}
				else
				{
					direction = true;
				}
			}
			
			Color col = sprite.color;
			col.a = alpha;
			sprite.color = col;
		}
		
		transform.Rotate(Vector3.forward*speed*Time.deltaTime, Space.World);
	}
}
