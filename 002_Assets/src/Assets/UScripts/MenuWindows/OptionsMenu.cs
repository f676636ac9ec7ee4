using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

/// Root-level Game Menu for most model and GUI options.
[System.Serializable]
public class OptionsMenu : MonoBehaviour
{
	public GUISkin guiSkin;
	public int windowWidth = 250;
	public int windowHeight = 290;
	private Rect windowRect = new Rect (20,20,200,500);
	public int buttonHeight = 26;
	public int buttonVSpace = 2;
	public bool doGUIStuff = false;
	public QualityMenu qualityMenu;
	public QuitWindow quitWindow;
	public KeyboardLegendWindow help;
	public CreditsWindow credits;
	public ChatWindow chat;
	public StatsWindow statsPanel;
	private GameObject uiCam;
	private WolfWalker walker;
	private MissionFSM missionManager;
	private WorldMap map;
	private Camera scentCam;
	private QuestAlert dialogs;
	private int screenShotCounter = 0;
	private CompassController compass;
	private HelpWindow textHelp;
	private bool controlsWereOn = false;
	public bool hudWasOn = false;
	public bool hintWasOn = false;
	private Rect loadSaveWindowRect;
	private Vector2 loadSaveWidthHeight = new Vector2(550, 350);
	private string loadSaveTitle;

	
	// Use this for initialization
	public void Start () {
		compass = (CompassController)FindObjectOfType(typeof(CompassController));
		dialogs = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
		qualityMenu = (QualityMenu)GetComponent(typeof(QualityMenu));
		quitWindow = (QuitWindow)GetComponent(typeof(QuitWindow));
		chat = (ChatWindow)GameObject.Find("Chat Window").GetComponent(typeof(ChatWindow));
		map = (WorldMap)GameObject.Find ("Map Plane").GetComponent (typeof(WorldMap));
		credits = (CreditsWindow)GetComponent(typeof(CreditsWindow));
		help = (KeyboardLegendWindow)GetComponent(typeof(KeyboardLegendWindow));
		textHelp = (HelpWindow)GetComponent(typeof(HelpWindow));
		statsPanel = (StatsWindow)GetComponent(typeof(StatsWindow));
		uiCam = GameObject.Find ("UI Camera");
		scentCam = (Camera)GameObject.Find ("Scent Camera").GetComponent(typeof(Camera));
		missionManager = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		windowRect = new Rect ((Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight); 
		// Centred from the float size. For example, 1024x768 with 550x350 gives (237, 209).
		loadSaveWindowRect = new Rect (Screen.width/2 - loadSaveWidthHeight.x/2, Screen.height/2 - loadSaveWidthHeight.y/2, loadSaveWidthHeight.x, loadSaveWidthHeight.y);
		// Copied once at Start. Later changes to loadSaveWidthHeight do not reach LoadSaveGame.
		LoadSaveGame.dimensions = loadSaveWidthHeight;	// New window always draws the file-list, so it just uses current dimensions
	}
	
	/// Sets a reference to the player wolfwalker.
	///
	/// @ww A WolfWalker, may not be instantiated yet.
	public void SetWolfWalker(WolfWalker ww) {
		walker = ww;
	}
	
	/// If you press the Options button, toggle the OptionsMenu (the root-level
	/// menu for the game). This is one of the three most-fundamental "root" menus.
	public void Update () {
		if (Input.GetButtonDown ("Options")) {
			ToggleGUI();
		}
	}
	
	/// Toggles the GUI from this OptionsMenu, turning off all its subwindows.
	public void ToggleGUI () {
		// Opening is refused while another window holds the lock. Closing always proceeds.
		if(doGUIStuff == false && WindowManager.isLocked == true) return;	// Another window is open, do nothing
			
			
		// While a load or save file choice is pending, the Options key does nothing, so
		// WindowManager and the pause state are left untouched.
		if(LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile)   // First cancels LoadSave open states
			return;														// Only if no other submenu is open
		// Flips on every toggle that passes the guards above, so it stays in step with doGUIStuff.
		WindowManager.otherIsOpen = !WindowManager.otherIsOpen;			// Toggle stateinfo
		
		// These checks run before doGUIStuff flips, so "doGUIStuff == false" means the menu is
		// about to open. The saved state is restored on close.
		if(doGUIStuff == false && walker && walker.enabled == true)		// Remember to ressurect controls
			controlsWereOn = true;
		if(doGUIStuff == false)														// Remember the HUDs
			if(uiCam.active == true || help.doGUIStuff == true)
				hudWasOn = true;
		// Because && binds tighter than ||, the second condition can set hintWasOn on either an
		// open or a close.
		if(doGUIStuff == false && help.showHint == true		|| 			// Remeber hint windows (DIY help dialogues)
		   help.doGUIStuff == true && dialogs.showTutorials == true)
			hintWasOn = true;
			
		doGUIStuff = !doGUIStuff;
		// The lock mirrors the menu, which blocks other root windows while options are shown.
		WindowManager.isLocked = doGUIStuff;
		// The chat window is flipped rather than set, so it only tracks the pause if it matched
		// before.
		if(NetworkController.main.doNetworking)									// Toggle chat window during pause
			chat.doGUIStuff = !chat.doGUIStuff;
		qualityMenu.doGUIStuff = false;											// And other game menus are always OFF
		credits.doGUIStuff = false;
		help.doGUIStuff = false;
		textHelp.doGUIStuff = false;
		statsPanel.doGUIStuff = false;
		LoadSaveGame.selectLoadFile = false;
		LoadSaveGame.selectSaveFile = false;
		
		// SuspendMission is sent on open and ResumeMission on close, one per toggle.
		if(missionManager) 														// Mission blocks pause key
			if(doGUIStuff == true)
				missionManager.RegisterEvent(MissionFSM.Event.SuspendMission);			// Register for quests that must know when pause is pressed
			else
				missionManager.RegisterEvent(MissionFSM.Event.ResumeMission);
				
		if(doGUIStuff == false) {
			LoadSaveGame.selectLoadFile = false;
			if(hudWasOn && !qualityMenu.hideHUD) {
				uiCam.active = true;
				compass.ShowHideCompassCams(true);													 	// Turn on compass cams
			}
			if(hintWasOn) 
				help.showHint = true;  																// Bring back hints
			if(controlsWereOn) 
				walker.enabled = true;																// And controls
			// Cleared after restoring so the next open records fresh state.
			hudWasOn = false;
			controlsWereOn = false;
			hintWasOn = false;
			WindowManager.RelockCursor();
		}
		else {
			// Unlocks the cursor so the menu can be clicked.
			Screen.lockCursor = false;
			if(walker)
				walker.enabled = false;																// Turn off controls
			uiCam.active = false;																	// Turn off hud
			compass.ShowHideCompassCams(false);														// Turn off compass cams
			help.showHint = false;																	// And hints			
		}
			
	}
	
	/// <summary>
	/// Unity runs this as a coroutine after each level load. Only the main game level loads a save
	/// or starts fresh.
	/// </summary>
	public IEnumerator OnLevelWasLoaded(int lvl) {						// This is like a Start() override, but only for
		if(lvl == NetworkController.mainGameLevel) {					// Loading the main level. It starts new games,
			if(LoadSaveGame.saveName != string.Empty) {				// or calls load on named save games.
				LoadSaveGame.PreLoad(LoadSaveGame.saveName);			// First cache the loaded resources list
				// Load needs the player object, so this waits one frame at a time until the
				// singleton exists.
				while(WolfWalker.singleton == null) 					// Wait till player object has been instantiated
					yield return 0;
				print ("Loading game: " + LoadSaveGame.saveName);
				LoadSaveGame.Load(LoadSaveGame.saveName);
				// After clearing, the next load of the main level starts a new game unless a name
				// is set again.
				LoadSaveGame.saveName = string.Empty;		// Now cause reset of game after the load
				LoadSaveGame.loadedFlag = LoadSaveGame.loadedString;	// Flag for new input
				yield return 0;
			}
			else { 															// Brand new game
				print ("New game started with level " + lvl);
				LoadSaveGame.loadedFlag = string.Empty;
				yield return 0;
			}
		
		}
		else
			yield return 0;
	}
	
	public void OnGUI () {
		if(doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window (0, windowRect, WindowFunction, "Options");
			if(LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile) {
				// If both flags are set, the title reads "Load Game".
				loadSaveTitle = LoadSaveGame.selectLoadFile == false ? "Save Game" : "Load Game";
				// ID 1 keeps this window apart from the options window (ID 0). It is drawn only
				// while options are shown.
				loadSaveWindowRect = GUI.Window (1, loadSaveWindowRect, LoadSaveGame.WindowFunction, loadSaveTitle);
				GUI.BringWindowToFront (1);								// Interpose this window
			}
		}
	}
	
	/// The window that allows the user to exit or set any game option defined via
	/// submenus.
	///
	/// @windowID Needed to ensure this routine is only invoked in the proper context.
	public void WindowFunction (int windowID) {
		if(windowID == 0) {
			GUILayout.Space (30);
			if(GUILayout.Button("Resume Game",GUILayout.Height(buttonHeight)))
				ToggleGUI();
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("New Game", GUILayout.Height(buttonHeight))) {
				// ToggleGUI runs first so controls, HUD and the window lock are restored before
				// the level reloads.
				ToggleGUI();
				((QuestAlert)FindObjectOfType(typeof(QuestAlert))).ShowAlert(4); 
				Destroy(GameObject.Find("Theme-Music"));
				Application.LoadLevel(0);
			}
			GUILayout.Space (buttonVSpace);
			// Load and Save work only offline, when the mission allows it and no respawn is
			// pending.
			if(!NetworkController.main.doNetworking && missionManager.GetLoadSaveLock() == true &&
					missionManager.GetRespawnStatus() == false) {
				if(GUILayout.Button("Load Game",GUILayout.Height(buttonHeight))) {
					LoadSaveGame.selectLoadFile = true;
					LoadSaveGame.CacheFilenames();
				}
				GUILayout.Space (buttonVSpace);
				if(GUILayout.Button("Save Game", GUILayout.Height(buttonHeight))) {
					LoadSaveGame.selectSaveFile = true;
					LoadSaveGame.CacheFilenames();
				}
			}
			else {
				// These disabled-styled buttons still draw, but their clicks are ignored.
				GUILayout.Button("Load Game", "button_disabled", GUILayout.Height (buttonHeight)); // Disabled buttons
				GUILayout.Space (buttonVSpace);
				GUILayout.Button("Save Game", "button_disabled", GUILayout.Height (buttonHeight));
			}
			GUILayout.Space (buttonVSpace);
			if(!NetworkController.main.doNetworking) {
				if(GUILayout.Button("Player Stats", GUILayout.Height (buttonHeight))) {
					// This hides options without ToggleGUI, so the lock, disabled controls and
					// saved HUD flags stay as they are.
					doGUIStuff = false;
					statsPanel.ToggleGUI();
				}
			}
			else
				GUILayout.Button("Player Stats", "button_disabled", GUILayout.Height (buttonHeight));
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("Game Settings", GUILayout.Height(buttonHeight))) {
				doGUIStuff = false;
				qualityMenu.doGUIStuff = true;
			}
			GUILayout.Space (buttonVSpace);
			// Help, Credits and Quit open on top while options stays visible.
			if(GUILayout.Button("Interface Help", GUILayout.Height(buttonHeight)))
				help.doGUIStuff = true;
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("Credits", GUILayout.Height(buttonHeight)))
				credits.doGUIStuff = true;
			GUILayout.Space (buttonVSpace);
			if(GUILayout.Button("Quit Game", GUILayout.Height(buttonHeight))) 
				quitWindow.doGUIStuff = true;
		}
	}
}
