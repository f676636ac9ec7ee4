using System;
using UnityEngine;

/// The start menu on "Logo": single player or multiplayer open the wolf customizer (multiplayer then
/// goes on to the MultiplayerWindow), or a saved game is loaded.
[System.Serializable]
public class Splash : MonoBehaviour
{
	public GUISkin guiSkin;
	public int windowWidth = 250;
	public int windowHeight = 200;
	private Rect windowRect = new Rect (20,20,200,500);
	public int buttonHeight = 26;
	public int buttonVSpace = 2;
	public bool doGUIStuff = true;
	public CustomizeWolfWindow customize;
	private Rect loadSaveWindowRect;
	private Vector2 loadSaveWidthHeight = new Vector2(550, 350);
	
	// Use this for initialization
	public void Start () {
		LoadSaveGame.Init();
		GameObject themeMusic = GameObject.Find("Theme-Music");		// The theme plays on into the game (MusicFSM)
		if(themeMusic)
			DontDestroyOnLoad(themeMusic);
		customize = (CustomizeWolfWindow)FindObjectOfType(typeof(CustomizeWolfWindow));
		windowRect = new Rect ((Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight);
		loadSaveWindowRect = new Rect (Screen.width/2 - loadSaveWidthHeight.x/2, Screen.height/2 - loadSaveWidthHeight.y/2, loadSaveWidthHeight.x, loadSaveWidthHeight.y);
		LoadSaveGame.dimensions = loadSaveWidthHeight;
	}
	
	public void ToggleGUI (bool on) {
		doGUIStuff = on;
	}
	
	public void OnGUI () {
		if(doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window (11, windowRect, WindowFunction, "WolfQuest");
			if(LoadSaveGame.selectLoadFile) {
				loadSaveWindowRect = GUI.Window (1, loadSaveWindowRect, LoadSaveGame.WindowFunction, "Load Game");
				GUI.BringWindowToFront (1);
			}
		}
	}
	
	/// @windowID Needed to ensure this routine is only invoked in the proper context.
	public void WindowFunction (int windowID) {
		if(windowID == 11) {
			GUILayout.Space (30);
			if(GUILayout.Button("Single Player", GUILayout.Height(buttonHeight)))
				OpenCustomizer(false);
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("Multiplayer", GUILayout.Height(buttonHeight)))
				OpenCustomizer(true);
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("Load Game", GUILayout.Height(buttonHeight))) {
				LoadSaveGame.selectLoadFile = true;
				LoadSaveGame.CacheFilenames();
			}
		}
	}
	
	void OpenCustomizer (bool multiplayer) {
		ToggleGUI(false);
		LoadSaveGame.selectLoadFile = false;
		customize.isMultiplayer = multiplayer;
		customize.ToggleGUI();
	}
}
