/*
 * Shows a centered dialog for hosting a multiplayer game, opened by calling Open with a boxed bool
 * that selects the private or open variant. While the dialog is hidden, OnGUI keeps reloading the
 * game name from PlayerPrefs and the host name from NetworkController. Start Game checks both
 * names with Lexicon, and only if both pass does it save the game name, toggle the
 * MultiplayerWindow and start the server.
 */
using System;
using UnityEngine;

[Serializable]
public class StartMultiplayerWindow : MonoBehaviour
{

    public GUISkin guiSkin;
	
	public int windowWidth = 200;
	public int windowHeight = 225;
	
    /// <summary>
    /// Placeholder only; Start replaces it with a rectangle centered on the screen.
    /// </summary>
    private Rect windowRect = new Rect(20, 20, 200, 500);
	
    public int buttonHeight = 26;
    public int buttonVSpace = 7;
	
    public bool doGUIStuff = false;

    public MultiplayerWindow mainMenu;
	
	private bool privateFlag = false;
	private String windowName;
	private string privateLabelText;
	public string gameName;
	public string hostName;
	public string password;
	private int playerIndex = 0;
	public int maxPlayers = 2;
	private string[] playerNumStrings = {"2", "3", "4", "5"};
	
	public TextAsset lexicon;
	public TextAsset badWords;
	
	Vector2 scrollPosition = Vector2.zero;

	void Start(){
		mainMenu = (MultiplayerWindow) GetComponent(typeof(MultiplayerWindow));
		// Lexicon must be filled here before any Start Game click calls its name checks.
		Lexicon.Populate(lexicon.text);
		Lexicon.PopulateBadWords(badWords.text);
		
		// Integer division centers the window, e.g. a 1024x768 screen with 200x225 gives x=412,
		// y=271.
		windowRect = new Rect((Screen.width - windowWidth)/2, (Screen.height - windowHeight)/2, windowWidth, windowHeight);
		
	}
	
	public void Open(object thePrivateFlag){
		doGUIStuff = true;
		// Unboxing throws if the argument is null or not a boxed bool.
		privateFlag = (bool)thePrivateFlag;
		if (privateFlag){
			windowName = "Start a Private Multiplayer Game";
			privateLabelText = "Give the pack password you enter here to other players to allow them to join this game.";
		}
		else{
			windowName = "Start an Open Multiplayer Game";
			privateLabelText = "";
			// Clears any password left over from an earlier private session so StartServer gets an
			// empty one.
			password = "";
		}
		
	}
	
	void OnGUI(){
		
		if (doGUIStuff){
			GUI.skin = guiSkin;
			// Window ID 8 must match the check in WindowFunction and the focus calls below.
			windowRect = GUI.Window (8,windowRect, WindowFunction, windowName);
			GUI.FocusWindow(8);
			GUI.BringWindowToFront(8);
		}else{
			// Runs every GUI pass while hidden, so unsubmitted edits are lost after Go Back.
			gameName = PlayerPrefs.GetString("Network Game Name", "Your pack name");
			hostName = NetworkController.localWolfName;
			
		}
		
	}
	
	void WindowFunction (int windowID) {
		if (windowID != 8){
			return;
		}
		
		GUILayout.Space(30);
		GUILayout.Label("The game name and your wolf's name will appear on the list of available games. Inappropriate names will be blocked. "+privateLabelText+" You will be the pack leader of this game.","small_text");
		GUILayout.Space(buttonVSpace);
		GUILayout.BeginHorizontal();
		GUILayout.Label("Game Name (no spaces):");
		GUILayout.Space(10);
		gameName = GUILayout.TextField(gameName, 16, GUILayout.Width(165));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		

		
		GUILayout.Space(buttonVSpace);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Your Wolf Name: ");
		GUILayout.Space(10);
		// Yellow applies only to the host name label; the color is reset to white after this row.
		GUI.color = Color.yellow;
		GUILayout.Label(hostName);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(buttonVSpace);

		GUI.color = Color.white;
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("How Many Players (including yourself):");
		GUILayout.Space(10);
		playerIndex = GUILayout.Toolbar(playerIndex,playerNumStrings, GUILayout.Width(160));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(buttonVSpace);
		
		if (privateFlag){
			GUILayout.BeginHorizontal();
			GUILayout.Label("Pack Password:");
			GUILayout.Space(10);
			password = GUILayout.TextField(password, 8, GUILayout.Width(95));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();		
		}
		
	
		GUILayout.FlexibleSpace();
		
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Go Back",GUILayout.Width(80))){
			doGUIStuff = false;

			GUI.FocusWindow(9);
			GUI.BringWindowToFront(9);      
		}
		
		GUILayout.Space(10);
		if (GUILayout.Button("Start Game")){
			
			// A rejected name is replaced by the marker text, which the field then shows; a name
			// typed as exactly that text is also refused below.
			gameName = Lexicon.ValidGameName(gameName)? gameName : "FILTERED NAME";
			hostName = Lexicon.ValidPlayerName(hostName)? hostName : "FILTERED NAME";
			if (gameName != "FILTERED NAME" && hostName != "FILTERED NAME"){
				PlayerPrefs.SetString("Network Game Name",gameName);
				maxPlayers = playerIndex + 1;
				doGUIStuff = false;
				mainMenu.ToggleGUI();
				NetworkController.StartServer(gameName, maxPlayers, password);
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

}
