using UnityEngine;

[System.Serializable]
public class CreditsWindow : MonoBehaviour
{

	public GUISkin 	guiSkin;						// The spiffy skin

	public TextAsset creditRoll;					// The text we will display.
	
	public int	windowWidth = 200;					// GUI window sizes
	public int 	windowHeight = 225;

	/// <summary>
	/// Start replaces this with a centred windowWidth x windowHeight rect. For example, on 800x600
	/// with 200x225 it sits at (300, 187) after integer division.
	/// </summary>
	private Rect windowRect = new Rect(20, 20, 200, 500);
	
	public int	buttonHeight = 26;					// Button sizes
	public int	buttonVSpace = 7;					// Spacing between buttons
	
	public bool doGUIStuff = false;					// If false, don't draw the GUI.

	public OptionsMenu mainMenu;					// This is how we know when to turn off the event system so we don't have multiple click events.

	private Vector2 scrollPosition = Vector2.zero;	// We generally need a scroll view

	//---------------------------------------
	public void Start()
	{
		// Main menu
		mainMenu = (OptionsMenu)GetComponent(typeof(OptionsMenu));
		
		// Reposition GUI to the center of the screen!
		windowRect = new Rect((Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight);
	}
	
	//---------------------------------------
	public void OnGUI()
	{
		// Nothing?
		if(!doGUIStuff)
			return;
				
		// Switch to the type's GUI skin
		GUI.skin = guiSkin;

		// Set up the window
		windowRect = GUI.Window(2, windowRect, WindowFunction, "WolfQuest Credits");

		// This prevents window clip...
		GUI.FocusWindow(2);
		// Window id 2 must match the check in WindowFunction and the focus calls here.
		GUI.BringWindowToFront(2);
	}

	// Crazy window stuff happens in here
	public void WindowFunction(int windowID)
	{
		// This should never happen!
		if(windowID != 2)
			return;
		
		// Space things out a bit...
		GUILayout.Space(30);		
		
		// The credit roll
		// We need a scroll view bc the credits are pretty long.
		scrollPosition = GUILayout.BeginScrollView (scrollPosition);
		// "small_text" must be a style in guiSkin. The scroll view keeps long credit text inside
		// the fixed window height.
		GUILayout.Label (creditRoll.text, "small_text");
		GUILayout.EndScrollView ();
		
		// Space things out a bit...
		GUILayout.Space(buttonVSpace);		
		
		// Center the button
		GUILayout.BeginHorizontal();
		// The button height comes from mainMenu, so an OptionsMenu must sit on this same object.
		GUILayout.FlexibleSpace();
		
		// Close the credits
		if(GUILayout.Button("Close", GUILayout.Height(mainMenu.buttonHeight), GUILayout.Width(60)))
		{
			// Close this, we're done. 
			doGUIStuff = !doGUIStuff;
			// Focus goes back to window id 0 once the credits are closed.
			GUI.FocusWindow(0);
			GUI.BringWindowToFront(0);
		} 
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();				
	}
}
