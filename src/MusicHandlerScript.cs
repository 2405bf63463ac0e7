/*
 * Keeps one persistent music player across scenes. GetTrack maps the active scene name to a
 * Resources prefab name. When a load changes the track, the old source becomes fade_out and a new
 * one starts at volume 0 as fade_in. Update crossfades them, keeps the settled source at
 * masterMusic, can fade everything to silence, and lowers the low-pass cutoff while the game is
 * paused, muffle is forced, or the player is swimming, dying or respawning. When none of these
 * apply, the cutoff climbs back up. The volume is saved in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class MusicHandlerScript : MonoBehaviour
{
    string current_track;
    public AudioSource music;
    public AudioLowPassFilter lowPass;

    public AudioSource fade_out;
    public AudioSource fade_in;

    float masterMusic;

    public static MusicHandlerScript m_instance = null;

    MarioScript player;

    /// <summary>
    /// Rows are checked top to bottom, and the first key found inside the scene name decides the
    /// track; a scene with no match gets Coral.
    /// </summary>
    string[,] level2track = new string[,] { { "dornedor", "Emerald" }, { "intro", "Emerald" }, { "World_hub", "Emerald" }, { "Purple_01", "Coral" },
      {"Purple_02", "Emerald"}, {"Purple_03", "Silver"}, {"Purple_04", "Coral"}, {"Purple_05", "Emerald"}, {"Purple_06", "Silver"}, {"Purple_alt_01", "Coral"},
      {"Purple_alt_02", "Emerald"},
      {"Purple_alt_03", "Silver"}, { "Purple_alt_04", "Bluebonnet" }, { "Purple_Scroll_01", "Indigo" }, { "Purple_Scroll_02", "Indigo" }, { "Purple_Scroll_03", "Indigo" }, {"Purple_boss2", "Indigo" },
      {"Blue_01", "Bluebonnet"}, {"Blue_02", "Silver"}, {"Blue_alt_01", "Emerald"}, {"Green_01", "Silver"},{ "Red_01", "Ivy" }, {"Purple_ZDUMMY", "Coral" }, {"world", "Coral" }
    };

    bool fade_mute = false;
    float fade_rate = 0.25f;
    float unmuffle_cutoff_frequency = 22000f;
    float unmuffle_rate = 22000f;
    public float muffle_cutoff_frequency = 2500f;

    public bool muffle = false;
    public bool forced_muffle = false;

    private void Awake()
    {
        // A handler from a later scene destroys itself, so only the first one stays.
        if (m_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            m_instance = this;
            name = "MusicHandlerPrefab";
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Start()
    {
        masterMusic = PlayerPrefs.GetFloat("musicVolume", .6f);
    }

    public static void Muffle()
    {
        m_instance.forced_muffle = true;
    }

    public static void Unmuffle()
    {
        m_instance.forced_muffle = false;
    }

    public static void FadeMute()
    {
        m_instance.fade_mute = true;
    }

    public static void UnFadeMute()
    {
        m_instance.fade_mute = false;
    }

    private void OnLevelWasLoaded()
    {
        // If the new scene uses the same track, the music simply continues.
        if (current_track != GetTrack(SceneManager.GetActiveScene().name))
        {
            if (fade_out)
            {
                Destroy(fade_out.gameObject);
            }
            // Any source still fading out is destroyed first, so at most two sources fade at once.
            fade_out = music;

            current_track = GetTrack(SceneManager.GetActiveScene().name);
            GameObject mu = (GameObject)Instantiate(Resources.Load(current_track));
            music = mu.GetComponent<AudioSource>();
            music.volume = 0;
            lowPass = music.GetComponent<AudioLowPassFilter>();
            lowPass.cutoffFrequency = unmuffle_cutoff_frequency;
            DontDestroyOnLoad(music.gameObject);
            music.Play();
            fade_in = music;
        }
    }

    void Update()
    {
        if ((MainScript.m_instance != null) && (MainScript.m_instance.player != null))
        {
            player = MainScript.m_instance.player;
        }
        // On the first frame no track has been chosen yet, so the current scene's track is created
        // and faded in.
        if (current_track == null)
        {
            current_track = GetTrack(SceneManager.GetActiveScene().name);
            GameObject mu = (GameObject)Instantiate(Resources.Load(current_track));
            music = mu.GetComponent<AudioSource>();
            lowPass = music.GetComponent<AudioLowPassFilter>();
            lowPass.cutoffFrequency = unmuffle_cutoff_frequency;
            music.volume = 0;
            DontDestroyOnLoad(music.gameObject);
            music.Play();
            fade_in = music;
        }
        
        // Fade-mute lowers volume by 1 per unscaled second and skips everything below, muffling
        // included.
        if (fade_mute)
        {
            if (music.volume > 0f)
            {
                music.volume -= Time.unscaledDeltaTime;
            }
            else
            {
                music.volume = 0f;
            }
            return;
        }
        
        if (fade_in)
        {
            if (fade_in.volume < masterMusic)
            {
                // Uses scaled time, so crossfades pause while timeScale is 0; from 0 to the
                // default 0.6 takes 2.4 s.
                fade_in.volume += (fade_rate * Time.deltaTime);
            }
            else
            {
                fade_in.volume = masterMusic;
                fade_in = null;
            }
        }

        if (fade_out)
        {
            if (fade_out.volume > 0f)
            {
                fade_out.volume -= (fade_rate * Time.deltaTime);
            }
            else
            {
                fade_out.volume = 0f;
                // After Destroy the reference tests false from the next frame, so this branch
                // stops running.
                Destroy(fade_out.gameObject);
            }
        }

        // A settled source, for example after an unmute, climbs back to masterMusic at 1 per
        // unscaled second.
        if (music != fade_in && music != fade_out)
        {
            if (music.volume < masterMusic)
            {
                music.volume += Time.unscaledDeltaTime;
            }
            else
            {
                music.volume = masterMusic;
            }

        }

        if (Time.timeScale == 0 || forced_muffle || (player != null && player.swimming) || (player != null && (player.isSuiciding || player.IsDead() || player.IsRespawning())))
        {
            muffle = true;
        }
        else
        {
            muffle = false;
        }

        if (muffle)
        {
            // Muffling takes effect at once, while unmuffling climbs at 22000 Hz/s, so going from
            // 2500 back to 22000 takes about 0.89 s.
            lowPass.cutoffFrequency = muffle_cutoff_frequency;
        }
        else
        {
            if (lowPass.cutoffFrequency >= unmuffle_cutoff_frequency)
            {
                lowPass.cutoffFrequency = unmuffle_cutoff_frequency;
            }
            else
            {
                lowPass.cutoffFrequency += (unmuffle_rate * Time.unscaledDeltaTime);
            }
        }
    }
    
    String GetTrack(String levelName)
    {
        // Uses the active scene's name for the lookup.
        for (int i = 0; i <= level2track.GetUpperBound(0); i++)
        {
            if (SceneManager.GetActiveScene().name.Contains(level2track[i, 0]))
            {
                return level2track[i, 1];
            }
        }
        return "Coral";
    }

    internal float GetVolume()
    {
        return masterMusic;
    }

    internal void SetVolume(float value)
    {
        masterMusic = value;
        // Clamped to the range 0 to 1 before being saved.
        if (masterMusic > 1)
            masterMusic = 1;
        if (masterMusic <= 0)
            masterMusic = 0;
        PlayerPrefs.SetFloat("musicVolume", masterMusic);
    }
}
