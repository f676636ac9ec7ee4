using System;
using UnityEngine;

/// Root-level Menu for entering either Start or Join Multiplayer Game sub-menus.
[System.Serializable]
public class MultiplayerWindow : MonoBehaviour
{
	public GUISkin guiSkin;
	public int windowWidth = 450;
	public int windowHeight = 300;
	private Rect windowRect = new Rect (20,20,200,500);
	public int buttonWidth = 140;
	public int buttonVSpace = 2;
	public bool doGUIStuff = false;
	public StartMultiplayerWindow startWindow;
	public JoinMultiplayerWindow joinWindow;
	public Splash splash;
	public int screenMargin = 30;
	
	// Use this for initialization
	public void Start () {
		// These components must sit on this same GameObject. If one is missing, ToggleGUI or a
		// button press throws on the null reference.
		startWindow = (StartMultiplayerWindow)GetComponent(typeof(StartMultiplayerWindow));
		joinWindow = (JoinMultiplayerWindow)GetComponent(typeof(JoinMultiplayerWindow));
		splash = (Splash)GetComponent(typeof(Splash));
		// Centres the window with integer division. For example, a 1024x768 screen with a 450x300
		// window puts it at (287, 234).
		windowRect = new Rect ((Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight); 
	}
	
	/// Toggles the GUI from this window OFF, turning off possible startWindow and joinWindow subwindows.
	public void ToggleGUI () {
		// Both sub-windows are forced off whether this window is opening or closing, so none is
		// left showing on its own.
		doGUIStuff = !doGUIStuff;
		startWindow.doGUIStuff = false;
		joinWindow.doGUIStuff = false;
	}
	
	public void OnGUI () {
		if (doGUIStuff) {	
			GUI.skin = guiSkin;
			// The ID 9 must match the check in WindowFunction. The returned rect is stored so a
			// dragged window keeps its place next frame.
			windowRect = GUI.Window (9, windowRect, WindowFunction, "Multiplayer Games");
		}
	}
	
	/// The window that allows the two ways of initiating a multiplayer
	/// game to be selected.
	///
	/// @windowID Needed to ensure this routine is only invoked in the proper context.
	public void WindowFunction (int windowID) {
		if(windowID == 9) {
			GUILayout.Space (30);
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			GUILayout.Label("Start New Game", "centered_label");
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("New Open Game", GUILayout.Width(buttonWidth))) {
				startWindow.Open(false); }
			if(GUILayout.Button("New Private Game", GUILayout.Width(buttonWidth))) {
				startWindow.Open(true); }
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			GUILayout.Label("Join a Game", "centered_label");
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("Join Open Game", GUILayout.Width(buttonWidth))) {
				joinWindow.Open(false); }
			if(GUILayout.Button("Join Private Game", GUILayout.Width(buttonWidth))) {
				joinWindow.Open(true); }
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUILayout.Space (buttonVSpace * 2);
			GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
					if(GUILayout.Button("Back to Start Menu")) {
						// This window hides itself first, then hands control back to the splash
						// menu.
						ToggleGUI();
						splash.ToggleGUI(true); }
					GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
	}
	
}
