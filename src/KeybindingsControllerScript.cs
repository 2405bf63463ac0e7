/*
 * Remaps jump, float, action and death for the plugged-in controller. text_selection is the
 * highlighted row, and text_setting is the row waiting for input. Update turns the next trigger or
 * button that has an icon into that row's binding in PlayerConfig. It then shows the icon and
 * clears any other row that shows the same icon. Cancel either stops waiting or saves the profile
 * when every row is bound. The original sprites are snapshotted so changes can be detected.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeybindingsControllerScript : GUIParentScript
{
	private void OnEnable()
	{
		this.text_input_set.text = PlayerConfig.m_instance.getDisplayName(PlayerConfig.m_instance.getPluggedInController()) + " >";
		this.text_apply.color = this.gray;
		this.image_apply.color = this.gray;
		this.text_selection = this.text_input;
		this.text_setkey.enabled = false;
		// The images array is built once in the same row order used by Update: jump, float,
		// action, death.
		if (this.images == null)
		{
			this.images = new Image[4];
			this.images[0] = this.image_jump;
			this.images[1] = this.image_float;
			this.images[2] = this.image_action;
			this.images[3] = this.image_death;
		}
		this.updateImagesFromBindings();
		// The originals are taken after the images load, so CheckChanges starts false.
		this.updateOriginals();
		this.saved = false;
	}

	// While a row is being set, the next valid button (or trigger) pressed becomes its binding.
	private void Update()
	{
		this.text_setkey.enabled = this.text_setting != null;
		// row is -1 unless one of the four binding rows is waiting for input.
		int row = System.Array.IndexOf(new Text[] { this.text_jump, this.text_float, this.text_action, this.text_death }, this.text_setting);
		// Triggers are checked first; a pressed key is used only when no trigger is reported.
		// KeyCode 0 is KeyCode.None.
		KeyCode key = row < 0 ? 0 : PlayerConfig.m_instance.CheckTriggers();
		if (row >= 0 && key == 0) { key = this.PressedKey(); }
		CONTROL_TYPE cont = PlayerConfig.m_instance.getPluggedInController();
		// A key with no icon for this controller is ignored, so the row keeps waiting.
		if (row < 0 || key == 0 || PlayerConfig.m_instance.getIcon(cont, key) == null)
		{
			return;
		}
		this.SetKey(this.images[row], key);
		this.images[row].sprite = PlayerConfig.m_instance.getIcon(cont, key);
		this.images[row].color = Color.white;
		// For example, binding float to the icon already on jump clears jump, which sets
		// missing_set.
		this.CheckDuplicates(this.images[row]);
		this.missing_set = System.Array.Exists(this.images, i => i.sprite == null);
		this.text_setting = null;
	}

	public void ControllerApply()
	{
		// On the reset row this resets; otherwise it starts listening on the selected row, unless
		// a row is already listening.
		if (this.text_selection == this.text_reset)
		{
			this.ClickedResetToDefaults();
		}
		else if (this.text_setting == null)
		{
			this.image_select.color = this.blue;
			this.text_setting = this.text_selection;
		}
	}

	public void ControllerCancel()
	{
		Debug.Log("ControllerCancel");
		// Cancelling while a row is listening only stops listening. Otherwise, saved or back is
		// raised depending on whether anything changed. The profile is saved only with every row
		// bound.
		if (this.text_setting == null)
		{
			if (this.CheckChanges())
			{
				this.saved = true;
			}
			else
			{
				this.back = true;
			}
			if (!this.missing_set)
			{
				PlayerConfig.m_instance.saveControllerProfile(PlayerConfig.m_instance.getPluggedInController());
				// Refreshing the originals means a second cancel sees no change and sets back.
				this.updateOriginals();
			}
		}
		else
		{
			this.text_setting = null;
		}
	}

	public void ClickedBinding(Text text)
	{
		// Clicking a new row selects it. Clicking apply while reset is selected resets. Clicking
		// the already selected row starts listening.
		if (this.text_selection != text && !(text == this.text_apply && this.text_selection == this.text_reset))
		{
			this.text_selection = text;
			MainScript.PlaySound("UI_tick", false, false);
		}
		else if (text == this.text_apply && this.text_selection == this.text_reset)
		{
			this.ClickedResetToDefaults();
		}
		else if (this.text_setting == null)
		{
			Debug.Log(text);
			this.text_setting = text;
		}
	}

	public void ClickedResetToDefaults()
	{
		// Reset needs two activations: the first selects it, and the second resets only if the
		// bindings differ from the defaults.
		if (this.text_selection != this.text_reset)
		{
			this.text_selection = this.text_reset;
			MainScript.PlaySound("UI_tick", false, false);
		}
		else if (!PlayerConfig.m_instance.matchesDefaultsByController(PlayerConfig.m_instance.getPluggedInController()))
		{
			MainScript.PlaySound("UI_01", false, false);
			PlayerConfig.m_instance.resetDefaultsByController(PlayerConfig.m_instance.getPluggedInController());
			// The originals are left alone, so CheckChanges reports the reset as a change.
			this.updateImagesFromBindings();
		}
	}

	private void updateImagesFromBindings()
	{
		Sprite sprite = null;
		sprite = PlayerConfig.m_instance.getIcon(BUTTON.JUMP);
		if (sprite == null)
		{
			// A button without an icon is hidden by clearing its colour; the colour is
			// restored when an icon comes back.
			this.image_jump.color = Color.clear;
		}
		else
		{
			this.image_jump.sprite = sprite;
			this.image_jump.color = Color.white;
		}
		sprite = PlayerConfig.m_instance.getIcon(BUTTON.FLOAT);
		if (sprite == null)
		{
			this.image_float.color = Color.clear;
		}
		else
		{
			this.image_float.sprite = sprite;
			this.image_float.color = Color.white;
		}
		sprite = PlayerConfig.m_instance.getIcon(BUTTON.ACTION);
		if (sprite == null)
		{
			this.image_action.color = Color.clear;
		}
		else
		{
			this.image_action.sprite = sprite;
			this.image_action.color = Color.white;
		}
		sprite = PlayerConfig.m_instance.getIcon(BUTTON.SUICIDE);
		if (sprite == null)
		{
			this.image_death.color = Color.clear;
		}
		else
		{
			this.image_death.sprite = sprite;
			this.image_death.color = Color.white;
		}
	}

	private void SetKey(Image image, KeyCode kcode)
	{
		// An image outside the four rows binds nothing.
		if (image == this.image_jump)
		{
			PlayerConfig.m_instance.setKey(BUTTON.JUMP, kcode);
		}
		if (image == this.image_float)
		{
			PlayerConfig.m_instance.setKey(BUTTON.FLOAT, kcode);
		}
		if (image == this.image_action)
		{
			PlayerConfig.m_instance.setKey(BUTTON.ACTION, kcode);
		}
		if (image == this.image_death)
		{
			PlayerConfig.m_instance.setKey(BUTTON.SUICIDE, kcode);
		}
	}

	public void updateOriginals()
	{
		this.original_image_jump = this.image_jump.sprite;
		this.original_image_float = this.image_float.sprite;
		this.original_image_action = this.image_action.sprite;
		this.original_image_death = this.image_death.sprite;
	}

	public bool CheckChanges()
	{
		// Changes are detected through the shown icons, not key codes.
		return this.original_image_jump != this.image_jump.sprite || this.original_image_float != this.image_float.sprite || this.original_image_action != this.image_action.sprite || this.original_image_death != this.image_death.sprite;
	}

	private void CheckDuplicates(Image set)
	{
		foreach (Image image in this.images)
		{
			if (!(image == set))
			{
				// Duplicates are judged by icon, so two keys sharing an icon count as the same.
				if (image.sprite == set.sprite)
				{
					image.color = Color.clear;
					image.sprite = null;
				}
			}
		}
	}

	public KeybindingsUIScript keybindings;

	public bool saved;

	public bool back;

	public Image image_select;

	private Image[] images;

	public Text text_setkey;

	/// <summary>
	/// This is the highlighted row that apply or a repeat click acts on.
	/// </summary>
	public Text text_selection;

	/// <summary>
	/// This is non-null while a row waits for input; Update clears it once a binding is taken.
	/// </summary>
	public Text text_setting;

	public Text text_input;

	public Text text_input_set;

	public Text text_leftright;

	public Text text_jump;

	public Text text_float;

	public Text text_action;

	public Text text_death;

	public Text text_reset;

	public Image image_jump;

	public Image image_float;

	public Image image_action;

	public Image image_death;

	public Color color;

	public Color blue;

	public Color red;

	public Color green;

	public Color gray;

	public Image image_apply;

	public Image image_back;

	public Text text_apply;

	public Text text_back;

	private Sprite original_image_jump;

	private Sprite original_image_float;

	private Sprite original_image_action;

	private Sprite original_image_death;

	private Image sprite_selection;

	/// <summary>
	/// This is true while any row has no icon, and it blocks saving in ControllerCancel.
	/// </summary>
	private bool missing_set;
}
