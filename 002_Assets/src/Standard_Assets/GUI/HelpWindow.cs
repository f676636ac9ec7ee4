/*
 * Shows a centred, scrollable help window whose text comes from a text asset, and swaps visibility
 * with the keyboard legend window: while this window is shown the legend is switched off every
 * frame, and Close hides this window and turns the legend back on.
 */
using UnityEngine;

[System.Serializable]
public class HelpWindow : MonoBehaviour {
	public GUISkin guiSkin;
	
	public TextAsset creditRoll;
	
	public int windowWidth = 200;
	public int windowHeight = 225;
	private Rect windowRect = new Rect(20, 20, 200, 500);
	
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	public bool doGUIStuff = false;
	
	public KeyboardLegendWindow legend;
	    
	private Vector2 scrollPosition = Vector2.zero;
	
	public void Start () {
		legend = (KeyboardLegendWindow) GetComponent( typeof(KeyboardLegendWindow) );
		// Centres the window using the inspector size; on a 1024 by 768 screen with the default
		// 200 by 225 window the corner lands at 412, 271.
		windowRect = new Rect( (Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight );
	}
	
	public void OnGUI () {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window (4, windowRect, new GUI.WindowFunction(WindowFunction), 
				"Controls & Interface Help");
			legend.doGUIStuff = false;
			GUI.FocusWindow(4);
			GUI.BringWindowToFront(4);
		}
	}
	
	public void WindowFunction (int windowID) {
	
		if (windowID == 4) {
			GUILayout.Space(30);
			
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			GUILayout.Label (creditRoll.text, "small_text");
			GUILayout.EndScrollView();		
			GUILayout.Space(buttonVSpace);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
	
			if (GUILayout.Button ("Close", GUILayout.Width(60))) {
				doGUIStuff = !doGUIStuff;
				legend.doGUIStuff = true;
			}
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
	}
}
