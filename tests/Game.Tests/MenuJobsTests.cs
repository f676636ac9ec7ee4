// Menus, HUD, saves and helpers (J1, J2, J28-J37): each job from the start menu or the wild, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuJobsTests : GameTest
{
	/// <summary>
	/// FindObjectOfType returns null when no such object exists, and casting null passes, so a
	/// missing object shows up as null rather than as a cast error.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
	// A click is taken in the next frame and shows in the one after; typing likewise.
	static void Click(string label) { Run("click " + label); Frames(1); }
	static void Type(string text) { Run("type " + text); Frames(1); }

	// The start menu, then the customizer with the given choices, then "Play Game".
	static void Customize(params string[] commands)
	{
		OpenMenu();
		Click("Single Player");
		foreach (string command in commands) Run(command);
		Frames(1);
		// The play button carries one of two labels, so whichever one is on screen is clicked.
		Run(Screen().Contains("Button: Save Wolf & Play Game") ? "click Save Wolf & Play Game" : "click Play Game");
		// Three frames pass before callers read WolfWalker.singleton in the wild.
		Frames(3);
	}

	// Options, Save Game under a name, Resume.
	static void Save(string name)
	{
		Run("press Options");
		Click("Save Game");
		// Eight backspaces clear the name field, which holds at most eight characters (see
		// WolfNamesAreFiltered).
		Run("press backspace 8");
		Run("type " + name);
		Click("Save");
		Click("Resume Game");
	}

	string UseSaveFolder()
	{
		// The trailing separator is needed because callers build file paths by plain
		// concatenation, as in folder + "den.wolfquest".
		LoadSaveGame.savePath = prefsDir + Path.DirectorySeparatorChar;
		Directory.CreateDirectory(prefsDir);
		return LoadSaveGame.savePath;
	}

	// J1: the start menu with its decorations; single player and multiplayer open the customizer, "Go Back" returns.
	[Theory]
	[InlineData("Single Player", false, "Play Game")]
	[InlineData("Multiplayer", true, "Join Game")]
	public void StartMenuOpensTheCustomizer(string choice, bool multiplayer, string play)
	{
		OpenMenu();
		Assert.Contains("[Window] WolfQuest", Screen());
		// The logo height is taken before any choice, so the later check can prove the logo moved
		// when the customizer opened.
		float logoY = GameObject.Find("Logo").transform.position.y;
		Run("press 1");
		Run("press space");
		// After the two key presses, both the scenery and the camera animations must be off.
		Assert.False(GameObject.Find("Menu Scenery").animation.enabled);
		Assert.False(Camera.main.animation.enabled);
		Click(choice);
		Assert.Equal(multiplayer, Find<CustomizeWolfWindow>().isMultiplayer);
		Assert.Contains("Button: " + play, Screen());
		Assert.NotEqual(logoY, GameObject.Find("Logo").transform.position.y);
		Click("Go Back");
		// Going back must both restore the start menu and close the customizer.
		Assert.Contains("Button: Single Player", Screen());
		Assert.DoesNotContain("Customize Your Wolf", Screen());
	}

	// J2 (and issue 8): the preview wolf takes the pelt, colour, sex and size as they are chosen; "Play Game" brings a
	// wolf with the customised name, pelt, colour, sex and size into level 1.
	[Fact]
	public void CustomisedWolfPlaysInTheWild()
	{
		OpenMenu();
		Click("Single Player");
		Run("press backspace 8");
		Type("Luna");
		Click("pelt_2");
		Click("Female");
		Run("slide 3 0.3");
		Run("slide 1 80");
		// Run does not wait a frame, so one frame lets the sliders reach the preview before it is
		// measured.
		Frames(1);
		Transform preview = GameObject.Find("Customize Wolf").transform;
		WolfPelts previewPelt = preview.GetComponentInChildren<WolfPelts>();
		Color pelt = previewPelt.peltColor;
		Assert.Equal(0.86f, preview.localScale.x, 3);								// weaker (0.3) and female: smaller
		Assert.Equal(2, previewPelt.peltIndex);
		Assert.NotEqual(Color.grey, pelt);

		Click("Save Wolf & Play Game");
		// Click already gave one frame; two more are needed before the wild scene is read.
		Frames(2);
		WolfWalker wolf = WolfWalker.singleton;
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("Luna", wolf.GetName());
		Assert.Contains("Label: Luna", Screen());
		Assert.Equal(Sex.Female, wolf.GetComponent<Physiology>().sex);
		WolfPelts wolfPelt = wolf.GetComponentInChildren<WolfPelts>();
		Assert.Equal(2, wolfPelt.peltIndex);
		Assert.Equal(pelt.r, wolfPelt.peltColor.r, 3);
		// The scale is on the child "Wolf", not on the walker's own transform.
		Assert.Equal(0.86f, wolf.transform.Find("Wolf").localScale.x, 3);
		AssertNoErrors();
	}

	// Names: a bad word gives no name, the field takes eight characters.
	[Theory]
	[InlineData("Dumbo", "*NONAME*")]
	[InlineData("Greywolfie", "Greywolf")]
	public void WolfNamesAreFiltered(string typed, string name)
	{
		Customize("press backspace 8", "type " + typed);
		// The filtered name must agree in the stored preference and on the wolf in the wild.
		Assert.Equal(name, PlayerPrefs.GetString("Wolf Name"));
		Assert.Equal(name, WolfWalker.singleton.GetName());
	}

	// Dragging one bonus up takes from the others: the three stay at 1.5. A jump past the budget (the slider's end at
	// once) is caught in the wild: that wolf gets no bonus at all.
	[Fact]
	public void StatBonusesStayInsideTheBudget()
	{
		// Jumping slider 5 straight to its end puts the three bonuses over 1.5. The wild then
		// applies none, so gallopSpeed stays at 8.
		Customize("slide 3 0.9", "slide 5 1");
		Assert.True(PlayerPrefs.GetFloat("Wolf Strength") + PlayerPrefs.GetFloat("Wolf Stamina") + PlayerPrefs.GetFloat("Wolf Speed") > 1.5f);
		Assert.Equal(8, WolfWalker.singleton.gallopSpeed);

		// The second customizing starts from a fresh engine, so nothing from the first run carries
		// over.
		Engine.Reset();
		// Speed rises in steps of 0.1 so that each drag stays inside the budget. Raising slider 3
		// then takes from the other two.
		Customize("click Reset Bonus", "slide 5 0.6", "slide 5 0.7", "slide 5 0.8", "slide 5 0.9", "slide 5 1", "slide 3 0.9");
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("Wolf Strength"), 3);
		Assert.Equal(1.5f, PlayerPrefs.GetFloat("Wolf Strength") + PlayerPrefs.GetFloat("Wolf Stamina") + PlayerPrefs.GetFloat("Wolf Speed"), 3);
		// Speed keeps part of its bonus, so gallop stays above the unbonused 8.
		Assert.True(WolfWalker.singleton.gallopSpeed > 8);
	}

	// J28: Options pauses the game and takes the controls and the HUD; Player Stats shows the counts; Resume restores.
	[Fact]
	public void OptionsPausesAndPlayerStatsShowTheCounts()
	{
		WolfWalker wolf = StartSinglePlayer();
		GameObject hud = GameObject.Find("UI Camera");
		// The counts are set directly so the stats window has known figures to show.
		MissionFSM.main.GetPlayerStats().haresKilled = 2;
		MissionFSM.main.SetExperience(35);
		Run("press Options");
		Assert.Equal(0, Time.timeScale);
		Assert.False(wolf.enabled);
		Assert.False(hud.active);
		Click("Player Stats");
		// Label and value are matched together with the newline, so the 2 must belong to "Hares
		// killed".
		Assert.Contains("Label: Hares killed\n  Label: 2\n", Screen());
		Assert.Contains("Label: Experience\n  Label: 35\n", Screen());
		Click("Close");
		Click("Resume Game");
		// Resume must undo all three: time scale, controls and HUD.
		Assert.Equal(1, Time.timeScale);
		Assert.True(wolf.enabled);
		Assert.True(hud.active);
		AssertNoErrors();
	}

	// Pause and resume: Options pressed while the save list is open leaves the menu as it was, the hint comes back on resume.
	[Fact]
	public void OptionsOverTheSaveListResumesCleanly()
	{
		StartSinglePlayer();
		Run("press Options");
		Click("Save Game");
		// A second Options press over the save window must leave that window open.
		Run("press Options");
		Assert.Contains("[Window] Save Game", Screen());
		Click("Cancel");
		Click("Resume Game");
		// No window flag may stay set after resuming, or the hint would not come back.
		Assert.False(WindowManager.otherIsOpen);
		Assert.Contains("Press \"?\"", Screen());
	}

	// J29 and its rule: the settings take effect at once, are stored, and apply again in a new game.
	[Fact]
	public void GameSettingsAreAppliedAndKept()
	{
		StartSinglePlayer();
		GameObject hud = GameObject.Find("UI Camera");
		Run("press Options");
		Click("Game Settings");
		Click("Fast");
		// The preset's values hold after Click's single frame, with no further wait.
		Assert.Equal(800, Camera.main.farClipPlane);
		Assert.Equal(10, Find<Terrain>().detailObjectDistance);
		Assert.Equal(Water.WaterMode.Simple, Find<Water>().m_WaterMode);
		Assert.False(LevelData.getGrayscaleCapable());
		Run("slide 1 2000");
		// A slider moved after the preset overrides that one value of it.
		Assert.Equal(2000, Camera.main.farClipPlane);
		Run("slide 3 0.2");
		Run("slide 4 80");
		Click("Show Framerate");
		Click("Hide HUD");
		Click("Show Tutorials");
		Click("Close");
		Click("Resume Game");
		Assert.Equal(0.2f, Find<MusicFSM>().GetVolume(), 3);
		Assert.Equal(80, WolfWalker.singleton.GetComponent<PlayerControlState>().rotationScale);
		Assert.False(hud.active);
		// The setting is stored as the string "True", not as a number.
		Assert.Equal("True", PlayerPrefs.GetString("Show FPS"));

		Run("press Options");
		Click("New Game");
		// The start menu needs two frames before its buttons answer.
		Frames(2);
		Click("Single Player");
		Click("Play Game");
		Frames(3);
		// The new game must read every setting back from the stored preferences.
		Assert.Equal(80, WolfWalker.singleton.GetComponent<PlayerControlState>().rotationScale);
		Assert.True(Find<FPSCounterAveraged>().enabled);
		Assert.False(Find<QuestAlert>().showTutorials);
		Assert.Equal(0.2f, Find<MusicFSM>().GetVolume(), 3);

		Frames(30);
		// The figure is matched together with its newline, so only that whole line counts.
		string figure = "GUIText: " + Find<FPSCounterAveraged>().guiText.text + System.Environment.NewLine;
		Assert.Contains(figure, Screen());
		Run("press Options");
		Click("Game Settings");
		Click("Show Framerate");							// off: its figure goes with it
		Assert.DoesNotContain(figure, Screen());
		AssertNoErrors();
	}

	// J30: the keyboard legend, its help text and back, the compass hint after 90 s, the credits, and the quit window.
	[Fact]
	public void HelpCreditsAndQuit()
	{
		StartSinglePlayer();
		Run("press Help");
		Assert.Contains("[Window] Basic Keyboard Controls", Screen());
		Click("More Help");
		Assert.Contains("[Window] Controls & Interface Help", Screen());
		Click("Close");
		// Closing the longer help returns to the legend; a second Close removes the legend and
		// brings the hint back.
		Assert.Contains("[Window] Basic Keyboard Controls", Screen());
		Click("Close");
		Assert.Contains("Press \"?\"", Screen());

		KeyboardLegendWindow legend = Find<KeyboardLegendWindow>();					// the compass hint, after 1 s instead of 90
		// Stopping the running wait first keeps it from showing a second hint later.
		legend.StopAllCoroutines();
		legend.compassHintDelay = 1;
		legend.StartCoroutine(legend.ShowCompassHint());
		// At 30 frames a second, 31 frames pass just over the 1 s delay.
		Frames(31);
		Assert.Contains("Label: Use Your Compass", Screen());
		Click("OK");

		Run("press Options");
		Click("Credits");
		Assert.Contains("[Window] WolfQuest Credits", Screen());
		Click("Close");
		Click("Quit Game");
		Click("Keep Playing");
		Assert.DoesNotContain("[Window] Quit Game", Screen());
		Click("Quit Game");
		Click("Go To Web Site");
		// The web site choice shows up only as a call to Application.OpenURL in the log.
		Assert.Contains("Application.OpenURL", log.ToString());
		Click("Quit Game");
		Assert.True(Engine.QuitRequested);
	}

	// J31: a named save holds the wolf, its stats and experience, its mate and the carcasses; Load lists the saves newest
	// first, does nothing with none chosen, and restores the one chosen.
	[Fact]
	public void SaveAndLoadRoundTrip()
	{
		PlayerPrefs.SetString("Wolf Name", "Swift");
		PlayerPrefs.SetFloat("Wolf Speed", 1);
		PlayerPrefs.SetFloat("Wolf Stamina", 0);
		WolfWalker wolf = StartSinglePlayer();
		string folder = UseSaveFolder();
		float gallop = wolf.gallopSpeed;
		wolf.transform.position = new Vector3(1100, 0, 900);
		MissionFSM.main.GetPlayerStats().cowElkKilled = 3;
		MissionFSM.main.SetExperience(120);
		// A fresh mate instance is set inactive and given a name that the load must bring back.
		Physiology stranger = ((GameObject)UnityEngine.Object.Instantiate(Prefabs.Mate)).GetComponent<Physiology>();
		stranger.gameObject.active = false;
		stranger.creatureName = "Rosa";
		wolf.SetMate(stranger);
		MissionFSM.main.PlaceCarcass(new Vector3(1020, 0, 1010), 40);
		Find<NPCPackDefinition>().packMembers[1] = null;						// a pack with an empty slot saves its others
		Frames(1);
		Save("den");
		// Back-dating den by five minutes makes the list order rest on write time, even when both
		// saves land in the same second.
		File.SetLastWriteTime(folder + "den.wolfquest", DateTime.Now.AddMinutes(-5));
		// The wolf is moved before the second save, so loading den must prove it restores 1100, 0,
		// 900.
		wolf.transform.position = new Vector3(1000, 0, 1000);
		Save("later");

		Run("press Options");
		Click("Load Game");
		string list = Screen();
		Assert.True(list.IndexOf("Button: later") < list.IndexOf("Button: den"));
		Click("Load");															// none chosen: nothing happens
		Assert.Contains("[Window] Load Game", Screen());
		Click("den");
		Click("Load");
		Frames(5);
		// Loading replaces the walker, so the singleton is read again.
		wolf = WolfWalker.singleton;
		Assert.Equal(new Vector3(1100, 0, 900), wolf.transform.position);
		Assert.Equal(3, MissionFSM.main.GetPlayerStats().cowElkKilled);
		Assert.Equal(120, MissionFSM.main.GetExperience());
		Assert.Equal("Swift", wolf.GetName());
		Assert.Equal("Rosa", wolf.mate.GetComponent<Physiology>().creatureName);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(Carcass)), c => ((Carcass)c).foodPoints == 40);
		Assert.Equal(gallop, wolf.gallopSpeed);										// the speed bonus once, not twice
		AssertNoErrors();
	}

	// J32: the opening dialog goes with Enter and tells its listeners (the keyboard legend opens); a dialog goes with its
	// button; tutorials stay away when turned off; the message feed keeps the last five lines for eight seconds.
	[Fact]
	public void DialogsAndMessages()
	{
		OpenMenu();
		Click("Single Player");
		Click("Play Game");
		Frames(5);
		Run("press space");
		// After space, 30 frames give the opening dialog time to appear.
		Frames(30);
		Assert.Contains("Label: Find a Mate", Screen());
		Run("press return");
		Frames(1);
		Assert.DoesNotContain("Find a Mate", Screen());
		Assert.Contains("[Window] Basic Keyboard Controls", Screen());
		Click("Close");

		QuestAlert alert = Find<QuestAlert>();
		// The dialog list is passed as its int value.
		alert.ShowDialog((int)QuestAlert.DialogueList.Waypoint);
		Frames(1);
		Click("OK");
		Assert.False(alert.doGUIStuff);
		Assert.Contains("[Window] Basic Keyboard Controls", Screen());
		Click("Close");
		alert.showTutorials = false;
		alert.ShowTutorial((int)QuestAlert.DialogueList.UseCompass);
		Frames(1);
		Assert.DoesNotContain("Use Your Compass", Screen());

		// Six posts go to a feed that keeps five, so "news 1" must be gone.
		for (int i = 1; i <= 6; i++) Messenger.Post("news " + i);
		Frames(1);
		Assert.Contains("GUIText: news 2 / news 3 / news 4 / news 5 / news 6 /", Screen());
		// At 30 frames a second, 50 frames are about 1.67 s; at five times speed that is about 8.3
		// s of game time, just past the eight seconds.
		Time.timeScale = 5;
		Frames(50);
		Assert.DoesNotContain("news", Screen());
		AssertNoErrors();
	}

	// J33: a landmark per fixed mission with its icon, the dial turns with the wolf and each picture on it lies on its
	// mission's (or the mate's) bearing from the heading the dial shows, as the compass camera sees it; the active
	// mission's icon, the mate's heart seen by its own camera below the compass camera.
	[Fact]
	public void CompassShowsMissionsAndTheMate()
	{
		WolfWalker wolf = StartSinglePlayer();
		CompassController compass = CompassController.main;
		GameObject[] missions = Find<Missions>().fixedMissions;
		Transform dial = CompassRotate.main.transform;
		List<Transform> landmarks = new List<Transform>();
		// Landmarks are children of the dial and are paired by index with fixedMissions, so both
		// must keep the same order.
		foreach (Transform t in dial) if (t.name.StartsWith("Compass Landmark")) landmarks.Add(t);
		Assert.True(missions.Length > 0);
		Assert.Equal(missions.Length, landmarks.Count);
		// The icon's angle on screen is measured clockwise from up with Atan2(x, y). The world
		// bearing is measured clockwise from +z with Atan2(x, z), less the dial's yaw. For
		// example, a target at 90° with the dial at 30° should sit at 60°. DeltaAngle gives the
		// signed gap.
		Func<Transform, Transform, float> offBearing = (icon, target) =>
		{
			Camera cam = compass.compassCam;
			Vector3 onDial = cam.WorldToScreenPoint(icon.GetComponentInChildren<Renderer>().transform.position) - cam.WorldToScreenPoint(dial.position);
			Vector3 bearing = target.position - wolf.transform.position;
			// An icon within 5 pixels of the centre has no usable angle.
			Assert.True(onDial.magnitude > 5);
			return Mathf.DeltaAngle(Mathf.Atan2(onDial.x, onDial.y) * Mathf.Rad2Deg, Mathf.Atan2(bearing.x, bearing.z) * Mathf.Rad2Deg - dial.eulerAngles.y);
		};

		// Turning first makes the dial's yaw non-zero, so leaving out that yaw would fail the
		// check.
		Run("axis Horizontal 1 15");
		Frames(5);
		Assert.NotEqual(0, dial.eulerAngles.y, 0);
		Assert.InRange(Mathf.DeltaAngle(wolf.transform.Find("CompassDirection").eulerAngles.y, dial.eulerAngles.y), -3, 3);
		for (int i = 0; i < missions.Length; i++) Assert.InRange(offBearing(landmarks[i], missions[i].transform), -1, 1);

		MissionZone zone = missions[0].GetComponentInChildren<MissionZone>();
		compass.SetActiveMissionIcon(missions[0]);
		Assert.True(compass.activeMissionIcon.enabled);
		// The texture must be the very object the mission type maps to.
		Assert.Same(compass.getIconTextureFromMissionType(zone.myMissionType), compass.activeMissionIcon.texture);
		compass.HideActiveMissionIcon(missions[0]);
		Assert.False(compass.activeMissionIcon.enabled);

		Transform mate = GameObject.Find("NPC Follower").transform;
		compass.RegisterMate(mate);
		Assert.True(compass.mateLocatorCam.enabled);
		// The heart is created on registering and is placed a frame later.
		Frames(1);
		Assert.InRange(offBearing(GameObject.Find("Compass Heart(Clone)").transform, mate), -1, 1);
		// In viewport terms the mate camera sits wholly below the compass camera; 0.001 absorbs
		// float error.
		Assert.True(compass.mateLocatorCam.rect.yMax <= compass.compassCam.rect.yMin + 0.001f);
		Assert.True(compass.mateLocatorCam.rect.height > 0);
		AssertNoErrors();
	}

	// J34: the adaptive physics step and the frame rate readouts; the terrain's lightmap; the sun's colour and direction by
	// the time of day, and the date shown; the game clock.
	[Fact]
	public void DaylightClocksAndReadouts()
	{
		StartSinglePlayer();
		ModifiableTimestep step = Find<ModifiableTimestep>();
		Assert.Equal(step.minimumFixedTimestep, Time.fixedDeltaTime);					// 30 frames a second beat the target of 25
		Assert.StartsWith("30.00 / ", step.guiText.text);
		FPSCounterAveraged fps = Find<FPSCounterAveraged>();
		fps.enabled = true;
		// Twenty frames give the averaging counter a full figure.
		Frames(20);
		Assert.Equal("30.00", fps.guiText.text);
		LightmapManager lightmap = Find<LightmapManager>();
		Assert.Same(lightmap.lightmaps[0], lightmap.terrain.lightmap);

		DaylightSimulator day = Find<DaylightSimulator>();
		day.overrideTimeOfDay = 12 * 3600;
		Time.timeScale = 5;
		// At 30 frames a second, 30 frames at five times speed are 5 s of game time: one check.
		Frames(30);																	// it looks at the time every 5 s
		Time.timeScale = 1;
		Assert.Equal(day.dayColor, day.sunLight.color);
		Assert.True(day.sunLight.transform.forward.z > 0.5f);							// at noon the sun is in the south
		day.overrideTimeOfDay = 0;
		// UpdateLight is called directly, so midnight applies without waiting for the next check.
		day.UpdateLight();
		Assert.Equal(day.nightColor, day.sunLight.color);
		// "f" is the full date with short time.
		Assert.Equal(day.date.ToString("f"), GameObject.Find("Date Display").guiText.text);

		Run("press 3");
		Assert.InRange(GameTime.time, 50000, 50500);
		AssertNoErrors();
	}

	// J35: each typed phrase acts and is acknowledged.
	[Fact]
	public void CheatPhrasesAct()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology self = wolf.GetComponent<Physiology>();
		// Health is lowered first so that the restore shows.
		self.health = 10;
		Type("i feel better");
		Assert.Equal(self.maxHealth, self.health);
		Type("half");
		Assert.Equal(self.maxHealth / 2, self.health, 1);
		Assert.Equal(self.maxEnergy / 2, self.energy, 1);
		Type("run forrest run");
		Assert.Equal(self.maxEnergy, self.energy, 1);
		Type("muzak");
		Assert.True(GameObject.Find("Cheats").audio.isPlaying);
		// The herd's components are taken before the cheat, so the same animals are checked after
		// it.
		Component[] herd = LevelData.getPreyHerds()[0].GetComponentsInChildren(typeof(Physiology));
		Type("serial killer");
		Assert.Contains(herd, p => ((Physiology)p).health <= 0);
		Assert.Contains("cheat \"serial killer\" accepted!", Screen());
		Type("make it so");
		Assert.Equal(50, Time.timeScale);
		Frames(60);										// the culled elk's brain switches no more
		AssertNoErrors();
	}

	// J36: the 3D compass button answers its key, and (the cursor unlocked with ",") the hover and the click: sound,
	// colour, message, toggle. The prey panel slides away with no target, back with one, and drags. The grayscale
	// test screen toggles the effect.
	[Fact]
	public void GuiButtonsPanelsAndTestScreen()
	{
		StartSinglePlayer();
		CompassController compass = CompassController.main;
		GUIButton button = GameObject.Find("Compass Button").GetComponent<GUIButton>();
		Run("press k");
		Assert.Equal(Camera.main.depth + 10, compass.compassCam.depth);
		Assert.Contains("Compass Button plays click", log.ToString());
		// The compass cameras are sent back here so the click at 473 has to bring them forward
		// again.
		compass.SendCompassCamsBack();

		GameObject panel = GameObject.Find("PreyData");
		Assert.Equal(1.13f, panel.transform.position.y, 2);							// no target: out of sight
		Run("press ,");
		// Giving the cursor an action zone gives the panel a target; it slides in over 20 frames.
		Cursor3D.singleton.activeActionZone = Find<ActionZone>();
		Frames(20);
		Assert.Equal(0.93f, panel.transform.position.y, 2);
		Run("mouse 0 330");															// onto its life bar
		Input.Press("mouse 0", 3);
		Frames(1);
		Run("mouse 51 0");
		Frames(2);
		Assert.Equal(0.55f, panel.transform.position.x, 2);

		// As a toggle, the click leaves the button down, so the on colour stays after the cursor
		// leaves.
		button.isToggle = true;
		Run("mouse 359 -176");
		Assert.True(button.hovering);
		Assert.Equal(button.activeColor, button.renderer.material.color);
		Assert.Contains("Compass Button plays pop4", log.ToString());
		Run("press mouse 0");
		Assert.Equal(Camera.main.depth + 10, compass.compassCam.depth);
		Assert.True(button.toggleDown);
		Run("mouse -300 0");
		Assert.False(button.hovering);
		Assert.Equal(button.toggleOnColor, button.renderer.material.color);

		Run("press g");
		Frames(1);
		Click("GrayScale Toggle 2");
		Assert.True(Camera.main.GetComponent<GrayscaleEffect>().enabled);
		Assert.Contains("Label: Grayscale is on? True", Screen());
		Run("press g");
		Frames(1);
		// A second g closes the test screen and its buttons.
		Assert.DoesNotContain("GrayScale Toggle", Screen());
	}

	// J37: the elk's neck turns its head toward the camera, its ragdoll is held still, a hoof notes its lowest step, the
	// follower trots with the keys, the test cube swings, "c" turns the view, and a dead elk loses its collider.
	[Fact]
	public void SmallSceneHelpers()
	{
		StartSinglePlayer();
		GameObject elk = GameObject.Find("Crowd Herd").GetComponentInChildren<Physiology>().gameObject;
		Transform head = elk.GetComponentInChildren<IK>().transform;
		// The direction is taken from the neck (the head's parent), not from the head.
		Vector3 toCamera = GameObject.Find("Cameras").transform.position - head.parent.position;
		// the neck turns toward the camera behind, as far as its length (0.6) allows at 30 degrees a unit
		Assert.Equal(Vector3.Angle(head.parent.parent.forward, toCamera) - 0.6f * 30, Vector3.Angle(head.parent.forward, toCamera), 1);
		Assert.True(elk.transform.Find("Model/Neck").rigidbody.isKinematic);
		Footfalls hoof = elk.GetComponentInChildren<Footfalls>();
		hoof.transform.localPosition -= new Vector3(0, 0.2f, 0);						// the step goes down
		Frames(1);
		Assert.Equal(-0.2f, hoof.lowestX, 2);

		Transform follower = GameObject.Find("NPC Follower").transform;
		Vector3 start = follower.position;
		Run("axis Vertical 1 30");
		Assert.True(Vector3.Distance(start, follower.position) > 2);
		// Move Cube follows sin(Time.time) on x.
		Assert.Equal(Mathf.Sin(Time.time), GameObject.Find("Move Cube").transform.position.x, 2);

		Vector3 view = Camera.main.transform.forward;
		Run("press c");
		Assert.InRange(Vector3.Angle(view, Camera.main.transform.forward), 80, 100);
		view = Camera.main.transform.forward;
		Run("press c");													// a quarter turn each time
		// The second turn must be exactly a quarter, to the degree.
		Assert.Equal(90, Vector3.Angle(view, Camera.main.transform.forward), 0);

		elk.GetComponent<Physiology>().Kill();
		// Destroy takes effect at the end of a frame, so the collider is checked two frames later.
		Frames(2);
		Assert.Null(elk.GetComponent<Collider>());
	}
}
