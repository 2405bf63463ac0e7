/*
 * Moves a laser emitter back and forth along one axis between bounds computed at load, and each
 * frame casts a ray from it to draw a pulsing beam to the first ground, player or (optionally)
 * death-layer hit. Start fixes the axis bounds, beam direction and offset, sprite flip, and a
 * color taken from a counter shared by all instances. Update then moves and bounces the emitter,
 * raycasts, resizes the beam, and freezes or kills a player it strikes. A particle object made in
 * Start is placed at the beam's end each frame.
 */
using UnityEngine;

public class PacerScript : MonoBehaviour
{
	public bool drawDebugRaycasts;
	private RaycastHit rayHit;

	public float speed = 200f;
	public bool movingRightOrUp = true;
	public bool isHorz;
	public bool faceOpposite;
	/// <summary>
	/// Chooses between MarioScript.freeze and kill when the beam hits the player; it is private and
	/// never reassigned here, so a hit freezes.
	/// </summary>
	private bool freezeOnHit = true;
	private LineRenderer beam;
	/// <summary>
	/// Distance from the body to the beam side; Start gives baseOffset the sign that points it away
	/// from laserDir in all four axis and facing cases.
	/// </summary>
	private float laserOffset = 6f;
	public Vector3 baseOffset = new Vector3(0, 6f, 0);

	//VARIABLES FOR BOUNDS//
	public float lowBoundX;
	public float lowBoundY;
	public float upBoundX;
	public float upBoundY;
	//DO NOT SET THE BOUNDS IN EDITOR, THEY ARE SET ON LOAD. SET THE MOVE DISTANCES BELOW....
	public float moveDistanceRightUp;
	public float moveDistanceLeftDown;
	//^^^^//

	private Vector3 laserDir;

	//WIDTH CHANGE//
	private float startWidth = 8f;
	private float endWidth = 20f;
	private float rateWidth = 22f;
	private tk2dSprite sprite;
	private tk2dSpriteAnimator animSprite;
	private float currentWidth;
	private bool dirWidth;
	private ParticleSystem ps;
	//END//

	public bool laserHitDeath;
	/// <summary>
	/// Shared by every pacer: each Start reads it to pick a color, then advances it, wrapping 3
	/// back to 0. Four pacers started in turn get Blue, Green, Red and Yellow, and a fifth gets
	/// Blue again.
	/// </summary>
	public static byte color;
	private void Start()
	{
		currentWidth = startWidth;
		sprite = GetComponent<tk2dSprite>();
		animSprite = GetComponent<tk2dSpriteAnimator>();
		beam = gameObject.GetComponent<LineRenderer>();

		string clr_str = "Blue";
		if (color == 0)
			clr_str = "Blue";
		else if (color == 1)
			clr_str = "Green";
		else if (color == 2)
			clr_str = "Red";
		else if (color == 3)
			clr_str = "Yellow";

		color++;
		if (color > 3)
			color = 0;

		//CREATE PARTICLES OBJECT FOR COLLISION WITH LASER//
		GameObject particleObject = (GameObject)Instantiate(Resources.Load("Prefabs/Pacers/PacerParticlesPrefab"));
		if (particleObject != null)
		{
			ps = particleObject.GetComponent<ParticleSystem>();
			ps.transform.parent = transform;
		}
		//FIN//

		//CALL PLAY CORRECT SPRITE ANIM//
		if (isHorz)
		{
			lowBoundY = transform.position.y;
			upBoundY = lowBoundY;

			animSprite.Play("Playing" + clr_str);

			if (movingRightOrUp)
			{
				// Move distances are multiplied by 32 to get world offsets: at x=100 with
				// moveDistanceLeftDown=2 and moveDistanceRightUp=3, the pacer runs between 36 and
				// 196.
				lowBoundX = transform.position.x - (moveDistanceLeftDown * 32);
				upBoundX = transform.position.x + (moveDistanceRightUp * 32);
			}
			else
			{
				upBoundX = transform.position.x + (moveDistanceRightUp * 32);
				lowBoundX = transform.position.x - (moveDistanceLeftDown * 32);
			}

			if (!faceOpposite)
			{
				baseOffset = new Vector3(0, -laserOffset, 0);
				laserDir = Vector3.up;
			}
			else
			{
				baseOffset = new Vector3(0, laserOffset, 0);
				sprite.FlipY = !sprite.FlipY;
				laserDir = Vector3.down;
			}
		}
		else
		{
			animSprite.Play("Playing" + clr_str + "Vert");

			lowBoundX = transform.position.x;
			upBoundX = lowBoundX;

			if (movingRightOrUp)
			{
				lowBoundY = transform.position.y - (moveDistanceLeftDown * 32);
				upBoundY = transform.position.y + (moveDistanceRightUp * 32);
			}
			else
			{
				upBoundY = transform.position.y + (moveDistanceRightUp * 32);
				lowBoundY = transform.position.y - (moveDistanceLeftDown * 32);
			}

			if (!faceOpposite)
			{
				baseOffset = new Vector3(-laserOffset, 0, 0);
				laserDir = Vector3.right;
			}
			else
			{
				baseOffset = new Vector3(laserOffset, 0, 0);
				sprite.FlipX = !sprite.FlipX;
				laserDir = Vector3.left;
			}
		}
	}
	
