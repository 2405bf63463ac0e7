/*
 * Settings menu panel that edits master, music and sound volume as integers from 0 to 100 in steps
 * of 5, along with a resolution from Screen.resolutions and fullscreen. OnEnable takes a snapshot
 * of the current values as the originals. Update redraws the panel every frame, pushes the edited
 * volumes to MainScript as a live preview, lights Apply while anything differs from the originals,
 * and moves the highlighted row on directional input. ClickedApply commits the values, makes them
 * the new originals and calls MainScript.Save; ClickedBack restores the originals.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUIScript : GUIParentScript {

	public Image image_select;

	public Text text_volume;
	public Text text_music;
	public Text text_sfx;
	public Text text_resolution;
	public Text text_fullscreen;

	public Text text_volume_set;
	public Text text_music_set;
	public Text text_sfx_set;
	public Text text_resolution_set;
	public Text text_fullscreen_set;

	public Text text_message;
	public Text text_selection;
	public Text text_apply;
	public Text text_back;
	
	public Image image_apply;
	public Image image_back;

	public Color blue;
	public Color yellow;
	public Color gray;
	public Color green;
	public Color red;

	/// <summary>
	/// Integer percentages; MainScript receives them divided by 100, so 75 becomes 0.75.
	/// </summary>
	int volume;
	int music;
	int sfx;

	/// <summary>
	/// Compared against in Update to decide whether Apply is lit, and restored by ClickedBack.
	/// </summary>
	int original_volume;
	int original_music;
	int original_sfx;

	/// <summary>
	/// Set by ClickedApply; nothing here clears it.
	/// </summary>
	public bool saved;

	bool fullscreen = true;
	bool original_fullscreen = true;

	/// <summary>
	/// Index into Screen.resolutions. A value of -1 skips the resolution text in Update and the
	/// resolution part of ClickedApply.
	/// </summary>
	int res_index = 0;

	Resolution original_resolution;

	// Use this for initialization
	void OnEnable () {
		// Each opening of the menu starts with the volume row selected.
		text_selection = text_volume;

		// Without a MainScript instance, the volume fields keep whatever values they last held.
		if(MainScript.m_instance)
		{
			// Rounds the stored fraction to a percentage, e.g. 0.8 becomes 80.
			volume = Mathf.RoundToInt(MainScript.m_instance.masterVolume * 100);
			music = Mathf.RoundToInt(MainScript.m_instance.musicVolume * 100);
			sfx = Mathf.RoundToInt(MainScript.m_instance.soundVolume * 100);

			original_volume = volume;
			original_music = music;
			original_sfx = sfx;
		}

		res_index = PlayerConfig.m_instance.GetResolutionIndex();
		if(res_index != -1)
			original_resolution = Screen.resolutions[res_index];
		fullscreen = Screen.fullScreen;
		original_fullscreen = fullscreen;
	}

	public void ClickedBack()
	{
		Debug.Log("ClickedBack");
		// Back restores the audio levels captured when the menu opened or when Apply was last
		// pressed, in the panel too, whose Update previews them.
		volume = original_volume; music = original_music; sfx = original_sfx;
		MainScript.m_instance.masterVolume = original_volume/100f;
		MainScript.m_instance.SetMusicVolume(original_music/100f);
		MainScript.m_instance.soundVolume = original_sfx/100f;

		// Moves the resolution choice back to the entry that matches the current screen.
		res_index = PlayerConfig.m_instance.GetResolutionIndex();
		if(res_index != -1)
			original_resolution = Screen.resolutions[res_index];

		fullscreen = original_fullscreen;
	}

	public void ClickedApply()
	{
		Debug.Log("ClickedApply");

		MainScript.m_instance.masterVolume = volume/100f;
		MainScript.m_instance.SetMusicVolume(music/100f);
		MainScript.m_instance.soundVolume = sfx/100f;

		// Stored as fractions, in the same form MainScript uses.
		PlayerPrefs.SetFloat("masterVolume",volume/100f);
		PlayerPrefs.SetFloat("musicVolume",music/100f);
		PlayerPrefs.SetFloat("soundVolume",sfx/100f);

		original_volume = volume;
		original_music = music;
		original_sfx = sfx;

		// Resolution and fullscreen are only stored and applied outside the editor, and only
		// with a resolution of the list chosen.
		if(!Application.isEditor && res_index != -1)
		{
			PlayerPrefs.SetInt("res_width",Screen.resolutions[res_index].width);
			PlayerPrefs.SetInt("res_height",Screen.resolutions[res_index].height);
			PlayerPrefs.SetInt("res_rate",Screen.resolutions[res_index].refreshRate);
			PlayerPrefs.SetInt("res_fullscreen_prefname",(fullscreen?1:0));

			Resolution res = Screen.resolutions[res_index];
			Screen.SetResolution(res.width,res.height,fullscreen,res.refreshRate);
			
			// Re-reads the current resolution half a second later, once the change has had time to
			// take effect. Until then ResIsCurrent compares against the old resolution and Apply
			// stays lit.
			Invoke("set_original_res",0.5f);
		}
		
		original_fullscreen = fullscreen;
		// Persists the game data through MainScript after the settings are committed.
		MainScript.Save();

		saved = true;
	}

	void set_original_res()
	{
		res_index = PlayerConfig.m_instance.GetResolutionIndex();
		if(res_index != -1)
			original_resolution = Screen.resolutions[res_index];
	}

	/// <summary>
	/// Compares width, height and refresh rate instead of indices. Any index outside the list,
	/// including -1, counts as not current.
	/// </summary>
	bool ResIsCurrent(int index)
	{
		if(index >= 0 && index < Screen.resolutions.Length)
		{
			Resolution res = Screen.resolutions[index];
			if(original_resolution.width == res.width && original_resolution.height == res.height && original_resolution.refreshRate == res.refreshRate)
				return true;
		}

		return false;
	}

	public void VolumeUp()
	{
		ChangeSelection(text_volume);

		// Clamped at the top, so 98 becomes 100.
		volume += 5;
		if(volume > 100)
			volume = 100;
	}
	public void VolumeDown()
	{
		ChangeSelection(text_volume);

		volume -= 5;
		if(volume < 0)
			volume = 0;

	}
	public void MusicUp()
	{
		ChangeSelection(text_music);

		music += 5;
		if(music > 100)
			music = 100;

	}
	public void MusicDown()
	{
		ChangeSelection(text_music);

		music -= 5;
		if(music < 0)
			music = 0;

	}
	public void SoundUp()
	{
		ChangeSelection(text_sfx);

		sfx += 5;
		if(sfx > 100)
			sfx = 100;

	}
	public void SoundDown()
	{
		ChangeSelection(text_sfx);

		sfx -= 5;
		if(sfx < 0)
			sfx = 0;
	}

	public void ToggleFullscreen()
	{
		ChangeSelection(text_fullscreen);

		fullscreen = !fullscreen;
	}

	public void ResUp()
	{
		ChangeSelection(text_resolution);

		// Wraps around the list in both directions.
		res_index++;
		if(res_index >= Screen.resolutions.Length)
			res_index = 0;
	}
	public void ResDown()
	{
		ChangeSelection(text_resolution);

		res_index--;
		if(res_index < 0)
			res_index = Screen.resolutions.Length-1;
	}

	/// <summary>
	/// Accepts either the label or its value text and always stores the label, because Update only
	/// compares text_selection against labels.
	/// </summary>
	public void ChangeSelection(Text text)
	{
		if(text == text_volume || text == text_volume_set)
			text_selection = text_volume;
		if(text == text_music || text == text_music_set)
			text_selection = text_music;
		if(text == text_sfx || text == text_sfx_set)
			text_selection = text_sfx;
		if(text == text_resolution || text == text_resolution_set)
			text_selection = text_resolution;
		if(text == text_fullscreen || text == text_fullscreen_set)
			text_selection = text_fullscreen;
	}

	// Update is called once per frame
	void Update () {
		if(!gameObject.activeSelf)
			return;

		image_apply.sprite = PlayerConfig.m_instance.getIconUISubmit();
		image_apply.SetNativeSize();

		image_back.sprite = PlayerConfig.m_instance.getIconUICancel();
		image_back.SetNativeSize();

		text_volume_set.text = volume.ToString();
		text_music_set.text = music.ToString();
		text_sfx_set.text = sfx.ToString();

		// Applying the edited volumes every frame previews them; ClickedBack's restore is what
		// undoes this.
		MainScript.m_instance.masterVolume = volume/100f;
		MainScript.m_instance.SetMusicVolume(music/100f);
		MainScript.m_instance.soundVolume = sfx/100f;

		if(res_index != -1)
		{
			Resolution res = Screen.resolutions[res_index];
			text_resolution_set.text = res.width+"x"+res.height+" "+res.refreshRate+"HZ";
			text_fullscreen_set.text = (fullscreen?"FULLSCREEN":"WINDOWED");
		}

		// Apply is enabled only while some value differs from its original.
		if(volume != original_volume || music != original_music || sfx != original_sfx || !ResIsCurrent(res_index) || fullscreen != original_fullscreen)
		{
			text_message.color = yellow;
			text_apply.color = green;
			image_apply.color = Color.white;

			// The submit button applies only while a change is pending.
			if(PlayerConfig.m_instance.PressedUISubmit())
				ClickedApply();
		}
		else
		{
			text_apply.color = Color.gray;
			image_apply.color = Color.gray;
			text_message.color = Color.clear;
		}
		
		if(text_selection != null)
		{
			// Slides the highlight bar to the selected row's height.
			image_select.rectTransform.localPosition = new Vector3( 0, text_selection.rectTransform.localPosition.y, 0);

			// Every row is reset to white before the selected one is tinted blue.
			text_volume.color = Color.white;
			text_volume_set.color = Color.white;
			
			text_music.color = Color.white;
			text_music_set.color = Color.white;
			
			text_sfx.color = Color.white;
			text_sfx_set.color = Color.white;

			text_resolution.color = Color.white;
			text_resolution_set.color = Color.white;

			text_fullscreen.color = Color.white;
			text_fullscreen_set.color = Color.white;
			
			if(text_selection == text_volume)
			{
				text_volume.color = blue;
				text_volume_set.color = blue;

				if(PressedLeft())
					VolumeDown();
				if(PressedRight())
					VolumeUp();

				// Moving up from the first row wraps to fullscreen, and moving down from
				// fullscreen wraps to volume.
				if(PressedDown())
					text_selection = text_music;
				if(PressedUp())
					text_selection = text_fullscreen;
			}
			else if(text_selection == text_music)
			{
				text_music.color = blue;
				text_music_set.color = blue;
				
				if(PressedLeft())
					MusicDown();
				if(PressedRight())
					MusicUp();

				if(PressedUp())
					text_selection = text_volume;
				if(PressedDown())
					text_selection = text_sfx;
			}
			else if(text_selection == text_sfx)
			{
				text_sfx.color = blue;
				text_sfx_set.color = blue;

				if(PressedLeft())
					SoundDown();
				if(PressedRight())
					SoundUp();

				if(PressedUp())
					text_selection = text_music;
				if(PressedDown())
					text_selection = text_resolution;
			}
			else if(text_selection == text_resolution)
			{
				text_resolution.color = blue;
				text_resolution_set.color = blue;
				
				if(PressedLeft())
					ResDown();
				if(PressedRight())
					ResUp();
				
				if(PressedUp())
					text_selection = text_sfx;
				if(PressedDown())
					text_selection = text_fullscreen;
			}
			else if(text_selection == text_fullscreen)
			{
				text_fullscreen.color = blue;
				text_fullscreen_set.color = blue;

				if(PressedUp())
					text_selection = text_resolution;
				// Left and right both toggle fullscreen, and pressing both in the same frame
				// toggles it only once.
				if(PressedLeft() | PressedRight())
					fullscreen = !fullscreen;
				if(PressedDown())
					text_selection = text_volume;
			}
		}
	}
}
