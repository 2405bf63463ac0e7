/*
 * Builds an endless level from 15 room layouts read from text files, placing ground tiles from a
 * fixed pool of 2000 prefab instances instead of creating new ones for each room. Awake hides the
 * normal tile maps, fills the pool, loads the layouts and lays out room 0 twice. Update then
 * recycles tiles left far behind the camera, colours idle tiles the player touches, and appends a
 * random room whenever the camera passes a threshold. Each room shifts right by room_offset times
 * the rooms already built, so room_count must only grow after a room's tiles are placed.
 */
using UnityEngine;
using System.IO;

public class EndlessMainScript : MonoBehaviour {
	/// <summary>
	/// Number of layout files; also the first dimension of rooms and the exclusive upper bound for
	/// random room picks.
	/// </summary>
	const int num_rooms = 15;
	Ground[] pool;
	GameObject junk;
	/// <summary>
	/// Parking spot for unused pool tiles, far from play.
	/// </summary>
	Vector3 vector_offset = new Vector3 (-5000, -5000, -5000);
	string path = "EndlessPrefabs/";

	/// <summary>
	/// Width of one room in world units: 22 tiles of 32 units is 704.
	/// </summary>
	float room_offset = 704;
	int room_count = 0;


	CameraScript mainCamera;
	
	/// <summary>
	/// Kept by Activate and Deactivate; read only by the generation log line.
	/// </summary>
	int total_active = 0;
	
	public GameObject tileMap;
	public GameObject tileMapObjects;
	public GameObject tileMapTemp;
	
	MarioScript player;
	/// <summary>
	/// Layouts indexed [room, x, y]; cells the file doesn't list hold -1.
	/// </summary>
	int[,,] rooms;

	HSBColor splatter_color;
	
	void Awake()
	{
		//the first couple of frames of an endless run we sometimes see a preview of the old level before it's destroyed.  This is a hacky way to prevent that.
		tileMap.SetActive (false);
		tileMapObjects.SetActive (false);

		tileMapTemp = GameObject.Find ("Temp");
		if (tileMapTemp)
			tileMapTemp.SetActive(false);

		splatter_color = HSBColor.FromColor (Color.cyan);

		junk = new GameObject ("junk");
		rooms = new int[num_rooms, 22, 22];

		//spawn a bunch of grounds
		pool = new Ground[2000];
		for (int i = 0; i < pool.Length; i++) {
			// Each instance is parked 32 units further left per index, so index 3 sits at x =
			// -5096.
			GameObject g = (GameObject)Instantiate (Resources.Load("EndlessGroundPrefab"), vector_offset + Vector3.left * i * 32, Quaternion.identity);
			Ground ground;
			ground = new Ground ();
			ground.g = g;
			ground.anim = g.GetComponent<tk2dSpriteAnimator>();
			pool [i] = ground;
			// New instances start active, so each call hides one and counts total_active down,
			// ending at -2000.
			Deactivate(i);
			g.transform.parent = junk.transform;
		}

		// Undoes the -2000 left by the Deactivate calls above.
		total_active = 0;

		LoadRooms ();

		// The first copy sits at offset 0 and also places the start pads; the second sits at 704.
		GenerateRoom (0);
		GenerateRoom (0);
	}

	/// <summary>
	/// Each file is comma-separated six-character entries of two digits x, two digits y and two
	/// digits tile code, so "030501" sets rooms[i,3,5] = 1. A part that fails to parse becomes 0
	/// through TryParse. Each entry needs at least six characters or Substring throws.
	/// </summary>
	void LoadRooms()
	{
		//load the room information
		for (int i = 0; i < num_rooms; i++)
		{
			// The name is the index padded to five digits, so room 3 reads "00003.dat", from the
			// StreamingAssets folder (Assets/StreamingAssets in the editor), which a built player keeps.
			string fileName = string.Format("{0,5}", i.ToString("D5"));
			string text = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, path + fileName + ".dat"));
			string[] blocks = text.Split(',');
			
