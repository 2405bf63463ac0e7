using UnityEngine;

public class Scene : MonoBehaviour {
	//Here, I'll be putting all the scene specific code and function declarations

	public int sceneNumber;

	// Use this for initialization
	void Start () {
		if(sceneNumber == 1)//Purple  level 1
		{
			MovingPlatformScript platform;
			platform = getPlatform(1);
			if(platform)
			{
				platform.addRoute(Vector3.right,100);
				platform.addRoute(Vector3.up,200);
				// TERMINATE ends the route, so this platform stops after its two legs.
				platform.addRoute(MovingPlatformScript.TERMINATE,0);
				platform.initFlag = true;
			}
			
			platform = getPlatform(2);
			if(platform)
			{
				platform.addRoute(Vector3.down,180);
				// Platform 2 has a single leg and a 2 second pause set here.
				platform.pauseTime = 2;
				platform.initFlag = true;
			}
			
			platform = getPlatform(3);
			if(platform)
			{
				platform.addRoute(Vector3.right,100);
				platform.addRoute(Vector3.up,100);
				platform.addRoute(Vector3.left,100);
				platform.addRoute(Vector3.down,100);
				// Four equal legs bring platform 3 back to its start, so looping forms a closed
				// square.
				platform.loops = true;
				platform.initFlag = true;
			}
		}
		else
			sceneNumber = -1;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private MovingPlatformScript getPlatform(int id)
	{
		GameObject temp;
		
		// Platforms are looked up by scene object name, "MovingPlatform" + id + " 1"; renaming
		// them in the scene silently skips their setup.
		temp = GameObject.Find("MovingPlatform"+id.ToString()+" 1");
		if(temp)
			return (MovingPlatformScript)temp.GetComponent("MovingPlatformScript");
		else
			return null;	
	}
}
