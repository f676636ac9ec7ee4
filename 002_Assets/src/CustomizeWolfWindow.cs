/*
 * Drives a GUI window where the player names and customizes a wolf model: pelt texture, a color
 * mixed from two ramp sliders, sex, and three stat sliders that share a fixed bonus budget. Each
 * GUI pass draws its controls from the committed selected* fields and writes the player's input
 * into matching new* fields. UpdateUI then reconciles the two, applies texture, color and scale to
 * the child "Wolf", and rebalances the stats. ToggleGUI reloads saved values through getPrefs when
 * the window opens, and the play button commits them with setPrefs before handing off to the
 * multiplayer window or loading the main level.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomizeWolfWindow : MonoBehaviour
{
	// Skin and window vars
	public GUISkin guiSkin;

	/// <summary>
	/// Upper bound only; Start shrinks width and height to fit the screen.
	/// </summary>
	public int windowWidth = 500;
	public int screenMargin = 30;
	Rect windowRect;
	public int windowHeight = 700;
	public int buttonVSpace = 7;
	public bool doGUIStuff = false;

	// Images
	public Texture2D[] sizeIcons;

	// Stat bonus stuffs
	public float totalBonus = 1.5f;

	WolfPelts pelts;
	Transform wolf;
	Splash splash;

	public MultiplayerWindow multiplayer;
	public bool isMultiplayer = false;

	// Rotating the wolf modelasset
	public float spinSpeedScale = 1;
	public bool spin = true;

	// Pelt selection
	int selectedPelt = 0;
	/// <summary>
	/// Index order matches selectedSex: 0 picks maleScale and 1 picks femaleScale.
	/// </summary>
	string[] sexStrings = {"Male", "Female"};

	// Sex scales
	public float maleScale = 0.0f;
	/// <summary>
	/// Subtracted from the model scale and from the strength cap, so with 0.1 a female wolf tops
	/// out at strength 0.9.
	/// </summary>
	public float femaleScale = 0.1f;

	// Strength scale
	float statScale = 1.0f;

	// Wolf Sex
	int selectedSex = 0;

	// Wolf Size
	int selectedSize = 1;
	int newSize = 1;

	// Final Sex Scale
	float sexScale = 0.0f;

	Vector2 scrollPosition;

	// Pelt selection gray
	float selectedGray = 25f;
	/// <summary>
	/// Each control has a committed selected* value and a new* value written by the GUI this pass;
	/// UpdateUI compares the two to find what the player moved.
	/// </summary>
	float newGray = 25f;

	// Pelt selection tint
	float newTint = 50f;
	float selectedTint = 50f;
	
	// Strength slider
	float newStrength = 0.5f;
	float selectedStrength = 0.5f;
	
	// Stamina slider
	float newStamina = 0.5f;
	float selectedStamina = 0.5f;
	
	// Speed slider
	float newSpeed = 0.5f;
	float selectedSpeed = 0.5f;
	
	// Pelts/Size/Sex changes
	int newPelt = 0;
	int newSex = 0;
	float newScale = 1.0f;

	Color newGrayColor;
	Color newTintColor;

	// Defaults
	string wolfName = "GrayWolf";

	bool sexChanged = false;

	string btnText;

	/// <summary>
	/// Prefixed to the play button label once any control changes, and cleared whenever the window
	/// opens.
	/// </summary>
	string saveString = string.Empty;

	public void Start()
	{
		Time.timeScale = 1.0f;

		multiplayer = (MultiplayerWindow)GameObject.Find("Logo").GetComponent(typeof(MultiplayerWindow));
		splash = (Splash)GameObject.Find("Logo").GetComponent("Splash");
		
		// Start must run before any GUI pass, because WindowFunction and UpdateUI use pelts, wolf
		// and splash resolved here.
		pelts = (WolfPelts)gameObject.transform.GetComponentInChildren(typeof(WolfPelts));
		pelts.SetThumbs();
		
		// Example: on a 1280x768 screen tempHeight is 708, so the height stays 700, while
		// tempWidth is 482 and replaces 500; the window then sits 30 from the left and (768-700)/2
		// = 34 from the top.
		int tempHeight = Screen.height - 2 * screenMargin;
		int tempWidth = (int)(0.8f * Screen.width / 2 - screenMargin);
		
		if (tempHeight < windowHeight)
		{
			windowHeight = tempHeight;
		}
		
		if (tempWidth < windowWidth)
		{
			windowWidth = tempWidth;
		}
		
		windowRect = new Rect(screenMargin, (Screen.height - windowHeight) / 2, windowWidth, windowHeight);
		
		wolf = gameObject.transform.Find("Wolf");
	}
	public void ToggleGUI()
	{
		if (doGUIStuff == false)
		{			
			// Saved values are loaded only when a name was stored, so a first run keeps the field
			// defaults.
			if (PlayerPrefs.GetString("Wolf Name", string.Empty) != string.Empty)
			{
				getPrefs();
			}
			
			saveString = string.Empty;
		}
		doGUIStuff = !doGUIStuff;
	}
	public void FixedUpdate()
	{
		if (spin) 
		{
			// Rotate takes degrees, so spinSpeedScale is degrees per second about the vertical
			// axis.
			gameObject.transform.Rotate(Vector3.up * Time.fixedDeltaTime * spinSpeedScale);
		}
	}
	public void OnGUI()
	{
		GUI.skin = guiSkin;
		
		if (doGUIStuff)
		{
			// Window ID 3 must match the check at the top of WindowFunction.
			windowRect = GUI.Window(3, windowRect, WindowFunction, "Customize Your Wolf");
		}
	}
	public void WindowFunction(int windowID)
	{
		if (windowID != 3)
		{
			return;
		}
		
		// Cleared here so the check at the end sees only edits made inside this window during this
		// pass.
		GUI.changed = false;
		GUILayout.Space(30);
		GUILayout.BeginHorizontal();
		GUILayout.Label("Wolf Name:");
		GUILayout.Space(10);
		wolfName = GUILayout.TextField(wolfName, 8, GUILayout.Width(90));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);

		GUILayout.BeginHorizontal();
		// Toolbar buttons are square: each icon's height is the inner window width divided by the
		// number of thumbnails.
		newPelt = GUILayout.Toolbar(selectedPelt, pelts.GetThumbs(), "pelt_icon",
			GUILayout.Height((windowWidth - 2 * guiSkin.window.padding.left)/pelts.GetThumbs().Length), 
			GUILayout.Width(windowWidth - 2 * guiSkin.window.padding.left));
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal(GUILayout.ExpandHeight(true), GUILayout.MaxHeight(60), GUILayout.MinHeight(25));
		// The 1 to 99 range is later used as the pixel column sampled from the ramp textures.
		newGray = GUILayout.HorizontalSlider(selectedGray, 1, 99, "grayramp_horizontalslider", "ramp_horizontalsliderthumb");
		GUILayout.Space(buttonVSpace);
		newTint = GUILayout.HorizontalSlider(selectedTint, 1, 99, "tintramp_horizontalslider", "ramp_horizontalsliderthumb");
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		
		// Stat Bonus - Strength/Stamina/Speed
		GUILayout.Label("Stat Bonus", "centered_label");
		GUILayout.BeginHorizontal(GUILayout.ExpandHeight(true), GUILayout.MaxHeight(180), GUILayout.MinHeight(50));
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		// The top of the slider is 1 and the bottom 0; the label shows the value minus 0.5, so a
		// centered slider reads 0.0.
		newStrength = GUILayout.VerticalSlider(selectedStrength, 1.0f, 0.0f);
		GUILayout.Label("Strength\n" + string.Format("{0:0.0}", (selectedStrength - 0.5f)), "centered_label");
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		newStamina = GUILayout.VerticalSlider(selectedStamina, 1.0f, 0.0f);
		GUILayout.Label("Stamina\n" + string.Format("{0:0.0}", (selectedStamina - 0.5f)), "centered_label");
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		newSpeed = GUILayout.VerticalSlider(selectedSpeed, 1.0f, 0.0f);
		GUILayout.Label("Speed\n" + string.Format("{0:0.0}", (selectedSpeed - 0.5f)), "centered_label");
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(buttonVSpace);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		// Puts all three stats back at 0.5 each, which matches the default totalBonus of 1.5.
		if (GUILayout.Button("Reset Bonus"))
		{
			selectedStrength = 0.5f;
			selectedStamina = 0.5f;
			selectedSpeed = 0.5f;
		}
		GUILayout.FlexibleSpace();
		newSex = GUILayout.Toolbar(selectedSex, sexStrings, GUILayout.Width(160));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(buttonVSpace);
		
		// Back button
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("Go Back"))
		{
			// Closes this window first, then reopens the splash menu.
			ToggleGUI();

			splash.ToggleGUI(true);
		}
		
		// Play button
		GUILayout.FlexibleSpace();

		if (isMultiplayer)
		{
			btnText = saveString + "Join Game";
		}
		else
		{
			btnText = saveString + "Play Game";
		}

		if (GUILayout.Button(btnText))
		{
			// UpdateUI runs before setPrefs so the saved color, scale and stats include edits from
			// this same pass.
			UpdateUI();
			setPrefs();
			
			if (isMultiplayer)
			{
				ToggleGUI();
				multiplayer.ToggleGUI();
			}
			else
			{
				ToggleGUI();
				// Show the alert for the first quest
				(FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowAlert(4);
				Application.LoadLevel (NetworkController.mainGameLevel);
			}
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		// Assign UI changes;
		if (GUI.changed)
		{
			// Marks unsaved edits by prefixing the play button label.
			saveString = "Save Wolf & ";
			UpdateUI();
		}
	}
	
	// Update the wolf for UI changes
	public void UpdateUI()
	{
		// Update pelts
		if (selectedPelt != newPelt)
		{
			pelts.SetPeltTexture(newPelt, wolf);
			selectedPelt = newPelt;
		}
		
		// Update the ramp selections
		if (selectedGray != newGray) 
		{
			selectedGray = newGray;
		}
		
		if (selectedTint != newTint) 
		{
			selectedTint = newTint;
		}
		
		// Update the tints and pass the new color to the wolf to mix
		newTintColor = guiSkin.customStyles[8].normal.background.GetPixel((int) selectedTint, 1);
		newGrayColor = guiSkin.customStyles[1].normal.background.GetPixel((int) selectedGray, 1);
		
		newTintColor *= newGrayColor;
		
		pelts.SetPeltColor(newTintColor, wolf);

		// Update the sex
		if (selectedSex != newSex)
		{
			// Only index 0 or 1 sets sexScale; any other value keeps the previous one.
			switch (newSex)
			{
			case 0:
				sexScale = maleScale;
				break;
			
			case 1:
				sexScale = femaleScale;
				break;
			}
			
			selectedSex = newSex;
			sexChanged = true;
		}
		else
		{
			sexChanged = false;
		}
		
		// Rescale the wolf FIRST to the new strength and sex, because strength depends on original size
		newScale = (newStrength - 0.5f) * 0.2f + 1f - sexScale;
		transform.localScale = new Vector3(newScale, newScale, newScale);
		
		// Speed and stamina share what strength leaves of totalBonus: strength 0.5 leaves 1.0, so
		// stamina 0.7 leaves speed 0.3.
		float bonusLeft = totalBonus - newStrength;

		// Update the dual scaling algorithm
		if (selectedStrength != newStrength || (sexChanged && selectedSex != 0))
		{
			// If there's any change to strength or females, fix the bounds
			newStrength = Mathf.Clamp(newStrength, 0f, 1f - sexScale);
			
			// Example: strength 0.5 to 0.7 gives diff 0.2; with stamina 0.5 inside (0,1), speed
			// drops by 0.1 to 0.4, and since speed is inside (0,1) stamina also drops to 0.4.
			// Their sum 0.8 fits bonusLeft 0.8, so both are accepted. A stat pinned at 0 or 1
			// makes the other take the whole diff.
			float  diff = newStrength - selectedStrength;
			
			// First to the "pseudopotential" system
			if (newStamina < 1f && newStamina > 0f)
			{
				newSpeed -= (diff)/2f;
			}
			
			else
			{
				newSpeed -= diff;
			}
			
			if (newSpeed < 1f && newSpeed > 0f)
			{
				newStamina -= (diff)/2f;
			}
			
			else
			{
				newStamina -= diff;
			}
			
			// When the adjusted pair exceeds the remaining budget it is not committed, and the
			// previous speed and stamina stay.
			if (newSpeed + newStamina <= bonusLeft)
			{
				selectedStamina = newStamina;
				selectedSpeed = newSpeed;
			}
			
			selectedStrength = newStrength;
			
			selectedSpeed = Mathf.Clamp(selectedSpeed, 0f, 1f);
			selectedStamina = Mathf.Clamp(selectedStamina, 0f, 1f);
		}
		
		else if (selectedStamina != newStamina)
		{
			// If stamina changes, remainder must be speed
			if (newSpeed >= 1f)
			{
				selectedStamina = Mathf.Clamp(newStamina, bonusLeft-1f, 1f);	
			}
			
			else if (newSpeed <= 0f)
			{
				selectedStamina = Mathf.Clamp(newStamina, 0f, bonusLeft);
			}
			
			else
			{
				selectedStamina = newStamina;
			}
			
			// Speed takes the remainder, so the three stats sum to totalBonus before the final
			// clamp.
			selectedSpeed = bonusLeft - selectedStamina;
		}
		
		else if (selectedSpeed != newSpeed)
		{
			// If Speed changes, remainder must be stamina
			if (newStamina >= 1f)
			{
				selectedSpeed = Mathf.Clamp(newSpeed, bonusLeft-1f, 1f);
			}
			
			else if (newStamina <= 0f)
			{
				selectedSpeed = Mathf.Clamp(newSpeed, 0f, bonusLeft);
			}
			
			else
			{
				selectedSpeed = newSpeed;
			}
			
			selectedStamina = bonusLeft - selectedSpeed;
		}
		
		// This final clamp keeps both stats between 0 and 1 whichever branch ran.
		selectedSpeed = Mathf.Clamp(selectedSpeed, 0f, 1f);
		selectedStamina = Mathf.Clamp(selectedStamina, 0f, 1f);
	}
	
	// Convenience function to set PlayerPrefs
	public void setPrefs()
	{
		// The filtered name is stored, and the field is updated so the text box shows it too.
		wolfName = Lexicon.FilteredName(wolfName);
		PlayerPrefs.SetString("Wolf Name", wolfName);
		NetworkController.localWolfName = wolfName;
		
		PlayerPrefs.SetInt("Wolf Sex", selectedSex);
		
		PlayerPrefs.SetInt("Wolf Tint", (int) selectedTint);

		PlayerPrefs.SetInt("Wolf Gray", (int) selectedGray);

		// The mixed color is saved directly, so getPrefs can apply it without sampling the skin
		// textures.
		PlayerPrefs.SetFloat("Wolf Pelt R", newTintColor.r);
		PlayerPrefs.SetFloat("Wolf Pelt G", newTintColor.g);
		PlayerPrefs.SetFloat("Wolf Pelt B", newTintColor.b);

		PlayerPrefs.SetInt("Wolf Pelt Number", selectedPelt);
		
		PlayerPrefs.SetFloat("Wolf Speed", Mathf.Clamp(selectedSpeed, 0f, 1f));
		PlayerPrefs.SetFloat("Wolf Strength", Mathf.Clamp(selectedStrength, 0f, 1f));
		PlayerPrefs.SetFloat("Wolf Stamina", Mathf.Clamp(selectedStamina, 0f, 1f));

		// newScale is the last scale that UpdateUI or getPrefs applied.
		PlayerPrefs.SetFloat("Wolf Size", newScale);
	}
	
	// Get preferences and updates the UI to match
	public void getPrefs()
	{
		Color	newPeltColor = new Color();
		
		wolfName = Lexicon.FilteredName(PlayerPrefs.GetString("Wolf Name"));
		NetworkController.localWolfName = wolfName;
		
		selectedSex = PlayerPrefs.GetInt("Wolf Sex");

		newPeltColor.r = PlayerPrefs.GetFloat("Wolf Pelt R");
		newPeltColor.g = PlayerPrefs.GetFloat("Wolf Pelt G");
		newPeltColor.b = PlayerPrefs.GetFloat("Wolf Pelt B");

		selectedPelt = PlayerPrefs.GetInt("Wolf Pelt Number");

		selectedSpeed = PlayerPrefs.GetFloat("Wolf Speed");
		selectedStrength = PlayerPrefs.GetFloat("Wolf Strength");
		selectedStamina = PlayerPrefs.GetFloat("Wolf Stamina");

		selectedTint = PlayerPrefs.GetInt("Wolf Tint");

		selectedGray = PlayerPrefs.GetInt("Wolf Gray");

		
		switch (selectedSex)
		{
		case 0:
			sexScale = maleScale;
			break;
			
		case 1:
			sexScale = femaleScale;	
			break;
		}
		
		// Same scale formula as UpdateUI, applied from the saved strength and sex.
		newScale = (selectedStrength - 0.5f) * 0.2f + 1f - sexScale;
		
		transform.localScale = new Vector3(newScale, newScale, newScale);
		
		pelts.SetPeltTexture(selectedPelt, wolf);
		pelts.SetPeltColor(newPeltColor, wolf);

		// Copying the committed values into the new* fields keeps the next UpdateUI from seeing
		// changes that did not happen and rebalancing the stats.
		newPelt = selectedPelt;
		newSpeed = selectedSpeed;
		newStamina = selectedStamina;
		newStrength = selectedStrength;
		newTint = selectedTint;
		newGray = selectedGray;

	}
}