			for (int x = 0; x < 22; x++)
				for (int y = 0; y < 22; y++)
				{
					Debug.Log(i + " " + x + " " + y);
					// Cells absent from the file stay -1 and place nothing.
					rooms[i, x, y] = -1;
				}
			
			foreach (string entry in blocks)
			{
				int x = 0;
				int y = 0;
				int.TryParse(entry.Substring(0, 2), out x);
				int.TryParse(entry.Substring(2, 2), out y);
				
				int tile = -1;
				int.TryParse(entry.Substring(4, 2), out tile);
				rooms[i, x, y] = tile;
			}
		}
	}
	
	/// <summary>
	/// Camera and player come from MainScript's instance here rather than in Awake; Update needs
	/// both.
	/// </summary>
	void Start () {
		mainCamera = MainScript.m_instance.mainCamera;
		player = MainScript.m_instance.player;
	}

	void Update () {
		Vector3 player_pos = player.transform.position;

		for (int i = 0; i < pool.Length; i++)
		{
			//remove grounds to the left of the camera
			if (pool[i].g.transform.position.x - mainCamera.transform.position.x < -320 * 2) {
				Deactivate(i);
			}

			//splatter animations
			if (pool [i].g.activeSelf && pool[i].anim.IsPlaying("Idle")) {
				float dist = Vector3.Distance(player_pos, pool [i].g.transform.position);
				if (dist < 36) {
					bool flip = false;
					string clip = GetSplatterAnimation(i, out flip);
					if (clip != null)
					{
						pool[i].anim.Sprite.FlipX = flip;
						pool[i].anim.Play (clip);
						// Hue steps 0.01 per splatter and wraps to 0 past 1, so about 100
						// splatters cycle the full range.
						splatter_color.h += 0.01f;
						Debug.Log (splatter_color.h);

						if (splatter_color.h > 1)
						{
							splatter_color.h = 0;
						}
						pool [i].anim.Sprite.color = HSBColor.ToColor(splatter_color);
					}
				}


			}
		}
		
		//queue up a new room
		int check_val = room_count - 2;
		if (check_val < 0)
			check_val = 0;

		if (mainCamera.transform.position.x > check_val * room_offset) {
			// The integer Range excludes its max and starts at 1, so room 0 is never picked here.
			int random_room = Random.Range(1, num_rooms);
			Debug.Log ("Generate: " + random_room + " (" + total_active + "/" + pool.Length + ")");
			GenerateRoom (random_room);
		}
	}

	/// <summary>
	/// Casts 24-unit rays against the ground layer in four directions to find neighbours. Open
	/// above with ground on one side gives a corner and both sides gives ColorUp. Otherwise ground
	/// on one side gives a wall, and no ground at all gives the middle clip. flip mirrors the
	/// left-side cases. Null, meaning no splatter, comes back when ground lies above and on both
	/// sides or on neither.
	/// </summary>
	string GetSplatterAnimation(int i, out bool flip)
	{
		bool up = false;
		bool down = false;
		bool left = false;
		bool right = false;

		if (Physics.Raycast (pool [i].g.transform.position, Vector3.up, 24, 1 << MainScript.LAYER_GROUND))
			up = true;

		if (Physics.Raycast (pool [i].g.transform.position, Vector3.down, 24, 1 << MainScript.LAYER_GROUND))
			down = true;
		
		if (Physics.Raycast (pool [i].g.transform.position, Vector3.left, 24, 1 << MainScript.LAYER_GROUND))
			left = true;
		
		if (Physics.Raycast (pool [i].g.transform.position, Vector3.right, 24, 1 << MainScript.LAYER_GROUND))
			right = true;
		
		flip = false;
		if (up == false && left == false && right == true)
			return "ColorCorner";

		if (up == false && left == true && right == false)
		{
			flip = true;
			return "ColorCorner";
		}

		if (up == false && left == true && right == true)
			return "ColorUp";

		if (left == true && right == false)
		{
			flip = true;
			return "ColorWall";
		}
		
		if (left == false && right == true)
			return "ColorWall";
		
		if (up == false && left == false && right == false)
			return "ColorMiddle";
		
		
		return null;



	}

	void GenerateRoom(int room)
	{
		// Chosen once per room, so either every tile in it is mirrored or none is.
		int mirror = Random.Range (0, 2);
		for (int i = 0; i < 22; i++)
			for (int j = 0; j < 22; j++)
			{
				int tile = rooms[room, i, j];

				if (mirror == 0)
				ProcessRoomTile (tile, room, i, j);

				if (mirror == 1)
					ProcessRoomTile(tile, room, i, j, true);
		}

		room_count++;
	}

	/// <summary>
	/// Only code 1 places ground; code 0 places a start pad in the first room. Mirroring maps
	/// column x to 21 - x, so 3 becomes 18. The neighbour flags read the unmirrored layout.
	/// </summary>
	void ProcessRoomTile(int tile, int room, int x, int y, bool mirror = false)
	{
		if (tile == 1)
		{
			int i = GetNextGround();
			// When no inactive tile is left, this tile is dropped.
			if (i == -1)
				return;

			pool[i].up = false;
			pool[i].down = false;
			pool[i].left = false;
			pool[i].right = false;

			if (mirror)
				pool [i].g.transform.position = new Vector3 ((21 - x) * 32, y * 32, 0);
			else
			pool [i].g.transform.position = new Vector3 (x * 32, y * 32, 0);

			// room_count is still this room's index because GenerateRoom increments it afterwards,
			// so room 2 starts at x = 1408.
			pool [i].g.transform.position += Vector3.right * room_count * room_offset;
			
			if (y > 0 && rooms[room, x, y - 1] == 1) {
				pool[i].down = true;
			}
			
			if (y < 21 && rooms[room, x, y + 1] == 1) {
				pool[i].up = true;
			}
			
			if (x > 0 && rooms[room, x - 1, y] == 1) {
				pool[i].left = true;
			}
			
			if (x < 21 && rooms[room, x + 1, y] == 1) {
				pool[i].right = true;
			}
			
			Activate(i);
			
		}
		
		// room_count is 0 only while the first room is built, so only that room gets start pads.
		if (tile == 0 && room_count == 0)
		{
			//start pad
			Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3 ((mirror ? 21 - x : x) * 32, y  * 32, 0), Quaternion.identity);
		}
	}

	void Activate(int i)
	{
		total_active++;
		pool [i].g.SetActive (true);
		pool [i].g.GetComponent<Renderer> ().enabled = true;
		pool [i].g.GetComponent<Collider> ().enabled = true;
		// Idle is what Update tests before a splatter, so a freshly placed tile can splatter right
		// away.
		pool [i].anim.Play ();

		pool [i].anim.Play ("Idle");
	}

	void Deactivate(int i)
	{
		// The guard keeps repeated calls from Update's sweep from counting total_active down
		// again.
		if (pool [i].g.activeSelf) {
			total_active--;
			pool [i].up = false;
			pool [i].down = false;
			pool [i].left = false;
			pool [i].right = false;

			pool [i].g.GetComponent<Renderer> ().enabled = false;
			pool [i].g.GetComponent<Collider> ().enabled = false;
			pool [i].anim.Stop ();
			pool [i].g.SetActive (false);
		}
	}

	/// <summary>
	/// Returns the lowest inactive slot, or -1 when the whole pool is in use.
	/// </summary>
	int GetNextGround()
	{
		for (int i = 0; i < pool.Length; i++)
			if (pool [i].g.activeSelf == false)
				return i;

		return -1;
	}

	/// <summary>
	/// A struct stored in an array, so changes must go through pool[i] and not through a local
	/// copy.
	/// </summary>
	public struct Ground
	{
		public GameObject g;
		public tk2dSpriteAnimator anim;
		public bool up;
		public bool down;
		public bool right;
		public bool left;
	}
}
