/*
 * Shows a settings window and applies the choices to the camera, terrain, water, music volume,
 * player steering and on-screen toggles. Start finds the terrain, music and dialog objects,
 * applies the current quality level through SettingsByQualityLevel, and restores the framerate and
 * tutorial flags from PlayerPrefs. SetWolf then binds the player and restores its saved steering
 * scale. While doGUIStuff is true, OnGUI draws WindowFunction every frame; it seeds each control
 * from the live values and applies edits only when GUI.changed is set. Close saves the choices to
 * PlayerPrefs and hands control back to the OptionsMenu on the same object.
 */
using System;
using UnityEngine;

[Serializable]
public class QualityMenu : MonoBehaviour {
	
	public GUISkin guiSkin;
	
	// These are per-QualitySetting type arrays. 
	// [0]Fastest  [1]Fast  [2]Simple  [3]Good  [4]Beautiful  [5]fantastic
	public float[] drawDistances = {500.0f, 800.0f, 1000.0f, 1500.0f, 2000.0f, 3000.0f};
	public float[] treeDrawDistances = {250.0f, 500.0f, 1000.0f, 1500.0f, 2000.0f, 2000.0f};
	public float[] treeFadeLengths = {0.0f, 2.0f, 5.0f, 10.0f, 15.0f, 20.0f};
	public float[] treeBillboardDistances = {0.0f, 20.0f, 35.0f, 50.0f, 75.0f, 100.0f};
	public float[] detailDrawDistances = {0.0f, 10.0f, 25.0f, 50.0f, 75.0f, 100.0f};
	public float[] splatDrawDistances = {2.0f, 10.0f, 20.0f, 50.0f, 150.0f, 300.0f};
	/// <summary>
	/// Every array is indexed by casting a QualityLevel to int, so each must keep six entries in
	/// Fastest-to-Fantastic order. The Fantastic entries of drawDistances and detailDrawDistances
	/// also set the upper ends of the two distance sliders.
	/// </summary>
	public float[] pixelErrors = {80.0f, 60.0f, 40.0f, 20.0f, 10.0f, 5.0f};
	

	// GUI mechanics
	public int windowWidth  = 500;
	public int windowHeight = 300;
	/// <summary>
	/// Start replaces this with a centred rectangle built from windowWidth and windowHeight.
	/// </summary>
	private Rect windowRect = new Rect(20, 20, 500, 300);
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	
	// referent to other stuff
	public OptionsMenu mainMenu;
	public FPSCounterAveraged fpsCounter;
	private Terrain theTerrain;
	private MusicFSM volumeControl;
	/// <summary>
	/// Last volume sent to the music manager; newVol holds the slider value each frame and is
	/// pushed only when it differs.
	/// </summary>
	private float volumeSetting = 0.5f;
	private float newVol;
	private QuestAlert dialogs;
	private float newSteerScale;
	/// <summary>
	/// The slider edits this value, but the player receives it only in SetWolf or on Close.
	/// </summary>
	private float steerScale;
	private PlayerControlState playerControl;
	
	// GUI stuff toggle
	public bool doGUIStuff = false;
	private float drawDist = 0.0f;
	private float detailDist = 0.0f;
	public bool hideHUD = false;
	/// <summary>
	/// Holds this frame's toggle result so a change can be compared against hideHUD.
	/// </summary>
	private bool newhideHUD = false;
	
	private string[] qualityStrings = {"Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic"};
	private QualityLevel userQualitySetting = QualitySettings.currentLevel;
	
