using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class SocialWolfBehavior
{
    public string aggressiveOnIncline;
    public string aggressiveOnDecline;
    public string neutralOnIncline;
    public string neutralOnDecline;
    public string submissiveOnIncline;
    public string submissiveOnDecline;
    public string affiliativeOnIncline;
    public string affiliativeOnDecline;
    public string runOnIncline;
    public string runOnDecline;

    public string aggressiveLabel;
    public string neutralLabel;
    public string submissiveLabel;
    public string affiliativeLabel;
    public string runLabel;

	public void Main(){
	}
}


[Serializable]
public class Timer
{
    float start;
    bool paused;
    float paused_at;

	public Timer()
	{
		this.Reset();
	}

	public float ReadTime()
	{
        if (this.paused)
			return this.paused_at;
        else
			return Time.time - this.start;
	}

	/// <summary>
	/// Re-anchors start so that ReadTime returns i_Time from now on. Example: Time.time 10 and
	/// SetTime(3) give start 7, so ReadTime reads 3.
	/// </summary>
	public void SetTime(float i_Time)
	{
        if (this.paused)
            this.paused_at = i_Time;
        else
            this.start = Time.time - i_Time;
    }

	public void Pause()
	{
		if (!this.paused){
            this.paused_at = this.ReadTime();
            this.paused = true;
		}
	}

	/// <summary>
	/// Resuming feeds the frozen value back through SetTime, so the time spent paused is not
	/// counted.
	/// </summary>
	public void Start()
	{
		if (this.paused){
            this.paused = false;
            this.SetTime(this.paused_at);
        }
	}

	public void Reset()
	{
		// SetTime must run before Start. If the timer is paused, this zeroes paused_at first, and
		// Start then resumes from 0.
		this.SetTime(0);
        this.Start();
	}

	public void Main(){
	}
}

[Serializable]
public class ChatWindow : MonoBehaviour
{	
	//Reference to our GUISkin 
	public GUISkin guiSkin;

	//Width of our GUIWindow
	public int windowWidth=200;
	
	//Height of our GUIWindow
	public int windowHeight=225;
	
	//Hold our Window rectangle parameters in a Rect
	Rect windowRect = new Rect(20, 20, 200, 500);
	
	public int windowStartV;
	
	//Height of our GUIButton
	public int buttonHeight=26;
	public int buttonVSpace=7;
	
	//Should we do GUI stuff? 
	public bool doGUIStuff = true;

	public OptionsMenu mainMenu;
	
	string windowName;
	
	public string gameName="pack or forum name";
	
	public string chatTranscript; //the current transcript displayed in the window
	public string chatText=string.Empty; //text being typed by the user
	
	public int cornerOffset=5;
	
	//The player can only chat when they want to. Quit distracting me peon.
	//This variable also turns off mouse movement when chatting.
	//This is done frequently, so if you find a better way to toggle it all, go ahead and just use it instead of this.
	public static bool chatActive = false;
	
	public static ChatWindow main; //Used for Chat.chatActive
	
	public int maxChatLines=100;
	
	/// <summary>
	/// WorldMap window for use in setting focus
	/// </summary>
	private WorldMap map;
	
	//Used to move the window when we need to make room for the text entry box
	private GUIStyle windowStyle;
	
	//Used to detect whitespace when user tries to submit - no sense sending messages of nothing
	private Regex reWhiteSpace = new Regex(@"^\s*$");
	
	//Data store for transcript lines - adding to the chatTranscript string doesn't remove existing text, it simply appends.
	private ArrayList chatLines = new ArrayList();
	
	/// <summary>
	/// File with the word configuration
	/// </summary>
	public TextAsset lexicon;
	
	/// <summary>
	/// List of endings to look for in word filtering.
	/// </summary>
	public string[] endings;
	
	private KeyboardLegendWindow help;
	private HelpWindow textHelp;
	
	public int activeHeight = 200;
	private Rect activeRect;
	
	public AudioClip sendSound;

	private bool focusChat = false;

