/*
 * Lists multiplayer games from the Unity master server and lets the player join one. Open clears
 * and re-requests the host list and picks open or private mode; each OnGUI frame then draws window
 * 7, polling the list, hiding full games and those whose password setting does not match the mode,
 * and passing names through the Lexicon filters loaded in Start. Joining hands the chosen host and
 * password to NetworkController, while Go Back returns focus to window 9.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class JoinMultiplayerWindow : MonoBehaviour {

	public GUISkin guiSkin;

	public int windowWidth = 200;
	public int windowHeight = 225;
	private Rect windowRect = new Rect (20, 20, 200, 500);

	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	public bool doGUIStuff = false;

	public MultiplayerWindow mainMenu;

	private bool privateFlag = false;
	private string windowName;
	public string password;

	public int selectedGame;

	private string instruxText;

	private bool connected = true;

	private Hashtable roleIndexForHost = new Hashtable();

	public TextAsset lexicon;
	public TextAsset badWords;

	public void OnFailedToConnectToMasterServer(NetworkConnectionError info) {
	    Debug.Log("Could not connect to master server: " + info);
		// Nothing here sets this back to true, so from then on the window shows only the error
		// text and Go Back.
		connected = false;
	}

	public void Start () {
		mainMenu = (MultiplayerWindow) GetComponent( typeof(MultiplayerWindow) );
		Lexicon.Populate(lexicon.text);
		Lexicon.PopulateBadWords(badWords.text);
		windowRect = new Rect( (Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight );
	}

	public void Open (object thePrivateFlag) {
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(NetworkController.gameType);
		doGUIStuff = true;
		// The flag arrives as an object, so anything other than a boxed bool throws here.
		privateFlag = (bool)thePrivateFlag;
		if (privateFlag) {
			windowName = "Join a Private Multiplayer Game";
			instruxText = "Find the game you were invited to on the list. Select the game. Enter your password and then join.";
		} else {
			windowName = "Join an Open Multiplayer Game";
			instruxText = "Select the game you want to join.\n";
		}
	}

	public void OnGUI () {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window (7, windowRect, 
				new GUI.WindowFunction(WindowFunction), windowName);
			GUI.FocusWindow(7);
			GUI.BringWindowToFront(7);
		} else {
			// Clearing the selection while hidden means a reopened window starts with Join
			// disabled.
			selectedGame = -1;
		}
	}

	private int tab = 30;
	private int buttonWidth = 200;
	private int playerCountWidth = 60;
	private int leaderInfoWidth = 200;

	private Vector2 scrollPosition = Vector2.zero;
	private int roleIndexForGame;

	private Hashtable filtered;
	private Hashtable filteredPlayers;

	private string passwordMssg;

	public void WindowFunction (int windowID) {
		if (windowID == 7) {
			GUILayout.Space(30);
			
			if (!connected) {
				GUILayout.Label ("NETWORK CONNECTION ERROR!\nSorry, but your computer cannot connect to the Master Server to get the list of available games. You may not be connected to the Internet or you may need to open UDP ports 23456 and 50001. Try quitting the game and changing your Internet connection settings.", "small_text");
				
				GUILayout.Space(20);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (GUILayout.Button ("Go Back", GUILayout.Width(100))) {
					doGUIStuff = false;
					GUI.FocusWindow(9);
					GUI.BringWindowToFront(9);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			} else {
				
				GUILayout.Label (instruxText, "small_text");
				
				GUILayout.BeginHorizontal();
				GUILayout.Label ("Game Pack Name", GUILayout.Width(buttonWidth));
				GUILayout.Space(20);
				GUILayout.Label ("Players", GUILayout.Width(playerCountWidth));
				GUILayout.Label ("Game Pack Leader", GUILayout.Width(leaderInfoWidth));
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(10);
				
				scrollPosition = GUILayout.BeginScrollView(scrollPosition);
				GUILayout.BeginHorizontal();
				GUILayout.BeginVertical();
				// Polled every frame, so rows appear as replies arrive; selectedGame indexes this
				// raw array, including hosts skipped below, not the visible rows.
				HostData[] hostData = MasterServer.PollHostList();
				
				if (filtered == null) filtered = new Hashtable();
				if (filteredPlayers == null) filteredPlayers = new Hashtable();
				
				for (int i = 0; i < hostData.Length; i++) {
					HostData item = hostData[i];
					if (item.connectedPlayers < item.playerLimit) {
					
						// Each name is checked once and cached by game name, so an offensive name
						// shows as FILTERED without re-running the check every frame.
						if (!filtered.ContainsKey(item.gameName)) {
							filtered[item.gameName] = (!Lexicon.ValidGameName(item.gameName)) ? "FILTERED" : item.gameName;
						}
						
						if (privateFlag == item.passwordProtected) {
							if (roleIndexForHost.ContainsKey(item.ip)) {
								roleIndexForGame = (int)roleIndexForHost[item.ip];
							}
							
							GUILayout.BeginHorizontal();
							
							string rowStyle = "small_text";
							
							if (selectedGame == i) {
								rowStyle = "small_text_hilite";
								if (GUILayout.Button ((string)filtered[item.gameName], "button_selected", GUILayout.Width (buttonWidth))) {
								}
							
							} else if (GUILayout.Button ((string)filtered[item.gameName], GUILayout.Width (buttonWidth))) {
								selectedGame = i;
							}
							
							GUILayout.Space(20);
							GUILayout.Label (item.connectedPlayers+"/"+item.playerLimit, rowStyle, GUILayout.Width(playerCountWidth));
							// The comment holds semicolon-separated tokens: ML or FL starts a
							// leader label and replaces anything gathered so far, and other tokens
							// are appended after the player-name check; for example "ML;Sam" shows
							// Male Leader: Sam.
							string[] info = item.comment.Split(";"[0]);
							string savedInfo = null;
							
							savedInfo = "";
							foreach (string pk in info) {
								if (pk == "ML") {
									savedInfo = "Male Leader: ";
								} else if (pk == "FL") {
									savedInfo = "Female Leader: ";
								} else if (!filteredPlayers.ContainsKey(pk)) {
									savedInfo += (!Lexicon.ValidPlayerName(pk)) ? "FILTERED" : pk;
								} else {
									savedInfo += pk;
									filteredPlayers[pk] = 1;
								}
							}
							
							GUILayout.Label (savedInfo, rowStyle, GUILayout.Width(leaderInfoWidth));
							GUILayout.FlexibleSpace();
							GUILayout.EndHorizontal();
							GUILayout.Space(buttonVSpace);
						}
					}
				}
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
				
				GUILayout.EndScrollView();
				
				
				
				GUILayout.Space(buttonVSpace);
				
				if (privateFlag) {
					GUILayout.BeginHorizontal();
					GUILayout.Label ("Pack Password:");
					GUILayout.Space(10);
					// Typed text is capped at eight characters.
					password = GUILayout.TextField (password, 8, GUILayout.Width(95));
					GUILayout.Space(10);
					GUILayout.Label (passwordMssg, "small_text");
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					GUILayout.Space(buttonVSpace);
				}
				
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (GUILayout.Button ("Go Back", GUILayout.Width(80))) {
					doGUIStuff = false;
					GUI.FocusWindow(9);
					GUI.BringWindowToFront(9);
				} 
				
				GUILayout.Space(10);
				// The range check also covers a selection left over after the polled list shrank.
				if (selectedGame == -1 || selectedGame >= hostData.Length) {
					if (GUILayout.Button ("Join Selected Game", "button_disabled")) {
					}
				} else {
					if (GUILayout.Button ("Join Selected Game")) {
						doGUIStuff = false;
						// Hides this window and the main menu before starting the client
						// connection to the selected host with the typed password.
						mainMenu.ToggleGUI();
						NetworkController.gameName = hostData[selectedGame].gameName;
						NetworkController.StartClientConnection(hostData[selectedGame], password);
					}
				}
				GUILayout.Space(10);
				
				if (GUILayout.Button ("Refresh", GUILayout.Width(80))) {
					MasterServer.ClearHostList();
					MasterServer.RequestHostList(NetworkController.gameType);
					// Refresh drops the cached filter results and the selection, since indexes
					// into the old list no longer point at the same host.
					roleIndexForHost = new Hashtable();
					filtered = null;
					selectedGame = -1;
				} 
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
		}
	}
}
