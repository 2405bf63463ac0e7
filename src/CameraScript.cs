/*
 * Moves the main camera in one of three modes chosen each frame in doCameraWork. The first is a
 * test sweep back and forth. The second is an auto-scroll that travels between numbered scroll
 * points and kills the player when they leave the view plus a margin. The third is a follow mode
 * that eases toward the target and clamps to limits. The work runs in LateUpdate by default, or in
 * Update when useLateUpdate is off; in the "World_hub" scene the camera is instead pinned to one
 * spot and only shaken. originPosition holds the unshaken position, and shake adds a decaying
 * random offset around it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Serializable so camera and speed appear in the inspector; rootPosition is neither saved nor
/// shown.
/// </summary>
[System.Serializable]
public class ParallaxLayer
{
    public Camera camera;
    public float speed = 1.0f;

    [System.NonSerialized]
    [HideInInspector]
    public Vector3 rootPosition = Vector3.zero;
}

public class CameraScript : MonoBehaviour {

    public GameObject target;
    public tk2dCamera tk2d_camera;
	public float lerp_rate = 5.0f;
    public float cameraOffset;

    /// <summary>
    /// Filled by SetLimits from the extremes of the LimitScript positions and applied only once
    /// limitsSet is true.
    /// </summary>
    public float limitLeft;
    public float limitRight;
    public float limitUp;
    public float limitDown;

    public List<LimitScript> limits;
    /// <summary>
    /// Subtracted from the target's or scroll point's y to place the camera below it.
    /// </summary>
    public float yOffsetPlus;
    private bool hasSet;

    public bool bossCam;
    public Vector3 originPosition;

    public float shake_decay;
    public float shake_intensity;

    private MarioScript hue;
    private MainScript mainScript;

    public bool fixedPosition;
    public Vector3 fixedVector3;

    /// <summary>
    /// Set in Start when the scene name contains "Scroll".
    /// </summary>
    private bool scroll;
    private float scrollDecelMinSpeed = 60;

    public float scrollSpeed;
    public float scrollAccel;
    public float scrollMaxSpeed;
    public float scrollDecel;
    public float scrollDecelDist;
    private float scrollCheckFudge = 3;

    private Vector3 nextLoc;

    public bool accel = true;
    public bool done;
    public bool locked;
    public bool scrollStart;

    /// <summary>
    /// In scroll mode the camera's x is originPosition.x plus this offset.
    /// </summary>
    private float scrollCamXOffset = 200;

    private float endDecelX;
    private float endDecelY;

    public float decelTime;
    /// <summary>
    /// Scroll points are looked up by pointID, not list position; this is the ID being travelled
    /// toward.
    /// </summary>
    public int currentPoint;
    public ArrayList points = new ArrayList();
    public static CameraScript m_instance;
    private bool initFlag = true;
    /// <summary>
    /// Vector3.zero means no lock; SetLimits sets it from a limit flagged lock_camera.
    /// </summary>
    private Vector3 lock_camera = Vector3.zero;

    public bool limitsSet;
    public ParticleSystem snow_particles;

    public bool testStaticScroll = false;
    private float testStaticScrollSpeed = 340;
    private bool tsGoingRight = true;

    public bool outputTest = false;
    public float moveDetailsCeiling = 5;

    /// <summary>
    /// Margins beyond the view edges before the player is killed in scroll mode: 18 horizontally,
    /// 30 vertically.
    /// </summary>
    private float killDistFudgeLeft = 18;
    private float killDistFudgeRight = 18;
    private float killDistFudgeDown = 30;
    private float killDistFudgeUp = 30;

    public bool useLateUpdate = true;

    public float scrollLockDist = 0.3f;

    public bool followChar = true;

    void Awake()
    {
        // A later Awake replaces this reference, and CameraShake uses whichever instance is
        // stored.
        CameraScript.m_instance = this;
        tk2d_camera = GetComponent<tk2dCamera>();
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        mainScript.mainCamera = this;
    }

	// Use this for initialization
	void Start () {
        hue = MainScript.m_instance.player;
        cameraOffset = -10;
        if (SceneManager.GetActiveScene().name.Contains("Scroll")){
            scroll = true;
        }

        if (SceneManager.GetActiveScene().name.ToLower().Contains("blue"))
        {
            ParticleSystem tmp_snow;
            tmp_snow = Instantiate(snow_particles);
            tmp_snow.transform.parent = this.transform;
            tmp_snow.transform.localPosition = Vector3.zero + Vector3.forward*5;
            var emission = tmp_snow.emission;
            emission.enabled = true;
        }
        testStaticScroll = mainScript.testStaticScrollCam;
        if (testStaticScroll)
        {
            this.transform.position = new Vector3(1056, 3008, -10);
        }
        // prevX is later read by printMoveDetails as the previous call time.
        prevX = this.transform.position.x;

        if (SceneManager.GetActiveScene().name.Equals("World_hub"))
        {
            this.transform.position = new Vector3(992, 700, -10);
        }
    }


    float prevX;

    /// <summary>
    /// Prints the milliseconds between calls when outputTest is on and the gap exceeds
    /// moveDetailsCeiling. At 60 fps the gap is about 16.7, which prints with the default ceiling
    /// of 5.
    /// </summary>
    void printMoveDetails()
    {
        if (!outputTest) return;
        float difference = (Time.time - prevX)*1000;
        string updateMode = " " + useLateUpdate;
        if (Mathf.Abs((Time.time - prevX)*1000) > moveDetailsCeiling)
            print(difference+updateMode);
        prevX = Time.time;
    }

	// Update is called once per frame
	void Update () {
        // Update and LateUpdate both check for the hub scene, so the pin holds whichever update
        // mode is set.
        if (SceneManager.GetActiveScene().name.Equals("World_hub"))
        {
            this.transform.position = new Vector3(992, 700, -10);
        }
        else if (!useLateUpdate)
            doCameraWork();
    }

    void LateUpdate()
    {
        if (SceneManager.GetActiveScene().name.Equals("World_hub"))
        {


            // Hub shake decays with unscaled time, so it still ends while the game is paused. The
            // else branch keeps originPosition on the pinned spot.
            if (shake_intensity > 0)
            {
                Vector3 random = originPosition + Random.insideUnitSphere * shake_intensity;
                if (scroll)
                {
                    transform.position = new Vector3(random.x + scrollCamXOffset, random.y - yOffsetPlus, transform.position.z);
                }
                else
                {
                    transform.position = new Vector3(random.x, random.y, transform.position.z);
                }
                shake_intensity -= shake_decay * Time.unscaledDeltaTime;
            }
            else
            {
                this.transform.position = new Vector3(992, 700, -10);
                originPosition = transform.position;
            }

        }
        else if (useLateUpdate)
            doCameraWork();
    }

    void doCameraWork()
    {
        // A locked camera skips every mode and the shake.
        if (locked) return;

        if (testStaticScroll)
        {
            if (tsGoingRight)
            {
                transform.Translate(Vector3.right * Time.deltaTime * testStaticScrollSpeed);
                // The sweep turns around past x 4056 and below x 1056.
                if (transform.position.x > 4056)
                {
                    tsGoingRight = false;
                }
            }
            else
            {
                transform.Translate(Vector3.left * Time.deltaTime * testStaticScrollSpeed);
                if (transform.position.x < 1056)
                {
                    tsGoingRight = true;
                }
            }
            printMoveDetails();
        }  
        else if (scroll)
        {

            // The first scroll frame only places the camera at the first point and aims at the
            // next. It returns so nothing moves that frame.
            if (initFlag) {
                setScroll();
                initFlag = false;
                return;
            }
            if (!done && scrollStart)
            {
                // The camera accelerates until within scrollDecelDist of the next point, then
                // decelerates. Speed never falls below 60, so the point is always reached. With
                // scrollDecel 100 at 60 fps, speed drops about 1.7 per frame.
                if (Vector3.Distance(originPosition, nextLoc) >= scrollDecelDist)
                {
                    scrollSpeed += scrollAccel * Time.deltaTime;
                    if (scrollSpeed > scrollMaxSpeed)
                    {
                        scrollSpeed = scrollMaxSpeed;
                    }

                }
                else
                {
                    scrollSpeed -= scrollDecel*Time.deltaTime;
                    if (scrollSpeed < scrollDecelMinSpeed)
                    {
                        scrollSpeed = scrollDecelMinSpeed;
                    }


                }


                originPosition = Vector3.MoveTowards(originPosition, nextLoc, scrollSpeed*Time.deltaTime);
                transform.position = new Vector3(originPosition.x + scrollCamXOffset, originPosition.y - yOffsetPlus, cameraOffset);
                // Within scrollLockDist, resetScroll snaps to the point and loads the next
                // segment.
                if (Vector3.Distance(originPosition, nextLoc) < scrollLockDist)
                {
                    
                    resetScroll();
                }
                
            }
        

            // The kill check runs every scroll frame, including after the last point is reached.
            bool shouldDie = false;

            // The viewport corners at the near plane give the visible world bounds for the kill
            // test.
            Vector3 botLeft = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, GetComponent<Camera>().nearClipPlane));
            Vector3 topRight = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 1, GetComponent<Camera>().nearClipPlane));

            if (hue.transform.position.x < botLeft.x - killDistFudgeLeft)
            {
                shouldDie = true;
            }

            if (hue.transform.position.x > topRight.x + killDistFudgeRight)
            {
                shouldDie = true;
            }
            if (hue.transform.position.y > topRight.y + killDistFudgeUp)
            {
                shouldDie = true;
            }
            if (hue.transform.position.y < botLeft.y - killDistFudgeDown)
            {
                shouldDie = true;
            }

            if (shouldDie)
            {
                hue.kill();
            }


        }
        else
        {

            if (SceneManager.GetActiveScene().name.ToLower().Contains("endlessASDF"))
            {
                float delta = 192*Time.deltaTime;
                originPosition = new Vector3(originPosition.x, 386, originPosition.z);
                originPosition = new Vector3(originPosition.x + delta, originPosition.y, originPosition.z);
                transform.position = originPosition;
                return;
            }

            if (fixedPosition)
            {
                transform.position = fixedVector3;
                return;
            }
            // A locked view ignores the target and limits. Its shake decays by unscaled time, and
            // the method returns before the shared shake below.
            if (lock_camera != Vector3.zero)
            {
                if (shake_intensity > 0)
                {
                    Vector3 random = originPosition + Random.insideUnitSphere * shake_intensity;
                    if (scroll)
                    {
                        transform.position = new Vector3(random.x + scrollCamXOffset, random.y - yOffsetPlus, transform.position.z);
                    }
                    else
                    {
                        transform.position = new Vector3(random.x, random.y, transform.position.z);
                    }
                    shake_intensity -= shake_decay * Time.unscaledDeltaTime;
                }
                else
                {
                    transform.position = lock_camera;
                    originPosition = transform.position;
                }
                return;
            }

            // With time paused, the camera stays put and the follow step is skipped.
            if (Time.timeScale == 0) return;

            // With followChar off, following stops after the first step that moves the camera,
            // because hasSet becomes true.
            if (!hasSet || followChar)
            {
                if (target)
                {
                    Vector3 targetPosition = new Vector3(target.transform.position.x,
                                                     target.transform.position.y - yOffsetPlus,
                                                     cameraOffset);

                    // This is a dead zone of 8 units. Beyond it, each frame closes
                    // lerp_rate*deltaTime of the gap, e.g. 5*0.016 = 0.08.
                    if (Vector3.Distance(originPosition, targetPosition) > 8f)
                    {
                        originPosition = Vector3.Lerp(originPosition, targetPosition, lerp_rate * Time.deltaTime);
                        hasSet = true;
                    }
                }
            }

            // Each axis is clamped separately to the box built by SetLimits.
            if (limitsSet)
            {
                if (originPosition.x < limitLeft)
                {
                    originPosition = new Vector3(limitLeft, originPosition.y, originPosition.z);
                }
                if (originPosition.x > limitRight)
                {
                    originPosition = new Vector3(limitRight, originPosition.y, originPosition.z);
                }
                if (originPosition.y < limitDown)
                {
                    originPosition = new Vector3(originPosition.x, limitDown, originPosition.z);
                }
                if (originPosition.y > limitUp)
                { originPosition = new Vector3(originPosition.x, limitUp, originPosition.z);
                }
            }
            transform.position = originPosition;


        }

        // This shared shake runs after positioning, uses scaled time and is skipped while paused.
        if (shake_intensity > 0 && Time.timeScale > 0)
        {
            Vector3 random = originPosition + Random.insideUnitSphere * shake_intensity;
            if (scroll)
            {
                transform.position = new Vector3(random.x + scrollCamXOffset, random.y - yOffsetPlus, transform.position.z);
            }
            else
            {
                transform.position = new Vector3(random.x, random.y, transform.position.z);
            }
            shake_intensity -= shake_decay * Time.deltaTime;
        }

        printMoveDetails();
    }

    /// <summary>
    /// decay is a fraction of intensity per second. With the defaults, shake_decay is 22 and the
    /// shake ends after about one second, whatever the intensity.
    /// </summary>
    public void Shake(float intensity = 22, float decay = 1)
    {
        shake_intensity = intensity;
        shake_decay = shake_intensity * decay;
    }
    
    /// <summary>
    /// Requires Awake to have set m_instance.
    /// </summary>
    public static void CameraShake(float intensity = 22.0f, float decay = 1.0f)
    {
        CameraScript.m_instance.Shake(intensity, decay);
    }

    /// <summary>
    /// Cancels any shake and jumps at once. In scroll mode the x offset goes on the transform only,
    /// matching how scroll frames derive it from originPosition.
    /// </summary>
    internal void ForceToPosition(Vector3 position)
    {
        shake_intensity = 0;
        originPosition = new Vector3(position.x, position.y - yOffsetPlus, transform.position.z);
        transform.position = originPosition;
        if (scroll)
        {
            transform.position = new Vector3(transform.position.x + scrollCamXOffset, transform.position.y, transform.position.z);
        }
    }

    /// <summary>
    /// Begins the next segment by snapping to point currentPoint, the one just reached, and loading
    /// that point's movement settings. So each point configures the segment leaving it. When the
    /// advanced index reaches points.Count, the camera parks at the last point and sets done.
    /// </summary>
    public void resetScroll()
    {
        scrollSpeed = 0;
        accel = true;
        
        done = false;

        originPosition = getScrollPoint(currentPoint).anchorLoc;
        setMovement();

        currentPoint++;
        // Ending at points.Count relies on pointIDs running from 0 to Count-1 without gaps.
        if (currentPoint >= points.Count)
        {
            transform.position = new Vector3(originPosition.x + scrollCamXOffset, originPosition.y - yOffsetPlus, cameraOffset);
            done = true;
            return;
        }
        nextLoc = getScrollPoint(currentPoint).anchorLoc;
        transform.position = new Vector3(originPosition.x + scrollCamXOffset, originPosition.y - yOffsetPlus, cameraOffset);


        
    }

    private void setMovement()
    {
        ScrollPointScript sps = getScrollPoint(currentPoint);

        scrollAccel = sps.scroll_accel;
        scrollMaxSpeed = sps.scroll_max_speed;
        scrollDecel = sps.scroll_decel;
        scrollDecelDist = sps.scrollDecelDist;
        decelTime = sps.decelTime;
    }


    public void printDebug(Vector3 loc)
    {
        print(originPosition.x + " " + loc.x);
        print(originPosition.y + " " + loc.y);
        
    }

    public bool isScroll()
    {
        return scroll;
    }

    /// <summary>
    /// Linear search by pointID; returns null when no point has that ID.
    /// </summary>
    ScrollPointScript getScrollPoint(int id)
    {
        foreach (ScrollPointScript sps in points)
        {
            if (sps.pointID == id) return sps;
        }
        return null;
    }

    /// <summary>
    /// Builds a bounding box from up to four limit markers. The first marker seeds all four bounds,
    /// and later ones widen them. Markers at (0,0) and (100,50) give left 0, right 100, down 0, up
    /// 50. A marker flagged lock_camera instead fixes the view and stops the scan. All markers are
    /// destroyed after being read.
    /// </summary>
    public void SetLimits()
    {
        
        int i = 0;

        if (limits.Count > 4)
        {
            Debug.Log("more than 4 limits");
            throw new System.NotImplementedException();
        }

        foreach (LimitScript limit in limits)
        {
            if (limit.lock_camera)
            {
                lock_camera = limit.transform.position;
                // Keeping the camera's own z means the lock fixes only x and y.
                lock_camera.z = transform.position.z;
                break;
            }


            if (i == 0 || limitLeft > limit.transform.position.x)
            {
                limitLeft = limit.transform.position.x;
            }
            if (i == 0 || limitRight < limit.transform.position.x)
            {
                limitRight = limit.transform.position.x;
            }

            if (i == 0 || limitDown > limit.transform.position.y)
            {
                limitDown = limit.transform.position.y;
            }
            if (i == 0 || limitUp < limit.transform.position.y)
            {
                limitUp = limit.transform.position.y;
            }

           
            i++;
        }
        // This is set even when the scan stopped at a lock marker; doCameraWork checks lock_camera
        // first.
        limitsSet = true;

        foreach (LimitScript limit in limits)
        {
            Destroy(limit.gameObject);
        }
    }

    /// <summary>
    /// Places the camera on the current point, loads its settings and targets the next. It differs
    /// from resetScroll in having no end check.
    /// </summary>
    public void setScroll()
    {
        originPosition = getScrollPoint(currentPoint).anchorLoc;
        transform.position = new Vector3(originPosition.x + scrollCamXOffset, originPosition.y - yOffsetPlus, cameraOffset);
        setMovement();
        currentPoint++;
        nextLoc = getScrollPoint(currentPoint).anchorLoc;
    }
}
