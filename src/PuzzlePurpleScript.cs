/*
 * Drives one of three rotating dial sprites in a hub puzzle. The player steps a dial by releasing
 * a button within 48 units, and each dial skips the positions its two partners hold. The instance
 * with `id` 2 coordinates. On first update it restores saved indices and marks an already solved
 * set with flames, and `CheckResults` locks all three when every position passes `IsValid`. The
 * result plays as a slowed-time sequence: a portal appears, and 15 unscaled seconds later pigments
 * spawn and the indices are saved.
 */
using UnityEngine;

public class PuzzlePurpleScript : MonoBehaviour
{
    public HubMainScript hub_main;
    public bool test_solved;
    tk2dSprite sprite;
    [SerializeField]
    private string[] order = { "12", "09", "10", "11", "13", "14", "15", "16", "01", "02", "03", "04", "05", "06", "07", "08", "09" };
    public int id;
    public PuzzlePurpleScript p1, p2, p3;
    MarioScript player;
    /// <summary>
    /// Public so the partner dials can read it when skipping taken positions.
    /// </summary>
    public int index = 0;

    /// <summary>
    /// A locked dial ignores input and no longer refreshes its sprite.
    /// </summary>
    public bool locked;

    bool play_result;

    GameObject pigment_portal;

    GameObject flame1, flame2, flame3;

    float timer;

    public LeverScript lever;

    // Use this for initialization
    void Start()
    {
        sprite = GetComponent<tk2dSprite>();
        SetSprite(order[0]);
    }

    void SetSprite(string suffix)
    {
        // Keeps the first 9 characters of the current sprite name and appends the suffix, so every
        // sprite name must be at least 9 characters long.
        sprite.SetSprite(sprite.CurrentSprite.name.Substring(0, 9) + suffix);
    }

