// Level 0: the main menu.
using UnityEngine;

public static class Level0
{
	public static void Build()
	{
		GUISkin skin = Scene.Skin("WolfQuest Skin");
		// The customizer's pelt colour comes from the pixels of its gray and tint slider ramps.
		skin.customStyles[1].normal.background = Scene.Ramp("grayramp", 100, Color.black, Color.white);
		skin.customStyles[8].normal.background = Scene.Ramp("tintramp", 100, new Color(1, 0.8f, 0.6f), new Color(0.75f, 0.85f, 1));
		TextAsset lexicon = Scene.Text("lexicon");
		TextAsset badWords = Scene.Text("badwords");

		// The menu camera drifts along its path; space stops and restarts it.
		GameObject cam = Scene.Make("Main Camera", new Vector3(0, 1.5f, -6));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Decoration(cam, "Menu Camera Drift");
		cam.AddComponent<OnSpaceDisableAnimation>();

		// The scenery behind the preview wolf sways; "1" stops and restarts it.
		GameObject scenery = Scene.Make("Menu Scenery", new Vector3(0, 0, 20));
		scenery.AddComponent<MeshRenderer>();
		Decoration(scenery, "Scenery Sway");
		scenery.AddComponent<OnKeyToggleAnimation>().theKey = "1";

		// The start menu and the multiplayer windows; the logo bobs.
		GameObject logo = Scene.Make("Logo", new Vector3(0, 3, 4));
		logo.AddComponent<MeshRenderer>();
		logo.AddComponent<OscillateYPos>();
		logo.AddComponent<Splash>().guiSkin = skin;
		logo.AddComponent<MultiplayerWindow>().guiSkin = skin;
		StartMultiplayerWindow start = logo.AddComponent<StartMultiplayerWindow>();
		start.guiSkin = skin;
		start.lexicon = lexicon;
		start.badWords = badWords;
		JoinMultiplayerWindow join = logo.AddComponent<JoinMultiplayerWindow>();
		join.guiSkin = skin;
		join.lexicon = lexicon;
		join.badWords = badWords;

		// The wolf customizer turns, rescales and recolours the preview wolf under it.
		GameObject customizer = Scene.Make("Customize Wolf", new Vector3(1.5f, 0, 0));
		CustomizeWolfWindow customize = customizer.AddComponent<CustomizeWolfWindow>();
		customize.guiSkin = skin;
		customize.sizeIcons = Scene.Textures("size_icon_", 3);
		Prefabs.WolfModel(customizer.transform);

		// Kept across levels (its own DontDestroyOnLoad): starts the games and spawns the player's wolf.
		GameObject network = Scene.Make("NetworkController");
		network.AddComponent<NetworkView>();
		NetworkController controller = network.AddComponent<NetworkController>();
		controller.wolfGhost = Prefabs.PlayerWolf;
		controller.wolfMate = Prefabs.Mate;
		controller.clientFailTimeout = 20;

		// The connection tester: the network status and "Retest connection".
		Scene.Make("Network Tester").AddComponent<NetworkTester>().doConnectionTester = true;

		// The theme plays from the menu on into the game (Splash keeps it, MusicFSM takes it over).
		GameObject theme = Scene.Make("Theme-Music");
		AudioSource music = theme.AddComponent<AudioSource>();
		music.clip = Scene.Clip("Theme-Music");
		music.loop = true;
		theme.AddComponent<MusicStateBase>();
		music.Play();										// play on awake

		QuestDialogs();
	}

	// A looping animation that plays by itself.
	static void Decoration(GameObject go, string clip)
	{
		Animation animation = go.AddComponent<Animation>();
		animation.clip = new AnimationClip { name = clip };
		animation.wrapMode = WrapMode.Loop;
	}

	// QuestDialogs with QuestAlert and its dialog texts; level 1 builds it too.
	public static QuestAlert QuestDialogs()
	{
		QuestAlert alert = Scene.Make("QuestDialogs").AddComponent<QuestAlert>();
		alert.guiSkin = Scene.Skin("WolfQuest Skin");
		alert.content = new DialogContent[]
		{
			Dialog("Find a Mate", "dialog_task", "Begin"),									// Task: the opening dialog without a mate
			Dialog("A New Waypoint", "dialog_waypoint", "OK"),								// Waypoint
			Dialog("Use Your Compass", "dialog_usecompass", "OK"),							// UseCompass
			Dialog("Welcome to the Pack", "dialog_multiplayer_welcome", "Let's Go"),		// MultiplayerWelcome
			Dialog("Loading...", "dialog_loading", ""),										// Loading: an alert, no button
			Dialog("Connection Failed", "dialog_connection_failed", "Back to Menu"),		// ConnectionFailed
			Dialog("Wolf Territory", "dialog_territory_tutorial", "OK"),					// TerritoryTutorial
			Dialog("Elk Hunt", "dialog_elkhunt_tutorial", "OK"),							// ElkHuntTutorial
		};
		return alert;
	}

	static DialogContent Dialog(string heading, string body, string button)
	{
		return new DialogContent { headingText = heading, bodyText = Scene.Text(body), buttonText = button };
	}
}
