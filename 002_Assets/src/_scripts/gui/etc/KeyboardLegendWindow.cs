using UnityEngine;
using System.Collections;

[System.Serializable]
public class KeyboardLegendWindow : MonoBehaviour
{
	public GUISkin guiSkin;
	public int screenBorder = 10;
	private Rect windowRect = new Rect(20, 20, 500, 300);
	
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	
	private HelpWindow help;
	private ChatWindow chat;
	private QuestAlert dialogs;
	
	public float imageWidth;		//image is never gonna be bigger than this 
	public float imageHeight;		//locked at the width/height ratio of the image
	private Vector2 graphicDim;
	
	public bool showHint = false;
	
	private MissionFSM missionManager;
	
	private GameObject uiCam;
	private GameObject scentCam;
	private bool hudWasOn;
	public float compassHintDelay = 90;
	
	public bool doGUIStuff = false;
	
	public void Start()
	{
		if (NetworkController.main.doNetworking)
		{	
			// Normal and hover get the same texture, so the image does not change under the mouse.
			guiSkin.customStyles[28].normal.background = (Texture2D)Resources.Load("keyboard_multiplayer");
			guiSkin.customStyles[28].hover.background = (Texture2D)Resources.Load("keyboard_multiplayer");
		}
		else
		{
			guiSkin.customStyles[28].normal.background = (Texture2D)Resources.Load("keyboard_singleplayer");
			guiSkin.customStyles[28].hover.background = (Texture2D)Resources.Load("keyboard_singleplayer");
		}
		
		scentCam = GameObject.Find("Scent Camera");
		uiCam = GameObject.Find("UI Camera");
			
		//populate specific window pointers:
		chat = (ChatWindow)FindObjectOfType(typeof(ChatWindow));
		missionManager = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		help = (HelpWindow)GetComponent(typeof(HelpWindow));
		dialogs = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
		
		//set width
		graphicDim.x = Screen.width - (screenBorder + guiSkin.GetStyle("window").padding.left) * 2;
		graphicDim.x = Mathf.Min(graphicDim.x, imageWidth);
		// Height follows the image's own ratio: 800 wide with a 1000x500 image gives 400.
		graphicDim.y = graphicDim.x * (imageHeight/imageWidth);
		
		//set position
		int w = (int)(graphicDim.x  + guiSkin.GetStyle("window").padding.left);
		// The extra 90 px holds the text and buttons laid out under the image.
		int h = (int)(graphicDim.y + 90);
		windowRect = new Rect( (Screen.width-w)/2, (Screen.height-h)/2, w, h );
		
		//register w/ dialogue system for tutorial prompt
		dialogs.RegisterListener(gameObject);
		
		//start hint coroutine
		StartCoroutine(ShowCompassHint());
	}
	
	public IEnumerator ShowCompassHint()
	{
		yield return new WaitForSeconds(compassHintDelay);
		
		// The compass tutorial is skipped if the social mission is active when the delay ends.
		if(!missionManager.GetSocialActive())
			dialogs.ShowTutorial((int)QuestAlert.DialogueList.UseCompass);
	}
	
	public void AlertDone(int index)
	{
		// Opens the legend after the Task or Waypoint dialogue, only while tutorials are on.
		if((index == (int)QuestAlert.DialogueList.Task)||
		   (index == (int)QuestAlert.DialogueList.Waypoint))
			if(dialogs.showTutorials)
			{
				showHint = true;
				ToggleGUI();
			}
	}
	
	public void Update()
	{
		if(Input.GetButtonDown("Help"))
			ToggleGUI();
	}
	
	public void ToggleGUI()
	{
		// Only opening is blocked here. An open window sets isLocked itself, so checking it on
		// close would keep the window from ever closing.
		if (!doGUIStuff && (ChatWindow.chatActive || WindowManager.isLocked)) return; 		//cannot activate while chat is active or in center of console
		
		// The HUD state is read before the toggle and cleared on close, so the HUD comes back only
		// if it was visible when the window opened.
		if (!doGUIStuff && uiCam.active)
			hudWasOn = true;
		doGUIStuff = !doGUIStuff;
		
		WindowManager.isLocked = doGUIStuff;
		
		if (doGUIStuff)
		{
			//close hint window if it's open
			showHint = false;
			// If another window is open, the HUD and compass cameras are left to that window.
			if(!WindowManager.otherIsOpen)
			{
				uiCam.active = false;
				
				//shut off compass cams so they don't sit on top of the keyboard legend window
				((CompassController)FindObjectOfType(typeof(CompassController))).ShowHideCompassCams(false);
			}
			WindowManager.UnlockCursor();
		}
		else
		{
			if(!WindowManager.otherIsOpen)
			{
				//show low priority small hint about keyboard controls
				showHint = true;
				
				if(hudWasOn)
				{
					uiCam.active = true;
					
					//turn compass back on->just reinforcing state
					((CompassController)FindObjectOfType(typeof(CompassController))).ShowHideCompassCams(true);
				}
			}
			
			hudWasOn = false;
			WindowManager.RelockCursor();
		}
		
		//tell the mission system whether the window was opened or closed
		if(missionManager)
			if(doGUIStuff)
				missionManager.RegisterEvent(MissionFSM.Event.WindowOpen);
			else
				missionManager.RegisterEvent(MissionFSM.Event.WindowClose);
	}
	
	public void OnGUI () 
	{
		if(doGUIStuff)
		{
			GUI.skin = guiSkin;
			// Keep the returned rect so a dragged window stays where it was moved.
			windowRect = GUI.Window (33, windowRect, WindowFunction, "Basic Keyboard Controls");
			// The id 33 must match the check in WindowFunction.
			GUI.FocusWindow(33);
	        GUI.BringWindowToFront( 33 );
		}
		else if(!WindowManager.otherIsOpen && dialogs.showTutorials && showHint)		//small popup instead of full-screen window push to make sure
		{																				//it doesn't fight for control in cases wehre multiple windows are 
			GUI.skin = guiSkin;															//open at the same time  
			GUILayout.BeginArea(new Rect(Screen.width * 0.05f, 5, 165, 45));			//move from right to left--consistent with rest of game
			GUILayout.Box ("Press \"?\"\nfor control help", "plain_box");
			GUILayout.EndArea();
		}
	}
	
	public void WindowFunction (int windowID) 
	{
		if(windowID == 33)
		{
			GUILayout.Box(string.Empty, "keyboard_legend", GUILayout.Width(graphicDim.x), GUILayout.Height(graphicDim.y)); 
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("To hide the onscreen help hint, press ESC, \"Game Settings\", and uncheck \"Show Tutorials.\"", "small_text"); 
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(buttonVSpace);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Close", GUILayout.Width(60)))
				ToggleGUI();
		
			GUILayout.Space(10);
			
			if(GUILayout.Button("More Help"))
			{
				// This switches straight to the help window without ToggleGUI, so the lock,
				// cursor, HUD and mission events stay as they are.
				doGUIStuff = false;
				help.doGUIStuff = true;
			}
				
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(5);
		}
	}	
}