    // Update is called once per frame
    void Update()
    {
        // The player is looked up on the first Update. Only dial 2 then restores the three saved
        // indices.
        if (player == null)
        {
            player = MainScript.m_instance.player;
            if (id == 2)
            {
                int i1, i2, i3;
                MainScript.GetPurplePuzzle(out i1, out i2, out i3);
                // Each saved value is applied only if it is a valid array position; -1 or anything
                // out of range leaves that dial's index unchanged.
                if(i1 > -1 && i1 < order.Length)
                {
                    p1.index = i1;
                }
                if (i2 > -1 && i2 < order.Length)
                {
                    p2.index = i2;
                }
                if (i3 > -1 && i3 < order.Length)
                {
                    p3.index = i3;
                }

                // An already valid restored set gets flames at all three dials and a disabled
                // lever. `play_result` is not set, so no reward or save repeats.
                if (IsValid(p1.index) && IsValid(index) && IsValid(p3.index))
                {
                    flame1 = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzleFlameParticles"));
                    flame1.transform.position = p1.transform.position + Vector3.forward * 2;

                    flame2 = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzleFlameParticles"));
                    flame2.transform.position = this.transform.position + Vector3.forward * 2;

                    flame3 = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzleFlameParticles"));
                    flame3.transform.position = p3.transform.position + Vector3.forward * 2;
                    this.lever.enabled = false;
                }
            }
        }

        // Inspector switch that forces the result sequence for this dial.
        if(this.test_solved)
        {
            this.locked = true;
            this.play_result = true;
        }

        // The sequence runs over many frames. On the first frame `timer` is 0, so the else branch
        // spawns the portal and flames and sets `timer` 15 unscaled seconds ahead.
        if(play_result)
        {
            this.test_solved = false;
            if(Time.unscaledTime > timer && timer > 0)
            {
                // Finish: five pigments at the portal, normal time, player and camera released,
                // music restored and indices saved. Clearing `play_result` ends the sequence.
                hub_main.AddPigment(pigment_portal.transform.position.x, pigment_portal.transform.position.y);
                hub_main.AddPigment(pigment_portal.transform.position.x, pigment_portal.transform.position.y);
                hub_main.AddPigment(pigment_portal.transform.position.x, pigment_portal.transform.position.y);
                hub_main.AddPigment(pigment_portal.transform.position.x, pigment_portal.transform.position.y);
                hub_main.AddPigment(pigment_portal.transform.position.x, pigment_portal.transform.position.y);
                Time.timeScale = 1;

                MainScript.m_instance.player.UnlockPlayer();
                MainScript.m_instance.mainCamera.target = this.player.gameObject;
                MainScript.m_instance.mainCamera.lerp_rate = 5f;

                MusicHandlerScript.UnFadeMute();

                MainScript.SavePurplePuzzle(p1.index, p2.index, p3.index);

                play_result = false;

                if(lever)
                {
                    lever.enabled = false;
                }
            }
            else
            {
                MusicHandlerScript.FadeMute();
                // Time scale drops by the unscaled frame time each frame until it is at or below
                // 0.5, taking about half a real second from 1.
                if (Time.timeScale > 0.5f)
                {
                    Time.timeScale -= Time.unscaledDeltaTime;
                }
                MainScript.m_instance.player.LockPlayer();
                // `pigment_portal` doubles as the "already started" marker, so the portal, flames,
                // shake and timer are created once.
                if (pigment_portal == null)
                {
                    MainScript.PlaySound("PuzzleResultAmb");
                    pigment_portal = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzlePortalParticles"));
                    pigment_portal.transform.position = this.transform.position + Vector3.up * 128;
                    MainScript.m_instance.mainCamera.target = pigment_portal;
                    MainScript.m_instance.mainCamera.lerp_rate = 2f;

                    flame1 = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzleFlameParticles"));
                    flame1.transform.position = p1.transform.position + Vector3.forward * 2;

                    flame2 = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzleFlameParticles"));
                    flame2.transform.position = this.transform.position + Vector3.forward * 2;

                    flame3 = (GameObject)Instantiate(Resources.Load("Prefabs/PuzzleFlameParticles"));
                    flame3.transform.position = p3.transform.position + Vector3.forward * 2;

                    MainScript.CameraShake(22f, 2f);

                    timer = Time.unscaledTime + 15;
                }
            }
        }

        if(locked)
        {
            return;
        }

        // Only a player within 48 units can step this dial, on release of LeftShift or joystick
        // button 2.
        if(Vector3.Distance(this.player.transform.position, this.transform.position) < 48)
        {
            if(Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.JoystickButton2))
            {
                // After a step, one extra step is taken if the new index equals a partner's.
                // Example: partner at 5, this dial 4 → 5 → 6.
                index++;
                if(id == 1)
                {
                    if (index == p2.index || index == p3.index)
                        index++;
                }
                if (id == 2)
                {
                    if (index == p1.index || index == p3.index)
                        index++;
                }
                if (id == 3)
                {
                    if (index == p1.index || index == p2.index)
                        index++;
                }
                // Wraps to the first entry after the last of the 17.
                if (index >= order.Length)
                    index = 0;
                MainScript.CameraShake(5f, 2f);
                MainScript.PlaySound("PuzzleClick", false, true);
            }
        }

        // Refreshing the sprite every frame makes restored or stepped indices show immediately.
        SetSprite(order[index]);
    }

    public void CheckResults()
    {
        // Acts only on dial 2 and only when all three positions are valid. It locks all three and
        // disables the partners' scripts before starting the result sequence.
        if(id == 2 && IsValid(p1.index) && IsValid(index) && IsValid(p3.index))
        {
            p1.locked = true;
            this.locked = true;
            p3.locked = true;
            p1.enabled = false;
            p3.enabled = false;
            play_result = true;
        }
    }

    /// <summary>
    /// True only when the entry at `orderIndex` is one of five suffixes. `orderIndex` must be
    /// within `order`.
    /// </summary>
    private bool IsValid(int orderIndex)
    {
        if (order[orderIndex] == "02")
        {
            return true;
        }
        if(order[orderIndex] == "04")
        {
            return true;
        }
        if (order[orderIndex] == "06")
        {
            return true;
        }
        if(order[orderIndex] == "08")
        {
            return true;
        }
        if(order[orderIndex] == "10")
        {
            return true;
        }
        return false;
    }
}