	private void Update()
	{
		// Per-frame travel; at speed 200 and 0.016 s per frame this is 3.2 units.
		float moveDistance = speed * Time.deltaTime;
		Vector3 direction;
		float currentBound, targetBound;

		bool atBound = false;
		//GET BOUNDS//
		if (isHorz)
		{
			currentBound = transform.position.x;

			if (movingRightOrUp)
			{
				direction = Vector3.right;
				targetBound = upBoundX;

				// On reaching the bound, the overshoot is reflected back and the direction flips.
				// At x=190 with upBoundX=200 and a 15-unit step, the pacer lands at 195, and the
				// Translate below is skipped this frame.
				if (moveDistance + currentBound >= targetBound)
				{
					transform.position = new Vector3(targetBound - (moveDistance - (targetBound - transform.position.x)), transform.position.y, transform.position.z);
					movingRightOrUp = !movingRightOrUp;
					atBound = true;
				}
			}
			else
			{
				direction = Vector3.left;
				targetBound = lowBoundX;

				if (-moveDistance + currentBound <= targetBound)
				{
					transform.position = new Vector3(targetBound + (moveDistance - (transform.position.x - targetBound)), transform.position.y, transform.position.z);
					movingRightOrUp = !movingRightOrUp;
					atBound = true;
				}
			}
		}
		else
		{
			currentBound = transform.position.y;

			if (movingRightOrUp)
			{
				direction = Vector3.up;
				targetBound = upBoundY;

				if (moveDistance + currentBound >= targetBound)
				{
					transform.position = new Vector3(transform.position.x, targetBound - (moveDistance - (targetBound - transform.position.y)), transform.position.z);
					movingRightOrUp = !movingRightOrUp;
					atBound = true;
				}
			}
			else
			{
				direction = Vector3.down;
				targetBound = lowBoundY;

				if (-moveDistance + currentBound <= targetBound)
				{
					transform.position = new Vector3(transform.position.x, targetBound + (moveDistance - (transform.position.y - targetBound)), transform.position.z);
					movingRightOrUp = !movingRightOrUp;
					atBound = true;
				}
			}
		}

		if(!atBound){
			transform.Translate(direction * moveDistance);//Perform movement
		}
		//FIN//

		int layerMask = MarioScript.mask(MainScript.LAYER_GROUND) | MarioScript.mask(MainScript.LAYER_PLAYER);
		
		if(laserHitDeath)
			layerMask |= MarioScript.mask(MainScript.LAYER_DEATH);
		
		// The ray starts four baseOffsets (24 units) on the side away from laserDir and reaches up
		// to 20048 units. The beam, particles and width are only updated when it hits something.
		if(Physics.Raycast(transform.position+laserDir+(baseOffset*4),laserDir,out rayHit,20048, layerMask))
		{
			if(drawDebugRaycasts)
				Debug.DrawLine(transform.position+laserDir+(baseOffset*4),rayHit.point,Color.green);
			
			// The beam is drawn from one baseOffset away, and its end is pushed 5 units further in
			// z than the pacer.
			Vector3 origin = transform.position + laserDir + baseOffset;
			origin.z = transform.position.z;
			beam.SetPosition(0, origin);

			Vector3 to = rayHit.point + laserDir + baseOffset;
			to.z = transform.position.z+5;
			beam.SetPosition(1, to);

			if(ps)
				ps.transform.position = to;
			
			//WIDTH CHANGE//
			if(!dirWidth){
				// Width ping-pongs between startWidth and endWidth at rateWidth per second:
				// starting at 8, it passes 20 after about 0.55 s and then shrinks back.
				currentWidth += rateWidth*Time.deltaTime;

				if(currentWidth > endWidth){
					dirWidth = true;
				}
			}
			else
			{
				currentWidth -= rateWidth*Time.deltaTime;

				if(currentWidth < startWidth){
					dirWidth = false;
				}
			}

			beam.SetWidth(currentWidth,currentWidth);
			//END//


			if(rayHit.collider.gameObject.layer == MainScript.LAYER_PLAYER)
			{
				GameObject go = rayHit.collider.gameObject;
				MarioScript m = (MarioScript)go.GetComponent("MarioScript");
				if(freezeOnHit)
					m.freeze();
				else
					m.kill();
			}
		}
	}

}
