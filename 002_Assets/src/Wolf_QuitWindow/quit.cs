/*
 * Draws a quit window with an image and body text while doGUIStuff is true. It offers to keep
 * playing, to open the web address, or to quit the game.
 */
using System;
using UnityEngine;

[Serializable]
public class QuitWindow : MonoBehaviour {

	public TextAsset bodyText;		// content
	public Texture2D image;
	public string webAddress = "http://www.game-site.example";
	public Vector2 dimensions = new Vector2(500, 400);
	public Vector2 imageDim = new Vector2(128, 64);
	
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	private Rect windowRect;
	
	
	public void Start() {
		// Centres the window; for example, 500x400 on a 1024x768 screen gives x 262, y 184.
		windowRect = new Rect( Screen.width/2-dimensions.x/2, Screen.height/2-dimensions.y/2, dimensions.x, dimensions.y);
	}
	
	
	/// <summary>
	/// GUII calls
	/// </summary>
	public void OnGUI() {
		if(doGUIStuff) {
			GUI.skin = guiSkin;

			windowRect = GUI.Window(20, windowRect, WindowFunction, "Quit Game");
			
			GUI.FocusWindow(20);
			GUI.BringWindowToFront(20);
		}
	}
	
	
	/// <summary>
	/// Windows function details
	/// </summary>
	public void WindowFunction(int windowID) {
		if(windowID == 20) {
			GUILayout.Space(40);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Box(image, "blank_bg", GUILayout.Width(imageDim.x), GUILayout.Height(imageDim.y));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(10);
			GUILayout.Label(bodyText.text, "small_text");
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();

			// Hides this window and hands focus back to window 0.
			if(GUILayout.Button("Keep Playing")) {
				doGUIStuff = false;
				GUI.FocusWindow(0);
				GUI.BringWindowToFront(0);
			}
			GUILayout.FlexibleSpace();
			// In fullscreen, the web button also quits the game before opening the address; in a
			// window, it only opens the address.
			if(Screen.fullScreen) {
				if(GUILayout.Button("Quit & Go To Web Site")) {
					Application.Quit();
					Application.OpenURL(webAddress);
				}
			} else {
				if(GUILayout.Button("Go To Web Site")) {
					Application.OpenURL(webAddress);
				}
			}
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Quit Game")) {
				Application.Quit();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(5);
		}
	}
}
