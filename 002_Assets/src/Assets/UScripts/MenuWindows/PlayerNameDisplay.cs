using System;
using UnityEngine;

/// Players' Name (or Death Marker) Doodad, Heads-Up GUI above a player during online multiplayer.
[System.Serializable]
public class PlayerNameDisplay : MonoBehaviour
{
	public GUISkin guiSkin;
	private int windowWidth = 125;
	private int windowHeight = 35;
	private WorldMap map;
	private Transform pov;
	public string wolfName = ""; // Set by Start/Join MultiplayerWindow.cs
	public bool doGUIStuff = false; // When false, displays nothing 

	private Vector3 pos;
	
	// Use this for initialization
	public void Start () {
		// A child named "POV" is required. Without it, Find returns null and this line throws.
		pov = (Transform)transform.Find ("POV").GetComponent(typeof(Transform)); 
		map = (WorldMap)FindObjectOfType(typeof(WorldMap));
	}
	
	public void Update() {
		// Ignored while chat is active, so typing in chat does not toggle the label.
		if (Input.GetButtonDown ("Player Info Toggle") && ChatWindow.chatActive == false) {
			doGUIStuff = !doGUIStuff;		// Use 'i' key to toggle player name display ON/OFF
		}
	}
	
	/// Toggles whether display is shown
	public void ToggleName (bool flag) {
		doGUIStuff = flag;
	}
	
	public void OnGUI () {
		if(doGUIStuff == false) return;									// Just display nothing
			
		if(map.mapCam.active) {
			pos = map.mapCam.camera.WorldToScreenPoint(pov.position);
			// Screen y counts up from the bottom, so adding 30 lifts the label 30 pixels on the
			// map view.
			pos.y += 30;
		}
		else
			pos = Camera.main.WorldToScreenPoint(pov.position);
		// Only points in front of the camera have z > 0. Points behind it would project to a
		// mirrored spot.
		if(pos.z > 0) {				// and finally draw GUI adjusted for full-screen coords
			GUI.skin = guiSkin;
			// GUI y counts down from the top, so screen y is flipped against Screen.height.
			GUILayout.BeginArea (new Rect(pos.x, Screen.height - pos.y, windowWidth, windowHeight));
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Label(wolfName, "player_name");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}

	}

}
