/*
 * Draws a centred window of stats that are read from MissionFSM on every GUI pass while it is
 * shown. ToggleGUI flips the window on and off, and its Close button hands the display back to the
 * OptionsMenu. Start must run before the window is drawn, because it finds both components and
 * sizes the rect.
 */
using System;
using UnityEngine;

/// The player's kills, hunts, deaths and experience, opened from the OptionsMenu ("Player Stats").
[System.Serializable]
public class StatsWindow : MonoBehaviour
{
	public GUISkin guiSkin;
	public int windowWidth = 300;
	public int windowHeight = 420;
	private Rect windowRect = new Rect (20,20,200,500);
	public bool doGUIStuff = false;
	public OptionsMenu mainMenu;
	private MissionFSM missionManager;
	
	public void Start () {
		mainMenu = (OptionsMenu)GetComponent(typeof(OptionsMenu));
		missionManager = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		// Integer division centres the window, so on a 1024x768 screen it sits at (362, 174).
		windowRect = new Rect ((Screen.width - windowWidth) / 2, (Screen.height - windowHeight) / 2, windowWidth, windowHeight);
	}
	
	public void ToggleGUI () {
		doGUIStuff = !doGUIStuff;
	}
	
	public void OnGUI () {
		if(doGUIStuff) {
			GUI.skin = guiSkin;
			// The id 12 must match the check in WindowFunction.
			windowRect = GUI.Window (12, windowRect, WindowFunction, "Player Stats");
			GUI.FocusWindow(12);
			GUI.BringWindowToFront(12);
		}
	}
	
	public void WindowFunction (int windowID) {
		if(windowID == 12) {
			SaveGameFacade.WolfStats stats = missionManager.GetPlayerStats();
			GUILayout.Space (30);
			StatLine("Experience", missionManager.GetExperience());
			// TotalHours is used so that the hours can pass 24: 3725 seconds gives 1 plus
			// ":02:05", shown as "1:02:05".
			TimeSpan played = TimeSpan.FromSeconds(stats.timeInGame);
			StatLine("Time in game", (int)played.TotalHours + played.ToString(@"\:mm\:ss"));
			StatLine("Elk hunts", stats.elkHunts);
			StatLine("Cow elk killed", stats.cowElkKilled);
			StatLine("Bull elk killed", stats.bullElkKilled);
			StatLine("Hares killed", stats.haresKilled);
			StatLine("Coyotes killed", stats.coyotesKilled);
			StatLine("Grizzlies killed", stats.grizzliesKilled);
			StatLine("Grizzlies chased away", stats.grizzliesChasedAway);
			StatLine("Carcasses fed on", stats.carcassesFed);
			StatLine("Stranger wolves survived", stats.strangerWolfSurvivals);
			StatLine("Dispersal wolves met", stats.dispersalMateEncounters);
			StatLine("Deaths", stats.deaths);
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Close", GUILayout.Height(mainMenu.buttonHeight), GUILayout.Width(60))) {
				doGUIStuff = false;
				// Both flags are set so that exactly one of the two windows shows.
				mainMenu.doGUIStuff = true;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
	}
	
	void StatLine (string label, object value) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label);
		GUILayout.FlexibleSpace();
		// Concatenating with an empty string turns the boxed value into its text.
		GUILayout.Label("" + value);
		GUILayout.EndHorizontal();
	}
}