	public void Start() {
		map=UnityEngine.Object.FindObjectOfType<WorldMap>();
		help=UnityEngine.Object.FindObjectOfType<KeyboardLegendWindow>();
		textHelp=UnityEngine.Object.FindObjectOfType<HelpWindow>();
		doGUIStuff=NetworkController.main.doNetworking;
		
		//Set a global reference to this
		if (!ChatWindow.main) ChatWindow.main = this;
		
		//Calc window coordinates
		windowStartV = Screen.height-windowHeight-cornerOffset;
		
		//Set up the whitespace detector
		reWhiteSpace = new Regex(@"^\s*$");
		
		//Grab the lexicon to eliminate crude words
		Lexicon.Populate(lexicon.text);
		
		//Dodge a nullptr by declaring the default style as a copy of the window style.
		windowStyle = new GUIStyle(guiSkin.GetStyle("window"));
		
		//Pad the window so message text doesn't press up against the edge.
		windowStyle.padding.left = 10;
		windowStyle.padding.right = 10;
		windowStyle.padding.bottom = 5;
		
		//Default window rect
		windowRect = new Rect(cornerOffset, windowStartV, windowWidth, windowHeight);
		
		//Active window rect
		activeRect = new Rect(cornerOffset, windowStartV - activeHeight, windowWidth, windowHeight + activeHeight);
	}
	
	public void SetGameName(string nm)
	{
		gameName = nm;
		windowName = gameName + " Chat";
	}
	
	public void Update() {
		//Grab the input axes if they are needed.
		if (chatActive) Input.ResetInputAxes();
		
		if ((NetworkController.main.doNetworking || this.networkView.isMine) && !chatActive && Input.GetButtonDown("Chat Toggle")){
			chatActive = true;
			Screen.lockCursor = false;
			focusChat = true;
		}

	}
	
	/// <summary>
	/// Foriegn print - print a message from another source, like when a user sends a Chat RPC or something.
	/// </summary>
	/// <param name="wname">Wname.</param>
	/// <param name="msg">Message.</param>
	public void fprint(string wname, string msg) {
		string nmsg=Lexicon.Filter(msg, endings);
		// If the filter returns an empty string, nothing is printed.
		if (nmsg!=string.Empty) println(Lexicon.FilteredName(wname)+": "+nmsg);
	}
	
	/// <summary>
	/// Internal print - console output from within the game code, warnings, etc
	/// </summary>
	/// <param name="msg">Message.</param>
	public void print(string msg ) {
		
		audio.PlayOneShot(sendSound);
		
		Debug.Log(msg);
		
		chatLines.Add(msg);
		
		// Once over the limit, the oldest lines are dropped and the transcript is rebuilt from
		// what remains. Example: maxChatLines 100 and 101 lines drops one. Below the limit, text
		// is only appended.
		if (chatLines.Count>maxChatLines) {
			chatLines.RemoveRange(0,chatLines.Count-maxChatLines);
			chatTranscript=string.Empty;
			foreach(string line in chatLines) {
				chatTranscript+=line;
			}
		}
		else {
			chatTranscript+=msg;
		}
		
		// A large offset pins the scroll view to the bottom. GUILayout clamps it to the real
		// content height.
		scrollPosition.y = 65535; //squash infinite scrolling.
	}

	/// <summary>
	/// Internal print - console output from within the game code, warnings, etc. Appends a newline.
	/// </summary>
	/// <param name="msg">Message.</param>
	public void println(string msg) {
		print(msg+"\n");
		
		scrollPosition.y = 65535; //squash infinite scrolling.
	}

	
	[RPC]
	public void SendChatMessage(string wname, string message)
	{
		fprint(wname,message);
	}
	
	private Rect currentRect;
	private Vector2 scrollPosition;
	
	public void OnGUI() {
		if (doGUIStuff) {
			
			//Assign the GUI Skin
			GUI.skin = guiSkin;
			
			if (chatActive) {
				//Create the window
				currentRect = GUI.Window(10, activeRect, WindowFunction, windowName, windowStyle);
				GUI.FocusWindow(10);
				GUI.BringWindowToFront(10);
			}
			else {
				//Create the window
				currentRect = GUI.Window(10, windowRect, WindowFunction, windowName, windowStyle);
                // With chat closed, focus passes to the first open window, checked in the order
                // map, keyboard legend, help.
                if (map.doGUIStuff) GUI.FocusWindow(5);
                else if (help.doGUIStuff) GUI.FocusWindow(33);
                else if (textHelp.doGUIStuff) GUI.FocusWindow(4);
            }
        }
	}

	private int numTranscriptLines = 0;

