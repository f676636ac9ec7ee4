using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class QuestAlert : MonoBehaviour {

	// The dialogs, by their index in content.
	public enum DialogueList { Task = 0, Waypoint = 1, UseCompass = 2 }

	public DialogContent[] content;
	public Vector2 dimensions = new Vector2(500, 400);
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	public int dialogIndex = 0;
	public bool showButton = true;
	public bool showTutorials = true;
	
	private DialogContent currentDialog;
	private Rect windowRect;
	private Texture2D icon;
	/// <summary>
	/// Stays -1 until a dialog has been shown.
	/// </summary>
	private int lastAlert = -1;
	public ArrayList listeners = new ArrayList();
	private MissionFSM missionManager;
	
	public void Start() {
		missionManager = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		icon = (Texture2D)Resources.Load("wolf_logo_icon");
		windowRect = new Rect( (Screen.width-dimensions.x)/2, Screen.height/3, dimensions.x, dimensions.y);
		lastAlert = -1;
	}
	
	/// <summary>
	/// Registers a listener.
	/// </summary>
	/// <param name='go'>
	/// Go.
	/// </param>
	public void RegisterListener(GameObject go) {
		listeners.Add(go);
	}
	
	/// <summary>
	/// Tells the registered listeners that the most recent alert was
	/// dismissed by the user. Send the index of the last alert.
	/// </summary>
	public void TellListeners(int index) {
		foreach(GameObject go in listeners) {	
			go.SendMessage("AlertDone", index, SendMessageOptions.DontRequireReceiver);
		}
	}	
	
	/// <summary>
	/// Shows the dialog. Dialogs have headings, a body, and a button.
	/// Indcate which index is to be loaded and shown to the user.
	/// </summary>
	public void ShowDialog(int index) {
		// An index outside content throws. WindowManager stays locked until the button is pressed.
		currentDialog = content[index];
		showButton = true;
		doGUIStuff = true;
		WindowManager.isLocked = true;
		lastAlert = index;
		if(missionManager) missionManager.RegisterEvent(MissionFSM.Event.AlertDisplayed);
	}
	
	/// <summary>
	/// Shows the alert. Alerts have only a heading and a body of
	/// text. There is no button.
	/// </summary>
	public void ShowAlert(int index) {
		// Shows no button, so nothing in this class dismisses it or unlocks WindowManager.
		currentDialog = content[index];
		showButton = false;
		doGUIStuff = true;
		WindowManager.isLocked = true;
		lastAlert = index;
		if(missionManager) missionManager.RegisterEvent(MissionFSM.Event.AlertDisplayed);
	}
	
	/// <summary>
	/// Shows the tutorial for the game overview. Tutorials only display if
	/// the option is set to do so in the quality menu. They are otherwise
	/// similar to a dialog, in that they only show as dialogs.
	/// </summary>
	public void ShowTutorial(int index) {
		// With tutorials off nothing is shown, so listeners get no AlertDone for it.
		if(!showTutorials) return;
		currentDialog = content[index];
		showButton = true;
		doGUIStuff = true;
		WindowManager.isLocked = true;
		lastAlert = index;		
		if(missionManager) missionManager.RegisterEvent(MissionFSM.Event.AlertDisplayed);
}


	
	/// <summary>
	/// GUII calls
	/// </summary>
	public void OnGUI() {
		if(doGUIStuff) {
			GUI.skin = guiSkin;
			// The cursor is unlocked on every pass while the window is shown.
			Screen.lockCursor = false;
			
			windowRect = GUI.Window(19, windowRect, WindowFunction, "", "blank_bg");
			
			GUI.FocusWindow(19);
			GUI.BringWindowToFront(19);
		}
	}
	
	
	/// <summary>
	/// Windows function details
	/// </summary>
	public void WindowFunction(int windowID) {
		if(windowID == 19) {
			GUILayout.BeginVertical("frame");
				GUILayout.Space(5);
				
				// heading
				GUILayout.BeginHorizontal();
					GUILayout.Space(50);
					GUILayout.Box(icon, "blank_bg", GUILayout.Height(64), GUILayout.Width(64));
					GUILayout.FlexibleSpace();
					GUILayout.Label(currentDialog.headingText, "title");
					GUILayout.FlexibleSpace();
					GUILayout.Box("", "blank_bg", GUILayout.Height(64), GUILayout.Width(64));
					GUILayout.Space(50);
				GUILayout.EndHorizontal();
				GUILayout.Space(5);

				// Body
				GUILayout.Label(currentDialog.bodyText.text, "small_text");
				
				// optional button
				if(showButton) {
					GUILayout.Space(5);
					GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
					// Return also dismisses. Listeners receive the last index shown, and listeners
					// without AlertDone are skipped.
					if(GUILayout.Button(currentDialog.buttonText) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown)) {
						doGUIStuff = false;
						WindowManager.isLocked = false;
						WindowManager.RelockCursor();
						if(missionManager) missionManager.RegisterEvent(MissionFSM.Event.AlertDismissed);
						TellListeners(lastAlert);
							
					}
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();	
					GUILayout.Space(5);
				}
			GUILayout.EndVertical();
		}
	}
}