	// Call for Data initialization:
	public void Start() {
		// register with the meters
		((WolfMeters)FindObjectOfType(typeof(WolfMeters))).RegisterListener(gameObject);
	
		//  when the level starts, need to see if this tile has a new terrain or not.
		//  terrain is probably there, but it's possible that it's different
		theTerrain = FindObjectOfType(typeof(Terrain)) as Terrain;
		// This must follow the terrain lookup, because every quality case writes terrain fields.
		SettingsByQualityLevel();
		
		mainMenu = GetComponent<OptionsMenu>();
		fpsCounter = GetComponent<FPSCounterAveraged>();
		volumeControl = GameObject.Find("MusicManager").GetComponent<MusicFSM>();
		volumeSetting = volumeControl.GetVolume();
		newVol = volumeSetting;
		dialogs = GameObject.Find("QuestDialogs").GetComponent<QuestAlert>();
		
		// Integer division centres the window; for example, a 1280x720 screen with a 500x300
		// window gives x 390, y 210.
		windowRect = new Rect( (Screen.width-windowWidth)/2, (Screen.height-windowHeight)/2, windowWidth, windowHeight);
		
		
		// The flags are stored as the "True"/"False" text that bool concatenation produces on
		// Close. For the FPS flag, any other stored text counts as off.
		var show = PlayerPrefs.GetString("Show FPS", "False");
		if( show == "True")
		  fpsCounter.enabled = true;
		else
		  fpsCounter.enabled = false;
		  
		show = PlayerPrefs.GetString("Show Tutorials", "True");
		if( show == "True")
		  dialogs.showTutorials = true;
		else
		  dialogs.showTutorials = false;
	}
	
	/// <summary>
	/// This must run before the window is opened, because WindowFunction reads playerControl for
	/// the steering range. When no scale is saved, the player's default is used.
	/// </summary>
	public void SetWolf(GameObject theWolf) {
	    this.playerControl = theWolf.GetComponent<PlayerControlState>();
		this.steerScale = PlayerPrefs.GetFloat("Steering Scale", playerControl.GetDefaultRotationScale());
		playerControl.SetRotationScale(steerScale);
	}
	
	
	/// <summary>
	/// Draws the game settings window
	/// </summary>
	public void OnGUI() {
		if(doGUIStuff) {
			GUI.skin = guiSkin;
	
			// Reassigning windowRect keeps a dragged position between frames. Focusing and raising
			// window 6 every frame keeps it above other windows.
			windowRect = GUI.Window(6, windowRect, WindowFunction, "Game Settings");
			
			GUI.FocusWindow(6);
			GUI.BringWindowToFront(6);
		}
	}
	
