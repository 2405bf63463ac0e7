/*
 * Acts as the per-scene game controller. Awake spawns the GUI, color, parallax and camera prefabs,
 * loads the five save slots and selects the one held in saveID; Start adds the sound and music
 * handlers and applies hard mode. Each frame, Update passes the pigment count and dust list to the
 * color profile manager. Picked-up pixies wait in a pending list until a checkpoint or
 * CollectPendingPixies banks them into pixiesCollected. Static members reach this object through
 * m_instance, which Awake sets, and several save wrappers write the active slot to disk
 * immediately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainScript : MonoBehaviour
{
    public MarioScript player;
    public CameraScript mainCamera;
    public Camera topCamera;
    public bool hardmode;

    ColorProfileManagerScript colorProfileManager;

    public bool testLevelDontSave;

    /// <summary>
    /// Assigned in Awake. The static helpers that touch saveHandler, colorProfileManager or
    /// mainCamera dereference it, so they throw a NullReferenceException if called before any
    /// MainScript has woken.
    /// </summary>
    public static MainScript m_instance;

    /// <summary>
    /// These are Unity layer indices, so each must stay within 0–31; a layer mask for one of them
    /// is 1 &lt;&lt; value.
    /// </summary>
    public static readonly byte LAYER_DEFAULT = 0;
    public static readonly byte LAYER_TRANSPARENTFX = 1;
    public static readonly byte LAYER_IGNORERAYCAST = 2;
    public static readonly byte LAYER_WATER = 4;
    public static readonly byte LAYER_GROUND = 8;
    public static readonly byte LAYER_DEATH = 9;
    public static readonly byte LAYER_PLAYER = 10;
    public static readonly byte LAYER_CHECKPOINT = 11;
    public static readonly byte LAYER_BACKGROUNDS = 12;
    public static readonly byte LAYER_PIXIES = 13;
    public static readonly byte LAYER_ALWAYSCOLOR = 14;
    public static readonly byte LAYER_EVENTS = 15;
    public static readonly byte LAYER_MONSTER = 16;
    public static readonly byte LAYER_ONEWAYPLATFORM = 17;
    public static readonly byte LAYER_PARALLAX1 = 30;
    public static readonly byte LAYER_PARALLAX2 = 31;
    public static readonly byte LAYER_PARALLAX3 = 28;
    public SaveScript saveHandler;

    /// <summary>
    /// One SaveScript per slot, indexed 0–4 and stored as save0 to save4 under
    /// Application.dataPath.
    /// </summary>
    public SaveScript[] saveHandlers = new SaveScript[5];
    /// <summary>
    /// Stays null until setSaveHandler accepts a slot; Save and OnApplicationQuit pass it straight
    /// to SaveScript.Save.
    /// </summary>
    private string savePath = null;
    public static int saveID;

    public bool newRecordSet;
    public List<CheckpointScript> checkpoints;
    public CheckpointScript currentCheckpoint;
    public List<PixieScript> pixies;
    public List<MeltingScript> melts;
    [HideInInspector]
    public List<DustScript> dust;
    public List<MineCartScript> carts;
    public List<MovingSpikeBlockScript> movingSpikes;
    public List<LiftScript> lifts;
    public List<CrusherScript> crushers;
    public ArrayList spikeWalls = new ArrayList();
    public ArrayList spikeWallsSkulls = new ArrayList();
    public ArrayList skulls = new ArrayList();

	public int pixiesCollected;
    /// <summary>
    /// Kept equal to pending_pixies.Count; each method that changes the list rewrites it
    /// afterwards.
    /// </summary>
    public int pixiesPending;
    /// <summary>
    /// Pixies that have been picked up but not yet banked; a checkpoint or CollectPendingPixies
    /// moves them into pixiesCollected.
    /// </summary>
    private List<PixieScript> pending_pixies = new List<PixieScript>();

    public Achievement achievementHandler;

    public float[] patrollerSetSpeeds = new float[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 }; // default to -1

    public static bool is_Demo;
    public bool isDemo;
    int screenWidth;
    int screenHeight;
    /// <summary>
    /// When above 0, replaces the pigment count Update sends to the color manager; 0 turns the
    /// override off.
    /// </summary>
    int dev_forced_pixies;

    public static float running_volume = 0;

    public bool isDustLevel;
    public float dustHardTimeLimit = 3f;
    public int dust_collected;

    public bool testStaticScrollCam;

    /// <summary>
    /// The three volume properties forward to the Get/Set methods at the bottom, so they read 0 and
    /// ignore writes while the matching handler is absent.
    /// </summary>
    public float masterVolume
    {
        get
        {
            return GetMasterVolume();
        }
        set
        {
            SetMasterVolume(value);
        }
    }
    public float musicVolume
    {
        get
        {
            return GetMusicVolume();
        }
        set
        {
            SetMusicVolume(value);
        }
    }
    public float soundVolume
    {
        get
        {
            return GetSoundVolume();
        }
        set
        {
            SetSoundVolume(value);
        }
    }

    void Awake()
    {
        // check for the demo version
        string name = SceneManager.GetSceneByName("shit").ToString();
        if (name != null) // if I can find shit
        {
            is_Demo = true; // you're playing the demo. :)
        }

        // initialize playerConfiguration
        Instantiate(Resources.Load("Prefabs/PlayerConfiguration"));

        // we'll handle the main menu stuff on another script for the main melrador folder
        if (!SceneManager.GetActiveScene().name.Contains("Demo") &&
            !SceneManager.GetActiveScene().name.Contains("World_hub"))
        {
            // instantiate GUIHandler
            if (GameObject.FindGameObjectWithTag("GUIHandler") == null)
            {
                // Outside scenes whose names contain Demo or World_hub, each GUI prefab is spawned
                // only if no object with its tag exists yet, so one already present is not
                // duplicated.
                Instantiate(Resources.Load("Prefabs/GUIHandler"));
            }

            // instantiate GUIMenuHandler
            if (GameObject.FindGameObjectWithTag("GUIMenuHandler") == null)
            {
                Instantiate(Resources.Load("Prefabs/GUIMenuHandler"));
            }
        }
        else
        {
            // this is hacky, I know. yep.
            if ((!SceneManager.GetActiveScene().name.Equals("World_hub")) && (GameObject.FindGameObjectWithTag("GUIMenuHandler") == null))
            {
                // Demo scenes get only the menu handler, and World_hub gets neither.
                Instantiate(Resources.Load("Prefabs/GUIMenuHandler"));
            }
        }

        // instantiate ColorProfileManager
        colorProfileManager = ((GameObject)Instantiate(Resources.Load("Prefabs/ColorProfileManagerPrefab"))).GetComponent<ColorProfileManagerScript>();
		colorProfileManager.mainScript = this;

        // instantiate the right parallax layer
        if (SceneManager.GetActiveScene().name.ToLower().Contains("purple") ||
            SceneManager.GetActiveScene().name.Contains("Demo_purple")          )
            Instantiate(Resources.Load("Prefabs/Parallax_Purple"));
        // The color checks are separate ifs and lower-case the name first, so a scene name holding
        // two color words spawns two parallax prefabs.
        if (SceneManager.GetActiveScene().name.ToLower().Contains("blue") ||
            SceneManager.GetActiveScene().name.Contains("Demo_blue")         )
            Instantiate(Resources.Load("Prefabs/Parallax_Blue1"));
        if (SceneManager.GetActiveScene().name.ToLower().Contains("green"))
            Instantiate(Resources.Load("Prefabs/Parallax_Green"));
        if (SceneManager.GetActiveScene().name.ToLower().Contains("red"))
            Instantiate(Resources.Load("Prefabs/Parallax_Red"));

        // instantiate Main camera
        m_instance = this;
        mainCamera = ((GameObject)Instantiate(Resources.Load("Prefabs/MainCamera"))).GetComponent<CameraScript>();
        // Instantiate names a clone with a "(Clone)" suffix; the rename lets a lookup by the plain
        // name find it.
        mainCamera.name = "MainCamera";
        // The scene must contain an object named TopCamera; otherwise Find returns null and
        // GetComponent throws.
        topCamera = GameObject.Find("TopCamera").GetComponent<Camera>();


		colorProfileManager.Load();

        // Checkpoints and pixies start empty in every scene, and the count of banked pixies
        // restarts at 0.
        checkpoints = new List<CheckpointScript>();
        currentCheckpoint = null;

        pixies = new List<PixieScript>();
        dust = new List<DustScript>();
		pixiesCollected = 0;

        // load all achievements here
        initSaveHandlers();
        // The slots must be filled before one is selected: the slot chosen in the menu (saveID)
        // stays selected from scene to scene. The achievement handler is created afterwards.
        setSaveHandler(saveID);
        // Created only after the slot is selected.
        achievementHandler = new Achievement();
        achievementHandler.init();
    }

    void Start()
    {
        if (Application.isEditor)
        {
            // In the editor only vsync is turned off and the frame rate is left uncapped.
            QualitySettings.vSyncCount = 0;
        }
        else
        {
            // Caps at twice the display refresh rate, for example 60 Hz gives 120 frames per
            // second.
            Application.targetFrameRate = Screen.currentResolution.refreshRate * 2;
        }

        screenWidth = Screen.width;
        screenHeight = Screen.height;

        if (SoundHandlerScript.m_instance == null)
        {
            Instantiate(Resources.Load("Prefabs/SoundHandler"));
        }

        if (MusicHandlerScript.m_instance == null)
        {
            Instantiate(Resources.Load("Prefabs/MusicHandler"));
        }

		// if there's a flag, enter hardmode, der
        GameObject flag = GameObject.Find("flag_hardmode");
        // The flag object is a one-time signal: finding it turns hard mode on, and it is destroyed
        // so it does not remain in the scene.
        if (flag != null)
        {
            Debug.Log(">>> HARD MODE ENABLED <<<");
            hardmode = true;
            Destroy(flag);
        }

        if (hardmode)
		{
			// put player at first checkpoint
			foreach( var c in checkpoints )
			{
				// Only checkpoints already in the list at this point are searched. Activating id 0
				// makes it currentCheckpoint and clears the checkpoints that precede it in the
				// list.
				if (c.checkpointId == 0)
				{
					ActivateCheckpoint(c);
					break;
				}
			}
		}
    }

    void OnApplicationQuit()
    {
        // Test levels never write their save on quit.
        if (testLevelDontSave == true)
        {
            return;
        }
        if (saveHandler == null)
        {
            // If no slot was ever selected, an empty SaveScript is written rather than nothing.
            saveHandler = new SaveScript();
        }
        saveHandler.Save(savePath);
    }

    void Update()
    {
		if(Application.isEditor)
			DevShortcuts();

        // isDustLevel latches: it becomes true once any dust is registered and nothing here sets
        // it back.
        if (dust.Count > 0)
        {
            isDustLevel = true;
        }
        // Passes the same list object each frame, so the color manager sees dust added or removed.
        colorProfileManager.dust = dust; // container

        // Burning, boss, endless and hub scenes show the full count of 5 whatever has been
        // collected.
        if (player.IsOnFire() ||
            SceneManager.GetActiveScene().name.ToLower().Contains("boss")   ||
            SceneManager.GetActiveScene().name.ToLower().Contains("endless")||
            SceneManager.GetActiveScene().name.ToLower().Contains("hub")    )
        {
            colorProfileManager.pigment_count = 5;
        }
        else
        {
            colorProfileManager.most_pigment_count = saveHandler.GetMostPigments();
            // Pending pixies count toward the displayed pigments even before a checkpoint banks
            // them, e.g. 2 banked plus 1 pending shows 3.
            colorProfileManager.pigment_count = pixiesCollected + pixiesPending;
        }

        // Checked last, so the editor override beats both branches above.
        if( dev_forced_pixies > 0 )
            colorProfileManager.pigment_count = dev_forced_pixies;
    }

    public void printAchievements()
    {
        // Reads achievements against the levels in the active slot only.
        var achievements_dict = achievementHandler.getAllAchievements(true, saveHandler.Levels);
        foreach (var a in achievements_dict.Values)
        {
            print(a);
        }
    }

    /// <summary>
    /// Returns the AllAllPix percentage for slot i from that slot's own levels, or -1 when the slot
    /// is empty or the achievement is not found.
    /// </summary>
    public float GetProfileCompletionPercent(int i)
    {
        if (saveHandlers[i] != null)
        {
            Achievement percent_complete = achievementHandler.getAchievementByName("AllAllPix", true, saveHandlers[i].Levels);
            if (percent_complete != null)
            {
                return percent_complete.percent;
            }
        }

        return -1;
    }

    public Achievement GetAchievement(string name)
    {
        return achievementHandler.getAchievementByName(name, true, saveHandler.Levels);
    }

    /// <summary>
    /// Loads every slot at startup; a slot whose Load returns null becomes a new SaveScript, so
    /// after this call no entry is null.
    /// </summary>
    public void initSaveHandlers()
    {
        string path = string.Empty;
        for (int i = 0; i < 5; i++)
        {
            path = Path.Combine(Application.dataPath, "save" + i);
            saveHandlers[i] = SaveScript.Load(path);
            if (saveHandlers[i] == null)
            {
                saveHandlers[i] = new SaveScript();
            }
        }
    }

    /// <summary>
    /// An id outside 0–4 is printed and ignored, leaving the previous slot, path and saveID
    /// unchanged.
    /// </summary>
    public void setSaveHandler(int saveId)
    {
        if (saveId < 0 || saveId >= 5) // since there are 5 save slots
        {
            print("invalid save id " + saveId);
            return;
        }
        saveID = saveId;
        savePath = Path.Combine(Application.dataPath, "save" + saveId);
        saveHandler = saveHandlers[saveId];
        if (saveHandler == null)
        {
            saveHandler = new SaveScript();
            saveHandlers[saveId] = saveHandler;
        }

        // Records the active scene name in the chosen slot.
        saveHandler.SetLevel(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Banks only the pending pixies tied to this checkpoint's id, and returns true if at least one
    /// was banked.
    /// </summary>
    public bool Pixie_Collect( CheckpointScript c )
    {
        // if there are pending pixies, collect them
        var ret = false;
        var list = new List<PixieScript>();
        // Matches are gathered into a separate list and removed afterwards, because removing from
        // pending_pixies inside its own foreach would throw InvalidOperationException.
        foreach( var p in pending_pixies )
        {
            if( p.needsCheckpointId == c.checkpointId )
            {
                p.Collect();
                pixiesCollected++;
                p.collected = true;
                list.Add(p);
                ret = true;
            }
        }

        // remove pending pixies from the stack
        foreach (var p in list)
        {
            // Unity's bool conversion is false for a destroyed object, so destroyed pixies are not
            // removed here.
            if( p )
                pending_pixies.Remove(p);
        }
        pixiesPending = pending_pixies.Count;

        return ret;
    }

    /// <summary>
    /// Returns every pending pixie to its uncollected state without counting any of them, then
    /// empties the list.
    /// </summary>
    public void Pixie_ResetPending()
    {
        foreach (var p in pending_pixies)
        {
            if (p != null)
            {
                p.Reset();
            }
        }
        pending_pixies.Clear();
        pixiesPending = pending_pixies.Count;
    }

    public void Pixie_SetPending(PixieScript p)
    {
        pending_pixies.Add(p);
        pixiesPending = pending_pixies.Count;
    }

    /// <summary>
    /// Runs only in the editor and only while the backquote key is held down.
    /// </summary>
    void DevShortcuts()
    {
        // don't run any of this when in hub
        if (SceneManager.GetActiveScene().name.Equals("World_hub"))
            return;

        if (Input.GetKey("`"))
        {
            if( Input.GetKeyDown("v") )
            {
                if( QualitySettings.vSyncCount == 0 )
                {
                    QualitySettings.vSyncCount = 1;
                }
                else
                    QualitySettings.vSyncCount = 0;
            }
            if (Input.GetKeyDown("m")) // volume control
            {
                float v = MusicHandlerScript.m_instance.GetVolume();
                // Steps music volume by 0.25 and wraps: 0.75 becomes 1.0, and the next press gives
                // 0.
                if (v >= 1f)
                    v = 0f;
                else
                    v += 0.25f;

                MusicHandlerScript.m_instance.SetVolume(v);
            }
            if (Input.GetKeyDown("r")) // reload level
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            if (Input.GetKeyDown("c")) // set checkpoint
            {
                player.SetDevRespawn();
            }
            if (Input.GetKeyDown("p"))
            {
                player.godMode = !player.godMode;
            }
            // Keys 0–5 force the displayed pigment count (0 removes the override), while 6 banks
            // one extra pixie.
            if (Input.GetKeyDown("0"))
                dev_forced_pixies = 0;
            if (Input.GetKeyDown("1"))
                dev_forced_pixies = 1;
            if (Input.GetKeyDown("2"))
                dev_forced_pixies = 2;
            if (Input.GetKeyDown("3"))
                dev_forced_pixies = 3;
            if (Input.GetKeyDown("4"))
                dev_forced_pixies = 4;
            if (Input.GetKeyDown("5"))
                dev_forced_pixies = 5;
            if (Input.GetKeyDown("6"))
                pixiesCollected++;
            if(Input.GetKeyDown("\\"))
            {
                // Toggles the whole GUI object on and off.
                GUIHandler.m_instance.gameObject.SetActive(!GUIHandler.m_instance.gameObject.activeSelf);
            }
            

        }

    }

    /// <summary>
    /// PlaySound, StopSound, StopAllLoopingSounds and FadeSound forward to the SoundHandlerScript
    /// instance that Start makes sure exists.
    /// </summary>
    public static void PlaySound(string soundName, bool enableLoop = false, bool play_multiple = false)
    {
        SoundHandlerScript.m_instance.PlaySound(soundName,enableLoop,play_multiple);
    }

    public static void StopSound(string soundName, bool disableLoop = false)
    {
        SoundHandlerScript.m_instance.StopSound(soundName, disableLoop);
    }

    public void muffleMusic(bool muffle)
    {
        if( muffle)
            MusicHandlerScript.Muffle();
        else
            MusicHandlerScript.Unmuffle();
    }

    public static void StopAllLoopingSounds()
    {
        SoundHandlerScript.m_instance.StopAllLoopingSounds();
    }

    /// <summary>
    /// Returns false when the checkpoint is already current. Otherwise it walks the list and clears
    /// each non-matching checkpoint until the match is found. The match is activated only if
    /// hasActivated is false; if it is already set, it is cleared too and the method returns false.
    /// Checkpoints after the match are not reached in that call.
    /// </summary>
    internal bool ActivateCheckpoint(CheckpointScript checkpoint)
	{
        if (currentCheckpoint == checkpoint)
        {
            return false;
        }
        foreach (var c in checkpoints)
		{
			if( checkpoint == c && !c.hasActivated )
            {
                currentCheckpoint = checkpoint;
                c.hasActivated = true;
                return true;
            }
			else
			{
				c.Clear();
                c.hasActivated = false;
            }
		}
        return false;
	}

    internal void HueShift()
    {
        colorProfileManager.HueShift();
    }

    internal void RadialBlur()
    {
        colorProfileManager.RadialBlur();
    }

    /// <summary>
    /// Without an argument, the world comes from the scene name. Later checks overwrite earlier
    /// ones, so a name containing both blue and red yields red. Hub scenes return 0 before the save
    /// is asked.
    /// </summary>
    internal static int GetWorldPixies(string world = null)
    {
        if (world == null)
        {
            if (SceneManager.GetActiveScene().name.ToLower().Contains("purple"))
                world = "purple";
            if (SceneManager.GetActiveScene().name.ToLower().Contains("blue"))
                world = "blue";
            if (SceneManager.GetActiveScene().name.ToLower().Contains("green"))
                world = "green";
            if (SceneManager.GetActiveScene().name.ToLower().Contains("red"))
                world = "red";
            if( SceneManager.GetActiveScene().name.ToLower().Contains("hub"))
                return 0; // we're only going to worry about this for the worldmap (at world level)
        }
        return m_instance.saveHandler.GetWorldPigments(world);
    }

    internal static void FlashBrightness(float brightness)
    {
        m_instance.colorProfileManager.FlashBrightness(brightness);
    }

    internal static void ForceBrightness(float brightness)
    {
        m_instance.colorProfileManager.ForceBrightness(brightness);
    }

    internal static void SetNormalTime(float end_time)
    {
        // The time is stored together with the current banked pixie count but is not written to
        // disk here.
        m_instance.saveHandler.SetNormalTime(end_time, m_instance.pixiesCollected);
    }

    internal static void SetHardTime(float end_time)
    {
        m_instance.saveHandler.SetHardTime(end_time, m_instance.pixiesCollected);
    }

    /// <summary>
    /// Shows the save icon when a GUIHandler exists, then writes the active slot to savePath.
    /// </summary>
    internal static void Save()
    {
        if (GUIHandler.m_instance)
            GUIHandler.m_instance.TripSaveIcon();

        m_instance.saveHandler.Save(m_instance.savePath);
    }

    internal static void FadeSound(string soundName, float rate)
    {
        SoundHandlerScript.m_instance.FadeSound(soundName, rate);
    }

    /// <summary>
    /// Unlike Pixie_Collect, banks every pending pixie whatever checkpoint it needs.
    /// </summary>
    internal void CollectPendingPixies()
	{
        var list = new List<PixieScript>();
		foreach( var p in pending_pixies )
		{
			p.Collect();
			pixiesCollected++;
            p.collected = true;
            list.Add(p);
		}

        // remove pending pixies from the stack
		foreach( var p in list )
		{
			if(p)
				pending_pixies.Remove(p);
		} 
        pixiesPending = pending_pixies.Count;
    }

    internal void PixelateForward()
    {
        colorProfileManager.PixelateForward();
    }

    internal void PixelateReverse()
    {
        colorProfileManager.PixelateReverse();
    }

    internal void SetBlur(bool paused)
    {
        colorProfileManager.SetBlur( paused );
    }

    /// <summary>
    /// Defaults: intensity 22, decay 2.
    /// </summary>
    internal static void CameraShake(float intensity = 22, float decay = 2)
    {
        m_instance.mainCamera.Shake(intensity,decay);
    }

    /// <summary>
    /// Any scene whose name contains Demo_ also counts as a hub here.
    /// </summary>
    internal static bool IsHub()
    {
        if (SceneManager.GetActiveScene().name.ToLower().Contains("hub") ||
                SceneManager.GetActiveScene().name.Contains("Demo_"))
        {
            return true;
        }
        return false;
    }

    internal static float GetBrightness()
    {
        return m_instance.colorProfileManager.GetBrightness();
    }

    internal static void SetWorldMapLevel(string level_name)
    {
        m_instance.saveHandler.SetWMLevel(level_name);
        // The world-map level is written to disk as soon as it changes.
        m_instance.saveHandler.Save(m_instance.savePath);
    }

    internal static string GetWorldMapLevel()
    {
        return m_instance.saveHandler.GetWMLevel();
    }

    /// <summary>
    /// The demo unlocks everything. Otherwise a level opens when the world's pigments reach its
    /// requirement, e.g. 12 against 10 unlocks. In a hub scene GetWorldPixies gives 0, so only
    /// requirements of 0 or less pass.
    /// </summary>
    internal static bool IsLevelLocked(string level_name)
    {
        if (is_Demo)
            return false;

        var req = LevelMappingScript.GetRequirement(level_name);
        var worldPigs = GetWorldPixies();
        if (worldPigs >= req)
            return false;

        return true;
    }

    internal static void SavePurplePuzzle(int p1, int p2, int p3)
    {
        m_instance.saveHandler.SavePurplePuzzle(p1,p2,p3);
        // Puzzle state and previous pigments, like the world-map level, are saved immediately.
        Save();
    }

    internal static void GetPurplePuzzle(out int p1, out int p2, out int p3)
    {
        m_instance.saveHandler.GetPurplePuzzle(out p1, out p2, out p3);
    }

    internal static void SetPreviousPigments(int pigment_count)
    {
        m_instance.saveHandler.SetPreviousPigments(pigment_count);
        Save();
    }
    internal static int GetPreviousPigments()
    {
        return m_instance.saveHandler.GetPreviousPigments();
    }

    /// <summary>
    /// Zero or negative times show the placeholder. 75.5 gives 01:15.500, 3725.25 gives
    /// 1:02:05.250, and 9.5 gives 09.500.
    /// </summary>
    internal static string FormatTime(float t)
    {
        var rv = "--:--.---";
        if (t > 0)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(t * 1000);
            if (time.Hours > 0)
            {
                rv = string.Format("{0}:{1:D2}:{2:D2}.{3:D3}", time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
            }
            else if (time.Minutes > 0)
            {
                rv = string.Format("{0:D2}:{1:D2}.{2:D3}", time.Minutes, time.Seconds, time.Milliseconds);
            }
            else
            {
                rv = string.Format("{0:D2}.{1:D3}", time.Seconds, time.Milliseconds);
            }
        }
        return rv;
    }


    /// <summary>
    /// Each volume getter returns 0 and each setter does nothing while its handler instance is
    /// missing.
    /// </summary>
    public float GetMasterVolume()
    {
        if (SoundHandlerScript.m_instance)
        {
            return SoundHandlerScript.m_instance.masterVolume;
        }
        return 0;
    }

    public void SetMasterVolume(float value)
    {
        if (SoundHandlerScript.m_instance)
        {
            SoundHandlerScript.m_instance.masterVolume = value;
        }
    }

    public float GetMusicVolume()
    {
        if (MusicHandlerScript.m_instance)
        {
            return MusicHandlerScript.m_instance.GetVolume();
        }
        return 0;
    }

    public void SetMusicVolume(float value)
    {
        if (MusicHandlerScript.m_instance)
        {
            MusicHandlerScript.m_instance.SetVolume(value);
        }
    }

    public float GetSoundVolume()
    {
        if (SoundHandlerScript.m_instance)
        {
            return SoundHandlerScript.m_instance.soundVolume;
        }
        return 0;
    }

    public void SetSoundVolume(float value)
    {
        if (SoundHandlerScript.m_instance)
        {
            SoundHandlerScript.m_instance.soundVolume = value;
        }
    }
}
