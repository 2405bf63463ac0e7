/*
 * Runs one level portal on the hub map: it builds a row of five pigment markers, a portal and a
 * hidden skull, then each frame reflects the level's save progress, lock state and hard-mode
 * choice. Start creates every object, and Update reads them afterwards. Update first hands any
 * pending unlock entry naming this level to the hub GUI, then syncs the skull and lock, and shows
 * info and takes input while the player is within 128 units. Once submit is pressed,
 * start_level_load is set, and later frames only run the walk-in transition until the scene loads.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

using System.IO;// txt

using UnityEngine.UI;



public class HubPortalScript : MonoBehaviour {



    /// <summary>
    /// Used as the key for save queries, as the substring matched against hub unlock entries, and
    /// as the scene loaded on entry; a name containing "boss" in any case selects the boss portal
    /// prefab.
    /// </summary>
    public string level_name;



    public tk2dSpriteCollectionData purple_collection;



    private MarioScript player;



    /// <summary>
    /// The five markers sit in a row 32 units apart around the portal; pigment3 is this object's
    /// own sprite, while the other four are new objects.
    /// </summary>
    private tk2dSprite pigment1;



    private tk2dSprite pigment2;



    private tk2dSprite pigment3;



    private tk2dSprite pigment4;



    private tk2dSprite pigment5;



    /// <summary>
    /// Flame effects are created only when the saved hard pigment count reaches their slot, and at
    /// most once each, because they are checked for null before creating.
    /// </summary>
    private ParticleSystem hard1;



    private ParticleSystem hard2;



    private ParticleSystem hard3;



    private ParticleSystem hard4;



    private ParticleSystem hard5;



    /// <summary>
    /// Stays null until the player confirms entry; once set, Update skips everything after the
    /// transition block on every later frame.
    /// </summary>
    private string start_level_load;





    // portal

    public GameObject portal;

    public PortalScript portal_script;





    // info

    public bool locked;

    public int requirement = 0;

    private HubGUIHandlerScript hub_gui;





    // hard

    public bool hardmode;

    private GameObject skull;

    private SpriteRenderer skull_sprite;

    private ParticleSystem skull_particles1;

    private ParticleSystem skull_particles2;



    // pigment

    public int pigment_count = -1;

    /// <summary>
    /// -1 means the save has not been read yet. A read that also returns -1 is stored as -2, so the
    /// save is queried only once rather than every frame.
    /// </summary>
    public int hard_count = -1;









	// Use this for initialization

	void Start () {



        GameObject g = null;



        // pigment_1

        g = new GameObject("pigment1");

        // With the portal at x = 100, the markers land at x = 36, 68, 100, 132 and 164.
        g.transform.position = this.transform.position + (Vector3.left * 64.0f);

        pigment1 = g.AddComponent<tk2dSprite>();

        PigmentOff(pigment1);



        // pigment_2

        g = new GameObject("pigment2");

        g.transform.position = this.transform.position + (Vector3.left * 32.0f);

        pigment2 = g.AddComponent<tk2dSprite>();

        PigmentOff(pigment2);



        // pigment_3

        pigment3 = this.GetComponent<tk2dSprite>();

        // Every marker starts in the off state, and Update raises it later from the saved counts.
        PigmentOff(pigment3);



        // pigment_4

        g = new GameObject("pigment4");

        g.transform.position = this.transform.position + (Vector3.right * 32.0f);

        pigment4 = g.AddComponent<tk2dSprite>();

        PigmentOff(pigment4);



        // pigment_5

        g = new GameObject("pigment5");

        g.transform.position = this.transform.position + (Vector3.right * 64.0f);

        pigment5 = g.AddComponent<tk2dSprite>();

        PigmentOff(pigment5);





        // portal

        if (level_name.ToLower().Contains("boss"))
        {
            // The portal is a separate root object, not a child of this one, and it sits 32 units
            // above the middle marker.
            portal = (GameObject)Instantiate(Resources.Load("Prefabs/PortalBossPrefab"));
        }
        else {
            portal = (GameObject)Instantiate(Resources.Load("Prefabs/PortalPrefab"));
        }

        portal.transform.position = pigment3.transform.position + (Vector3.up * 32.0f);

        portal_script = portal.GetComponent<PortalScript>();

        // The hub flag goes to the portal before any SetHubLocked call that Update makes.
        portal_script.hub = true;



        // skull

        skull = (GameObject)Instantiate(Resources.Load("Prefabs/HardSkullPrefab"));

        skull.transform.parent = portal.transform;

        // Parenting the skull to the portal makes it follow the portal; the added Vector3.forward
        // moves it one unit along z.
        skull.transform.position = portal.transform.position + (Vector3.up * 128.0f) + Vector3.forward;

        skull_sprite = skull.GetComponent<SpriteRenderer>();



        Color skull_color = Color.white;

        // The skull starts fully transparent, and FadeInSkull raises its alpha.
        skull_color.a = 0.0f;

        skull_sprite.color = skull_color;



        // Only the first two direct children that carry a ParticleSystem are kept; any further
        // ones are ignored. The emission lines below need both of them to exist.
        foreach (Transform t in skull.transform) {



            if (t != null && t.GetComponent<ParticleSystem>() != null) {

                

                if (skull_particles1 == null) {

                    skull_particles1 = t.GetComponent<ParticleSystem>();

                }

                else if (skull_particles2 == null) {

                    skull_particles2 = t.GetComponent<ParticleSystem>();

                }

            }



        }



        var em = skull_particles1.emission;

        em.enabled = false;

        em = skull_particles2.emission;

        em.enabled = false;



        string world_map_level = MainScript.GetWorldMapLevel();

        // When the stored world map level equals this portal's level, the player and the camera
        // are snapped onto the portal, so the hub resumes at the level just left.
        if (world_map_level != null && world_map_level.CompareTo(level_name) == 0) {



            MainScript.m_instance.player.transform.position = portal.transform.position;

            MainScript.m_instance.mainCamera.ForceToPosition(portal.transform.position);



        }



    }



    /// <summary>
    /// Alpha rises by 2 per second, so it goes from 0 to 1 in about 0.5 s, and the particles switch
    /// on once alpha passes 0.5, about 0.25 s in. The clamp keeps alpha at 1.
    /// </summary>
    void FadeInSkull() {



        Color skull_color = skull_sprite.color;

        skull_color.a += Time.deltaTime * 2.0f;



        if (skull_color.a >= 1.0f) {

            skull_color.a = 1.0f;

        }



        if (skull_color.a >= 0.5f) {



            var em = skull_particles1.emission;

            em.enabled = true;

            em = skull_particles2.emission;

            em.enabled = true;



        }



        skull_sprite.color = skull_color;

    }



    /// <summary>
    /// Emission stops at once, while the sprite fades out over about 0.5 s and is clamped at 0.
    /// </summary>
    void FadeOutSkull() {



        var em = skull_particles1.emission;

        em.enabled = false;

        em = skull_particles2.emission;

        em.enabled = false;



        Color skull_color = skull_sprite.color;

        skull_color.a -= Time.deltaTime * 2.0f;



        if (skull_color.a <= 0.0f) {

            skull_color.a = 0.0f;

        }



        skull_sprite.color = skull_color;

    }





    /// <summary>
    /// The three marker states are all frames of purple_collection: hard, collected (PigmentOn) and
    /// empty (PigmentOff).
    /// </summary>
    void PigmentHard(tk2dSprite sprite){



        sprite.SetSprite(purple_collection, "purple_doodads_51");

    }



    void PigmentOn(tk2dSprite sprite){



        sprite.SetSprite(purple_collection, "purple_doodads_50");

    }



    void PigmentOff(tk2dSprite sprite){



        sprite.SetSprite(purple_collection, "purple_doodads_49");

    }





    /// <summary>
    /// Acts only when the state actually changes, and it sets only the object and its direct
    /// children, not deeper descendants.
    /// </summary>
    void SetActive(GameObject g, bool active){



        if(g && g.activeSelf != active){

            

            g.SetActive(active);



            foreach(Transform t in g.transform){

                if(t){

                    t.gameObject.SetActive(active);

                }

            }



        }



    }







	// Update is called once per frame

	void Update () {



        if (hub_gui == null) {

            hub_gui = HubGUIHandlerScript.GetInstance();

        }



        if (hub_gui.paused) {

            return;

        }





        // Entries are read in order. A non-null entry containing level_name is consumed by setting
        // it to null, and its index 0, 1 or 2 picks which hub GUI unlock slot points at this
        // portal.
        if (hub_gui != null && hub_gui.unlocks != null && hub_gui.unlocks.Length > 0) {



            for (int i = 0; i < hub_gui.unlocks.Length; i++) {

                if (hub_gui.unlocks[i] != null) {

                    

                    string s = hub_gui.unlocks[i];



                    // open portal

                    if (s.Contains(level_name)) {

                        

                        Debug.Log(">>>>>>>>>>>>>>>>> " + s);



                        hub_gui.unlocks[i] = null;



                        if (i == 0) {

                            hub_gui.portal_unlock_1 = this;

                        }



                        if (i == 1) {

                            hub_gui.portal_unlock_2 = this;

                        }



                        if (i == 2) {

                            hub_gui.portal_unlock_3 = this;

                        }



                    }

                    // not current portal

                    else {



                        // Scanning stops at the first non-null entry that names another level.
                        // With entries {"A", "B"} and level_name "B", this portal does nothing,
                        // because "A" is checked first.
                        break;



                    }

                    

                }

            }

        }









        portal_script.hardmode = hardmode;



        // The skull shows only while hard mode is on and this portal's script is the active
        // portal; otherwise it fades out.
        if (hardmode && PortalScript.active_portal == portal_script) {

            FadeInSkull();

        }

        else {

            FadeOutSkull();

        }



        // The lock state is read again every frame, so an unlock during the hub session applies
        // right away.
        locked = MainScript.IsLevelLocked(level_name);

        portal_script.SetHubLocked(locked);



        if (player == null) { player = MainScript.m_instance.player; }





        // load level

        if (start_level_load != null) {



            HubGUIHandlerScript.HidePortal(this.gameObject);



            // check transition

            Vector3 player_position = MainScript.m_instance.player.transform.position;

            // The portal pivot is the player's target: within 12 units the black swipe starts, and
            // within 4 units the scene loads. The swipe therefore always begins before or on the
            // same frame as the load.
            if (Vector3.Distance(portal_script.GetPivotPosition(), player_position) < 12.0f) {



                HubGUIHandlerScript.SwipeBlack(true);



            }



            // load

            if (Vector3.Distance(portal_script.GetPivotPosition(), player_position) < 4.0f) {



                if (hardmode) {

                    // The marker object survives the scene change through DontDestroyOnLoad, so it
                    // carries the hard-mode choice into the loaded level.
                    GameObject flag_hardmode = new GameObject("flag_hardmode");

                    DontDestroyOnLoad(flag_hardmode);

                }



                Debug.Log("Loading " + start_level_load);



                SceneManager.LoadScene(start_level_load);

            }



            return;

        }







        // check pigments

        if(pigment_count == -1){



            pigment_count = MainScript.m_instance.saveHandler.GetNormalPigments(level_name);



            if (pigment_count == -1) {

                pigment_count = -2;

            }



            // The counts are cumulative. A saved count of 3 turns on markers 1 to 3, and markers 4
            // and 5 stay off.
            if (pigment_count >= 1) {

                PigmentOn(pigment1);

            }



            if (pigment_count >= 2) {

                PigmentOn(pigment2);

            }



            if (pigment_count >= 3) {

                PigmentOn(pigment3);

            }



            if (pigment_count >= 4) {

                PigmentOn(pigment4);

            }



            if (pigment_count >= 5) {

                PigmentOn(pigment5);

            }



        }





        // check hard pigments

        if (hard_count == -1) {



            hard_count = MainScript.m_instance.saveHandler.GetHardPigments(level_name);



            if (hard_count == -1) {

                hard_count = -2;

            }



            // This runs after the normal pass, so a hard pigment replaces the collected frame on
            // the same marker. With hard_count 2, markers 1 and 2 become hard and get flames
            // placed one unit forward on z.
            if (hard_count >= 1) {



                if (hard1 == null) {



                    hard1 = ((GameObject)Instantiate(Resources.Load("Prefabs/HardFlamesParticles"))).GetComponent<ParticleSystem>();

                    hard1.transform.position = pigment1.transform.position + (Vector3.forward);



                }



                PigmentHard(pigment1);

            }



            if (hard_count >= 2) {



                if (hard2 == null) {



                    hard2 = ((GameObject)Instantiate(Resources.Load("Prefabs/HardFlamesParticles"))).GetComponent<ParticleSystem>();

                    hard2.transform.position = pigment2.transform.position + (Vector3.forward);



                }



                PigmentHard(pigment2);

            }



            if (hard_count >= 3) {



                if (hard3 == null) {



                    hard3 = ((GameObject)Instantiate(Resources.Load("Prefabs/HardFlamesParticles"))).GetComponent<ParticleSystem>();

                    hard3.transform.position = pigment3.transform.position + (Vector3.forward);



                }



                PigmentHard(pigment3);

            }



            if (hard_count >= 4) {



                if (hard4 == null) {



                    hard4 = ((GameObject)Instantiate(Resources.Load("Prefabs/HardFlamesParticles"))).GetComponent<ParticleSystem>();

                    hard4.transform.position = pigment4.transform.position + (Vector3.forward);



                }



                PigmentHard(pigment4);

            }



            if (hard_count >= 5) {



                if (hard5 == null) {



                    hard5 = ((GameObject)Instantiate(Resources.Load("Prefabs/HardFlamesParticles"))).GetComponent<ParticleSystem>();

                    hard5.transform.position = pigment5.transform.position + (Vector3.forward);



                }



                PigmentHard(pigment5);

            }



        }





        // hard flames

        var em = new ParticleSystem.EmissionModule();



        // Each frame, flames emit only while their marker's renderer is visible to a camera.
        if (hard1) {

            em = hard1.emission;

            em.enabled = pigment1.GetComponent<Renderer>().isVisible;

        }



        if (hard2) {

            em = hard2.emission;

            em.enabled = pigment2.GetComponent<Renderer>().isVisible;

        }



        if (hard3) {

            em = hard3.emission;

            em.enabled = pigment3.GetComponent<Renderer>().isVisible;

        }



        if (hard4) {

            em = hard4.emission;

            em.enabled = pigment4.GetComponent<Renderer>().isVisible;

        }



        if (hard5) {

            em = hard5.emission;

            em.enabled = pigment5.GetComponent<Renderer>().isVisible;

        }





        // enough to select

        float player_portal_dist = Vector3.Distance(this.transform.position, player.transform.position);



        // The distance is measured from this object, which is the middle marker, not from the
        // portal 32 units above it.
        if (player_portal_dist < 128.0f) {





            // show info

            float time = MainScript.m_instance.saveHandler.GetNormalTime(level_name);



            HubGUIHandlerScript.ShowPortalInfo(this);

            



            // Locked portals still show their info but ignore both submit and switch.
            if (!locked) {



                // load level

                if (PlayerConfig.m_instance.PressedUISubmit()) {



                    // Storing the world map level lets Start place the player at this portal again
                    // on return. The player is then sent to walk toward the portal pivot.
                    MainScript.SetWorldMapLevel(level_name);

                    

                    start_level_load = level_name;



                    MainScript.CameraShake(22.0f, 2.0f);

                    MainScript.PlaySound("PuzzleClick", false, false);



                    MainScript.SetPreviousPigments(MainScript.GetWorldPixies(null));



                    MainScript.m_instance.player.HubLevel(portal_script.GetPivotPosition());



                }





                // toggle hard

                if (PlayerConfig.m_instance.PressedUISwitch()) {



                    // Each press flips hard mode. The value reaches the portal script and the
                    // skull on the next Update.
                    hardmode = !hardmode;



                    MainScript.CameraShake(11.0f, 4.0f);

                    MainScript.PlaySound("PuzzleClick", false, false);



                }



            }







        }

        // too far away, hide

        else {



            // Moving out of range only hides the info panel; a selection already made is not
            // undone here.
            HubGUIHandlerScript.HidePortal(this.gameObject);



        }





	}

}