	/// <summary>
	/// windows function. 
	/// </summary>
	public void WindowFunction(int windowID) {
		if(windowID == 6) {
			// setting the quality setting
			GUILayout.Space(30);
			// The toolbar is seeded from the live quality level each frame, so a click is only a
			// request; the GUI.changed block below applies it.
			userQualitySetting = (QualityLevel)GUILayout.Toolbar((int)QualitySettings.currentLevel, qualityStrings);
			GUILayout.Space(buttonVSpace);
		
			// terrain draw distance
			GUILayout.Label("Terrain & Tree Draw Distance: " + Mathf.Round(Camera.main.farClipPlane) + "m");
			GUILayout.BeginHorizontal();
				GUILayout.Label("Near");
				// The range runs from 100 m to the Fantastic entry of 3000 m. Below, the chosen
				// value goes to both the camera far plane and the terrain tree distance.
				drawDist = GUILayout.HorizontalSlider(Camera.main.farClipPlane, 100.0f, drawDistances[(int)QualityLevel.Fantastic], GUILayout.Width(300));
				GUILayout.Label("Far");
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(buttonVSpace);
			
			// terrain decoration grass
			GUILayout.Label("Grass Draw Distance: " + Mathf.Round(theTerrain.detailObjectDistance) + "m");
			GUILayout.BeginHorizontal();
				GUILayout.Label("Near");
				// The range runs from 0 m to the Fantastic entry of 100 m.
				detailDist = GUILayout.HorizontalSlider(theTerrain.detailObjectDistance, 0.0f, detailDrawDistances[(int)QualityLevel.Fantastic], GUILayout.Width(300));
				GUILayout.Label("Far");
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(buttonVSpace);

			// music masterfader
			GUILayout.Label("Music Volume:");
			GUILayout.BeginHorizontal();
				GUILayout.Label("Off");
				newVol = GUILayout.HorizontalSlider(volumeSetting, 0, 1.0f, GUILayout.Width(300));
				GUILayout.Label("Full");
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(buttonVSpace);
			
			// steering sensitivity
			GUILayout.Label("Wolf Steering Speed Sensitivity (Mouse & Keys):");
			GUILayout.BeginHorizontal();
				GUILayout.Label("Slow");
				// The slider bounds come from the player. Moving the slider or pressing Reset
				// changes only the local value until Close.
				steerScale = GUILayout.HorizontalSlider(steerScale, playerControl.GetMinRotationScale(), playerControl.GetMaxRotationScale(), GUILayout.Width(300));
				GUILayout.Label("Fast");
				GUILayout.FlexibleSpace();
				if(GUILayout.Button("Reset", GUILayout.Width(60))) {
					steerScale = playerControl.GetDefaultRotationScale();
				}
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(buttonVSpace);
			
			// buttons to show/hde fps/hints
			GUILayout.BeginHorizontal();
			// One toggle drives both the counter component and its GUIText, so the readout hides
			// together with the counting.
			fpsCounter.enabled = fpsCounter.guiText.enabled = GUILayout.Toggle(fpsCounter.enabled, "Show Framerate", GUILayout.Height(mainMenu.buttonHeight));
			GUILayout.Space(40);
			dialogs.showTutorials = GUILayout.Toggle(dialogs.showTutorials, "Show Tutorials", GUILayout.Height(mainMenu.buttonHeight));
			GUILayout.Space(40);
			// The change is applied in the GUI.changed block, which also tells the options menu
			// when the HUD is shown again.
			newhideHUD = GUILayout.Toggle(hideHUD, "Hide HUD", GUILayout.Height(mainMenu.buttonHeight));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(buttonVSpace);
			
			//close window
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Close applies the steering scale, saves all settings and returns to the options
			// menu. The bool flags are saved as "True"/"False" strings, which Start compares
			// against.
			if(GUILayout.Button("Close", GUILayout.Height(mainMenu.buttonHeight), GUILayout.Width(60))) {
				playerControl.SetRotationScale(steerScale);
				PlayerPrefs.SetFloat("Steering Scale", steerScale);
				PlayerPrefs.SetFloat("Music Volume", volumeSetting);
				PlayerPrefs.SetString("Show FPS",  ""+fpsCounter.enabled);
				PlayerPrefs.SetString("Show Tutorials",  ""+dialogs.showTutorials);
				mainMenu.hintWasOn = dialogs.showTutorials;
				doGUIStuff = false;
				mainMenu.doGUIStuff = true;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(5);
			
			// Any control that changed this frame sets GUI.changed; each setting below is then
			// applied only if its value really differs.
			if(GUI.changed) {
				// hide HUD
				if(newhideHUD != hideHUD) {
					// Only showing the HUD again sets hudWasOn; hiding it leaves that flag alone.
					if(! newhideHUD) mainMenu.hudWasOn = true;
					hideHUD = newhideHUD;
				}
				
				// Do Music Volume
				if(newVol != volumeSetting) {
					volumeControl.SetVolume(newVol);
					volumeSetting = newVol;
				}
				
				// Do Draw Distance
				if(drawDist != Camera.main.farClipPlane) {
					// A slider value of 1200, for example, sets both the far plane and the tree
					// distance to 1200, which replaces the quality level's own tree distance.
					Camera.main.farClipPlane = drawDist;
					theTerrain.treeDistance = drawDist;
				}
				
				// Do detail distance
				if(detailDist != theTerrain.detailObjectDistance) {
					theTerrain.detailObjectDistance = detailDist;
				}
				
				// Changing the level re-runs SettingsByQualityLevel, which resets the draw and
				// grass distances to that level's values; for example, Good gives a 1500 m far
				// plane and 50 m grass.
				if(userQualitySetting != QualitySettings.currentLevel) {
					QualitySettings.currentLevel = userQualitySetting;
					SettingsByQualityLevel();
					// Fastest and Fast turn the grayscale effect off and the other levels turn it
					// on, but only while the scent camera is enabled.
					if (userQualitySetting == QualityLevel.Fastest ||
						userQualitySetting == QualityLevel.Fast) {
						// turn off shaders
						if(GameObject.Find("Scent Camera").GetComponent<Camera>().enabled) {
							Camera.main.GetComponent<GrayscaleEffect>().enabled = false;
						}
					} else {
						// turn on shaders
						if(GameObject.Find("Scent Camera").GetComponent<Camera>().enabled) {
							Camera.main.GetComponent<GrayscaleEffect>().enabled = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This function is called whenever the quality level changes and 
	/// cycles through settings appropriate to the current quality level.
	/// </summary>
	public void SettingsByQualityLevel() {
		// depending on the graphics settings, turn water off...
		Component[] waterArray = null;
		// Water is optional: without a "Water Features" object, waterArray stays null and the
		// water loops are skipped.
		if(GameObject.Find("Water Features"))
			waterArray = GameObject.Find("Water Features").GetComponentsInChildren(typeof(Water));
			
		// Each case copies one column of the arrays onto the camera and terrain, then sets the
		// water mode and whether grayscale is allowed. For example, Good gives a far plane of
		// 1500, trees 1500, billboards 50, cross-fade 10, grass 50, basemap 50 and pixel error 20.
		switch(QualitySettings.currentLevel) {
		  case QualityLevel.Fastest :
			// 500 m
  			Camera.main.farClipPlane = drawDistances[(int)QualityLevel.Fastest];
  			theTerrain.treeDistance = treeDrawDistances[(int)QualityLevel.Fastest];
  			theTerrain.treeBillboardDistance = treeBillboardDistances[(int)QualityLevel.Fastest];
  			theTerrain.treeCrossFadeLength = treeFadeLengths[(int)QualityLevel.Fastest];
  			theTerrain.detailObjectDistance = detailDrawDistances[(int)QualityLevel.Fastest];
  			theTerrain.basemapDistance = splatDrawDistances[(int)QualityLevel.Fastest];
  			theTerrain.heightmapMaximumLOD = 1; // probably need 1 for terrain + 1 more for water reflections
		    theTerrain.heightmapPixelError = pixelErrors[(int)QualityLevel.Fastest];
		    // Fastest and Fast both use simple water and mark the level as unable to use
		    // grayscale.
		    LevelData.setGrayscaleCapable(false);
			// turn off water
		    if(waterArray != null) {
				foreach(Water w in waterArray)
  					w.m_WaterMode = Water.WaterMode.Simple;
		    }
		    break;
		    
		  case QualityLevel.Fast :
			// 800 m
  			Camera.main.farClipPlane = drawDistances[(int)QualityLevel.Fast];
  			theTerrain.treeDistance = treeDrawDistances[(int)QualityLevel.Fast];
 	 		theTerrain.treeBillboardDistance = treeBillboardDistances[(int)QualityLevel.Fast];
  			theTerrain.treeCrossFadeLength = treeFadeLengths[(int)QualityLevel.Fast];
  			theTerrain.detailObjectDistance = detailDrawDistances[(int)QualityLevel.Fast];
  			theTerrain.basemapDistance = splatDrawDistances[(int)QualityLevel.Fast];
  			// Only Fastest limits the maximum heightmap LOD to 1; every other level uses 0.
  			theTerrain.heightmapMaximumLOD = 0;
		    theTerrain.heightmapPixelError = pixelErrors[(int)QualityLevel.Fast];
		    // turn off water
		    LevelData.setGrayscaleCapable(false);
		    if(waterArray != null) {
				foreach(Water w in waterArray)
  					w.m_WaterMode = Water.WaterMode.Simple;
		    }
		    break;

		  case QualityLevel.Simple :
			// 1000 m
  			Camera.main.farClipPlane = drawDistances[(int)QualityLevel.Simple];
  			theTerrain.treeDistance = treeDrawDistances[(int)QualityLevel.Simple];
 	 		theTerrain.treeBillboardDistance = treeBillboardDistances[(int)QualityLevel.Simple];
  			theTerrain.treeCrossFadeLength = treeFadeLengths[(int)QualityLevel.Simple];
  			theTerrain.detailObjectDistance = detailDrawDistances[(int)QualityLevel.Simple];
  			theTerrain.basemapDistance = splatDrawDistances[(int)QualityLevel.Simple];
  			theTerrain.heightmapMaximumLOD = 0;
		    theTerrain.heightmapPixelError = pixelErrors[(int)QualityLevel.Simple];
			// turn simple water on
		    if(waterArray != null) {
				foreach(Water w in waterArray)
  					w.m_WaterMode = Water.WaterMode.Reflective;
  			}
			// Simple and Good use reflective water and allow grayscale.
			LevelData.setGrayscaleCapable(true);
		    break;

		  case QualityLevel.Good :
			// 1500 m
  			Camera.main.farClipPlane = drawDistances[(int)QualityLevel.Good];
  			theTerrain.treeDistance = treeDrawDistances[(int)QualityLevel.Good];
 	 		theTerrain.treeBillboardDistance = treeBillboardDistances[(int)QualityLevel.Good];
  			theTerrain.treeCrossFadeLength = treeFadeLengths[(int)QualityLevel.Good];
  			theTerrain.detailObjectDistance = detailDrawDistances[(int)QualityLevel.Good];
  			theTerrain.basemapDistance = splatDrawDistances[(int)QualityLevel.Good];
  			theTerrain.heightmapMaximumLOD = 0;
		    theTerrain.heightmapPixelError = pixelErrors[(int)QualityLevel.Good];
			// turn simple water on
		    if(waterArray != null) {
				foreach(Water w in waterArray)
  					w.m_WaterMode = Water.WaterMode.Reflective;
  			}
			LevelData.setGrayscaleCapable(true);
		    break;

		  case QualityLevel.Beautiful :
			// 2000 m
  			Camera.main.farClipPlane = drawDistances[(int)QualityLevel.Beautiful];
  			theTerrain.treeDistance = treeDrawDistances[(int)QualityLevel.Beautiful];
 	 		theTerrain.treeBillboardDistance = treeBillboardDistances[(int)QualityLevel.Beautiful];
  			theTerrain.treeCrossFadeLength = treeFadeLengths[(int)QualityLevel.Beautiful];
  			theTerrain.detailObjectDistance = detailDrawDistances[(int)QualityLevel.Beautiful];
  			theTerrain.basemapDistance = splatDrawDistances[(int)QualityLevel.Beautiful];
  			theTerrain.heightmapMaximumLOD = 0;
		    theTerrain.heightmapPixelError = pixelErrors[(int)QualityLevel.Beautiful];
			// turn on complex water
		    if(waterArray != null) {
				foreach(Water w in waterArray)
  					w.m_WaterMode = Water.WaterMode.Refractive;
  			}
		    LevelData.setGrayscaleCapable(true);
		    break;
		    
		  case QualityLevel.Fantastic :
			// 3000 m
  			Camera.main.farClipPlane = drawDistances[(int)QualityLevel.Fantastic];
  			theTerrain.treeDistance = treeDrawDistances[(int)QualityLevel.Fantastic];
 	 		theTerrain.treeBillboardDistance = treeBillboardDistances[(int)QualityLevel.Fantastic];
  			theTerrain.treeCrossFadeLength = treeFadeLengths[(int)QualityLevel.Fantastic];
  			theTerrain.detailObjectDistance = detailDrawDistances[(int)QualityLevel.Fantastic];
  			theTerrain.basemapDistance = splatDrawDistances[(int)QualityLevel.Fantastic];
  			theTerrain.heightmapMaximumLOD = 0;
		    theTerrain.heightmapPixelError = pixelErrors[(int)QualityLevel.Fantastic];
			// turn on complex water
		    if(waterArray != null) {
				foreach(Water w in waterArray)
  					w.m_WaterMode = Water.WaterMode.Refractive;
  			}
		    LevelData.setGrayscaleCapable(true);
		    break;
		}
	}
}
