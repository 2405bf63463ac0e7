using UnityEngine;
using System.Collections.Generic;

public class SoundHandlerScript : MonoBehaviour {

	/// <summary>
	/// Set by the first instance's Awake; any later copy destroys itself, so callers of the static
	/// Play always reach this one.
	/// </summary>
	public static SoundHandlerScript m_instance;

	/// <summary>
	/// The SoundBank
	/// </summary>
	private Dictionary<string, AudioSourceStruct> soundBank;

	/// <summary>
	/// The music handler.
	/// </summary>
	private MusicHandlerScript musicHandler;
	
	/// <summary>
	/// The player.
	/// </summary>
	public MarioScript player;

	private AudioSource run_source;

	public float masterVolume = 1.0f;
	public float soundVolume = 1.0f;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		//checks for any managers in the scene
		if (m_instance != null) {
			//if theres one destroy this manager
			Destroy(gameObject);
		} else {
			//else if theres none, make this instance the one manager across all scenes.
			m_instance = this;
			// Renamed so every scene finds the same object under one name, whichever scene it was
			// first placed in.
			name = "SoundHandlerPrefab";
			soundBank = new Dictionary<string, AudioSourceStruct>();
			// The general bank loads before the UI bank, so on a duplicate name the general sound
			// is kept and the UI one skipped.
			LoadSounds();
			LoadSounds("UISoundsPrefab");
			
			//persists throughout the game
			DontDestroyOnLoad (gameObject);
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {
		// Read in Start, not Awake, so a destroyed duplicate never touches the saved settings; 0.7
		// is used until the player saves a value.
		masterVolume = PlayerPrefs.GetFloat ("masterVolume", 0.7f);
		soundVolume = PlayerPrefs.GetFloat ("soundVolume", 0.7f);
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	private void Update () {
		//Callback to the player to acquire a reference.
		if (player == null) {
			player = MainScript.m_instance.player;
		}
		if (run_source) {
			// The run sound's volume is kept out of PlaySound and recomputed every frame, so
			// changes to soundVolume or the running volume apply while it plays.
			run_source.volume = soundVolume * MainScript.running_volume;
		}
		// Applied before the clamp, so a masterVolume above 1 reaches the listener for one frame
		// before it is capped.
		AudioListener.volume = masterVolume;
		if (masterVolume > 1) {
			masterVolume = 1;
		}
	}

	/// <summary>
	/// Loads the sounds of the given prefab, or of the general sounds prefab if none is given.
	/// </summary>
	/// <param name="other">Name of the sounds prefab.</param>
	public void LoadSounds(string other = null) {
		string path = null;
		
		if (other != null && other.Length > 0) {
			path = other;
		} else {
			path = "GeneralSoundsPrefab";
		}

		// Everything in the prefab is instantiated; children without an AudioSource stay under the
		// manager but never enter the bank.
		GameObject sounds = (GameObject)Instantiate(Resources.Load(path));
		sounds.transform.parent = gameObject.transform; // Parent this sound is child of Sound Manager
		
		//Enumerate Sounds in the library
		foreach (Transform sound in sounds.transform) {
			//Strip Prefab out of name
			string name = sound.gameObject.name.Replace("Prefab", string.Empty);
			AudioSource audioSource = sound.GetComponent<AudioSource>();
			
			//If its not null and not already in the sound bank
			if (audioSource && !soundBank.ContainsKey(name)) {
				AudioSourceStruct script;
				script.audioSource = audioSource;
				// The volume set in the prefab is kept as the base that soundVolume scales, since
				// play later overwrites the source's own volume.
				script.startVolume = audioSource.volume;
				soundBank.Add(name, script);
			}
		}
	}

	/// <summary>
	/// While the player is dead, sounds whose parent object name contains "PurpleBoss" are muted;
	/// everything else plays.
	/// </summary>
	private bool CanPlaySoundInState(AudioSource audioSource) {
		if (player != null && player.IsDead ()) {
			if (audioSource.transform.parent.name.Contains("PurpleBoss")) {
				return false;		
			}
		}
		return true;
	}

	/// <summary>
	/// Plays the sound
	/// </summary>
	/// <param name="soundName">Name of the sound.</param>
	/// <param name="enableLoop">If set to <c>true</c> loop.</param>
	/// <param name="play_multiple">If set to <c>true</c> play multiple.</param>
	public void PlaySound(string soundName, bool enableLoop = false, bool play_multiple = false) {
		// Unknown names are ignored silently; the error below is logged only when a name is in the
		// bank but its source is gone.
		if (soundBank.ContainsKey(soundName)) {
			soundName = soundName.Replace("Prefab", string.Empty);
			AudioSourceStruct script;
			soundBank.TryGetValue(soundName, out script);
			
			if (script.audioSource != null) {
				// Without play_multiple a sound that is still playing is not restarted, so rapid
				// calls don't cut it off.
				if (!script.audioSource.isPlaying || play_multiple) {
					if (CanPlaySoundInState(script.audioSource)) {
						if (enableLoop) {
							// Loop is only ever turned on here; a later non-looping call leaves it
							// set until StopSound clears it.
							script.audioSource.loop = true;
						}
						if (soundName.Equals ("Jump")) {
							// Jump pitch varies between 0.98 and 1.05 so repeated jumps don't
							// sound identical.
							script.audioSource.pitch = 1.0f + Random.Range (-0.02f, 0.05f);
						}
						if (soundName.Equals("Run")) {
							run_source = script.audioSource;	
						} else {
							// Example: a prefab volume of 0.8 with soundVolume 0.7 plays at 0.56.
							script.audioSource.volume = 1.0f * (script.startVolume * soundVolume);
						}
						script.audioSource.Play();	
					}
				}
			} else {
				Debug.LogError( "Unable to locate sound; " + soundName);
			}
		}
	}

	/// <summary>
	/// Throws if no manager has reached Awake yet, since m_instance is still null.
	/// </summary>
	public static void Play(string soundName, bool enableLoop = false, bool play_multiple = false) {
		m_instance.PlaySound (soundName, enableLoop, play_multiple);
	}

	/// <summary>
	/// Stops the sound.
	/// </summary>
	/// <param name="soundName">Name of the sound.</param>
	/// <param name="disableLoop">If set to <c>true</c> disable loop.</param>
	public void StopSound(string soundName, bool disableLoop = false) {
		if (soundBank.ContainsKey(soundName)) {
			soundName = soundName.Replace("Prefab", string.Empty);
			AudioSourceStruct script;
			soundBank.TryGetValue(soundName, out script);
			
			if (script.audioSource != null) {
				if (script.audioSource.isPlaying) {
					// With disableLoop the sound is not cut; it finishes its current pass and then
					// stops.
					if (disableLoop) {
						script.audioSource.loop = false;
					} else {
						script.audioSource.Stop();	
					}
				}
			} else {
				Debug.LogError( "Unable to locate sound; " + soundName);
			}
		}
	}

	/// <summary>
	/// Stops all looping sounds: good for when you change level, to avoid infinite loops in other contexts where you no longer want the loop.
	/// </summary>
	public void StopAllLoopingSounds() {
		// Looping flags stay set after stopping, so the next plain Play of such a sound will loop
		// again.
		foreach (KeyValuePair<string, AudioSourceStruct> pair in soundBank) {
			if (pair.Value.audioSource.loop == true) {
				pair.Value.audioSource.Stop();
			}
		}
	}

	/// <summary>
	/// Meant to be called every frame; rate is volume lost per second in real time, so it still fades
	/// while the game is paused via timeScale.
	/// </summary>
	internal void FadeSound(string soundName, float rate) {
		if (soundBank.ContainsKey(soundName)) {
			soundName = soundName.Replace("Prefab", string.Empty);
			AudioSourceStruct script;
			soundBank.TryGetValue(soundName, out script);
			
			if (script.audioSource != null) {
				if (script.audioSource.isPlaying) {
					script.audioSource.volume -= rate * Time.unscaledDeltaTime;
					// Stops once volume reaches zero; the source keeps the lowered volume until
					// PlaySound resets it.
					if (script.audioSource.volume <= 0) {
						script.audioSource.Stop();	
					}
				}
			} else {
				Debug.LogError( "Unable to locate sound; " + soundName);
			}
		}
	}

	/// <summary>
	/// Audio Source Struct
	/// </summary>
	private struct AudioSourceStruct {
		public AudioSource audioSource;
		public float startVolume;
	}
}