	//Displays the actual contents of the window
	public void WindowFunction(int windowID)
	{
		if (windowID != 10)
			return;

        GUILayout.Space(25);

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        GUILayout.Label(chatTranscript, "chat_text_transcript");
        GUILayout.EndScrollView();

        if (chatActive) {
        	
			//When we're chatting: Whether we hit submit, we hit Esc or the mouse button we go back into aim mode
			GUILayout.BeginHorizontal();
			
			GUI.SetNextControlName("ChatText");
			chatText = GUILayout.TextField(chatText, 128, "chat_text_field");
			

			if (focusChat) { // I need to activate the textfield first (above this code) BEFORE this gets executed or it doesn't focus the chatText.
				GUI.FocusControl("ChatText");
				scrollPosition.y = 65535;
				focusChat = false;
			}
			
			
			//The space between the field and the button
			GUILayout.Space(7);
			
			//Layout the submit button.
			if (GUILayout.Button("Send", GUILayout.Width(53))  ||  (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.keyDown) ){
				// Consumes the Return key event so it is not handled again elsewhere in this GUI
				// pass.
				Event.current.Use();

				// Whitespace-only text is not sent, but it is still cleared and chat still closes.
				if (!reWhiteSpace.IsMatch(chatText)) {
					chatText = chatText;
					// RPCMode.All includes the sender, so the local player's own line also arrives
					// through SendChatMessage.
					networkView.RPC("SendChatMessage", RPCMode.All, NetworkController.localWolfName, chatText);
				}
				chatText=string.Empty;
				
				// The cursor is locked again only if the map, keyboard legend and help windows are
				// all closed.
				if (!map.doGUIStuff && !help.doGUIStuff && !textHelp.doGUIStuff) Screen.lockCursor = true;
				chatActive = false;
			}
			
			GUILayout.EndHorizontal();
			
			
		}
	}

	public void Main(){
	}
}

[Serializable]
public class Cheats : MonoBehaviour {

    public AudioSource myAudio;

	public void Start() {
		// Each cheat listens on its own, so one keystroke can advance several sequences at once.
		StartCoroutine(WaitForHealthCheat());
		StartCoroutine(WaitForEnergyCheat());
		StartCoroutine(WaitForKillElkCheat());
		StartCoroutine(WaitForSpeedCheat());
		StartCoroutine(WaitForHalfHealthCheat());
		StartCoroutine(WaitForMusicCheat());
	}
	
	
	public IEnumerator WaitForHealthCheat() {
		// After a cheat fires, the loop goes back to listening, so a cheat can be used again.
		while (true) {
			yield return StartCoroutine(WaitForCheat("i feel better"));
			var self=(Physiology)LevelData.getPlayerWolf().GetComponent(typeof(Physiology));
			self.health=self.maxHealth;
		}
	}

	public IEnumerator WaitForSpeedCheat() {
		while (true) {
			yield return StartCoroutine(WaitForCheat("make it so"));
			Time.timeScale=50f;
			// WaitForSeconds counts scaled time. At timeScale 50, 250 seconds last about 5 real
			// seconds.
			yield return new WaitForSeconds(250f);
			Time.timeScale=1f;
		}
	}

	public IEnumerator WaitForKillElkCheat() {
		while (true) {
			yield return StartCoroutine(WaitForCheat("serial killer"));
			var herd=LevelData.getPreyHerds()[0];
			var mem = herd.GetComponentsInChildren(typeof(Physiology));
			int victimIndex = UnityEngine.Random.Range(0,mem.Length);
			((Physiology)mem[victimIndex]).Kill();
		}
	}

	public IEnumerator WaitForHalfHealthCheat() {
		while (true) {
			yield return StartCoroutine(WaitForCheat("half"));
			var self=(Physiology)LevelData.getPlayerWolf().GetComponent(typeof(Physiology));
			self.energy=self.maxEnergy/2;
			self.health=self.maxHealth/2;
		}
	}
	
	public IEnumerator WaitForMusicCheat() {
		while (true) {
			yield return StartCoroutine(WaitForCheat("muzak"));
			
			if (myAudio.isPlaying) myAudio.Stop();
			else myAudio.Play();
		}
	}

	public IEnumerator WaitForEnergyCheat() {
		while (true) {
			yield return StartCoroutine(WaitForCheat("run forrest run"));
			var self=(Physiology)LevelData.getPlayerWolf().GetComponent(typeof(Physiology));
			self.energy=self.maxEnergy;
		}
	}


	/// <summary>
	/// Waits for each character in turn. A wrong key does not reset progress, and the search just
	/// keeps waiting for the expected key.
	/// </summary>
	public IEnumerator WaitForCheat(string str) {
		var i = 0;
		while ( i < str.Length ) {
			var currChar = str.Substring(i,1);
			// Input.GetKeyDown takes key names, so a space must be given as "space".
			if (currChar == " ") currChar = "space";
			if (currChar == "\n") currChar = "return";
			do {
				yield return null;
			} while (!Input.GetKeyDown(currChar));
			i++;
		}
		Messenger.Post("cheat \""+str+"\" accepted!");
		yield break;
	}

	public void Main(){
	}
}
