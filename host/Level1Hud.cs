// Level 1, the HUD and the menus: meters, compass, cursors, prey panel, messages, scent, chat and cheats,
// the options menu with its windows, the world map, the rally and the quest dialogs.
using UnityEngine;

public static partial class Level1
{
	static void Hud()
	{
		Scene.Make("Wolf Displays").AddComponent<WolfMeters>();
		Compass();
		Cursors();
		Prey();

		GameObject messages = Scene.Make("Messenger", new Vector3(0.02f, 0.35f, 0));
		messages.AddComponent<GUIText>();
		messages.AddComponent<Messenger>();

		Scene.Make(" Scent Controller").AddComponent<ScentController>();

		GameObject chatObject = Scene.Make("Chat Window");
		chatObject.AddComponent<NetworkView>();
		chatObject.AddComponent<AudioSource>();
		ChatWindow chat = chatObject.AddComponent<ChatWindow>();
		chat.guiSkin = skin;
		chat.lexicon = Scene.Text("lexicon");
		chat.endings = new string[] { "s", "es", "ed", "ing", "er", "ly", "'s" };
		chat.sendSound = Scene.Clip("Chat Pop");

		GameObject cheats = Scene.Make("Cheats");
		AudioSource muzak = cheats.AddComponent<AudioSource>();
		muzak.clip = Scene.Clip("Muzak");
		muzak.loop = true;
		cheats.AddComponent<Cheats>().myAudio = muzak;

		chat.mainMenu = Options();

		// The full-screen map, seen through its own camera while it is open.
		GameObject map = Scene.Make("Map Plane", spawn);
		GameObject mapCam = Scene.Make("Map Camera", map.transform, new Vector3(0, 1200, 0));
		mapCam.transform.rotation = Quaternion.Euler(90, 0, 0);
		mapCam.AddComponent<Camera>().farClipPlane = 1500;
		mapCam.active = false;
		map.AddComponent<WorldMap>().mapCam = mapCam;

		Scene.Make("RallyManager").AddComponent<Rally>();
		Level0.QuestDialogs();
	}

	// The compass: its overlay and active-mission icon on the screen, and two still cameras that look up at the turning
	// dial below the world, where the mission landmarks and the mate's heart sit; seen from below, the bearings that
	// CompassController mirrors east to west come out right, heading up.
	static void Compass()
	{
		GameObject unit = compassUnit = Scene.Make("CompassUnit", new Vector3(0.9f, 0.82f, 0));
		GUITexture overlay = ScreenTexture("Compass Overlay", unit.transform, new Rect(-64, -64, 128, 128));
		GUITexture iconBG = ScreenTexture("Active Mission Background", unit.transform, new Rect(-90, -100, 40, 40));
		GUITexture icon = ScreenTexture("Active Mission Icon", unit.transform, new Rect(-86, -96, 32, 32));

		GameObject dial = Scene.Make("Compass Dial", unit.transform, new Vector3(0, -2000, 0));
		dial.AddComponent<CompassRotate>();
		Camera compassCam = Scene.Make("Compass Camera", unit.transform, new Vector3(0, -2005, 0)).AddComponent<Camera>();
		compassCam.transform.rotation = Quaternion.Euler(-90, 180, 0);
		compassCam.depth = 20;
		Camera mateCam = Scene.Make("Mate Locator Camera", unit.transform, new Vector3(0, -2005, 0)).AddComponent<Camera>();
		mateCam.transform.rotation = Quaternion.Euler(-90, 180, 0);
		mateCam.depth = 19;
		mateCam.enabled = false;											// on once there is a mate

		CompassController compass = unit.AddComponent<CompassController>();
		compass.iconTextures = new Texture2D[] { Scene.Texture("icon_mission"), Scene.Texture("icon_elk_hunt"), Scene.Texture("icon_territory") };
		compass.landmarkPrefab = Prefabs.CompassLandmark;
		compass.mateIconPrefab = Prefabs.CompassMateIcon;
		compass.compassOverlay = overlay;
		compass.iconBG = iconBG;
		compass.activeMissionIcon = icon;
		compass.compassCam = compassCam;
		compass.mateLocatorCam = mateCam;

		// A 3D HUD button beside the compass ("k"): brings the compass cameras back in front.
		GameObject button = Scene.Make("Compass Button", unit.transform, new Vector3(0, -0.12f, 0));
		button.AddComponent<TextMesh>().text = "Compass";
		button.AddComponent<MeshRenderer>();
		button.transform.localScale = new Vector3(0, 0, 1);					// on the screen: the mouse finds it by its picture
		GUITexture face = button.AddComponent<GUITexture>();
		face.texture = Scene.Texture("Compass Button");
		face.pixelInset = new Rect(-32, -8, 64, 16);
		GUIButton guiButton = button.AddComponent<GUIButton>();
		guiButton.keyEquivalent = "k";
		guiButton.messageReceiver = unit;
		guiButton.messageString = "BringCompassCamsForward";
	}

	// A picture on the screen: the object sits at its viewport position, the inset gives its pixel size.
	static GUITexture ScreenTexture(string name, Transform parent, Rect inset)
	{
		GameObject go = Scene.Make(name, parent);
		go.transform.localScale = new Vector3(0, 0, 1);
		GUITexture texture = go.AddComponent<GUITexture>();
		texture.texture = Scene.Texture(name);
		texture.pixelInset = inset;
		return texture;
	}

	// The 2D cursor the mouse moves, and the 3D reticle on the creature or zone under it.
	static void Cursors()
	{
		GameObject cursor2D = Scene.Make("Cursor 2D", new Vector3(0.5f, 0.5f, 0));
		cursor2D.transform.localScale = new Vector3(0, 0, 1);
		GUITexture pointer = cursor2D.AddComponent<GUITexture>();
		pointer.pixelInset = new Rect(-16, -16, 32, 32);
		pointer.enabled = false;
		cursor2D.AddComponent<Cursor2D>().cursor = pointer;

		GameObject cursor3D = Scene.Make(" Cursor 3D", spawn);
		cursor3D.AddComponent<MeshRenderer>();
		cursor3D.AddComponent<Cursor3D>();
		levelData.mouseIndicator = cursor3D.transform;
	}

	// The panel at the top that names the creature in the cursor and shows its life; it slides away when there is none.
	static void Prey()
	{
		GameObject panel = Scene.Make("PreyData", new Vector3(0.5f, 0.93f, 0));
		GameObject nameObject = Scene.Make("Prey Name", panel.transform, new Vector3(-0.05f, 0.03f, 0));
		GUIText nameText = nameObject.AddComponent<GUIText>();
		GUITexture life = ScreenTexture("Prey Life Meter", panel.transform, new Rect(-100, -4, 200, 8));
		GUITexture arrow = ScreenTexture("Target Arrow", panel.transform, new Rect(-8, 0, 16, 16));
		PreyData prey = panel.AddComponent<PreyData>();
		prey.nameText = nameText;
		prey.lifeMeter = life;
		prey.currentTargetArrow = arrow.gameObject;
		GUIObject gui = panel.AddComponent<GUIObject>();
		gui.hideOffset = new Vector3(0, 0.2f, 0);
		gui.changeDuration = 0.5f;
	}

	// "Options": the options menu and the windows it opens, with the frame counter they switch.
	static OptionsMenu Options()
	{
		GameObject options = Scene.Make("Options", new Vector3(0.92f, 0.04f, 0));
		OptionsMenu menu = options.AddComponent<OptionsMenu>();
		menu.guiSkin = skin;

		options.AddComponent<GUIText>();
		options.AddComponent<FPSCounterAveraged>();
		options.AddComponent<QualityMenu>().guiSkin = skin;

		CreditsWindow credits = options.AddComponent<CreditsWindow>();
		credits.guiSkin = skin;
		credits.creditRoll = Scene.Text("credits");
		credits.windowWidth = 400;
		credits.windowHeight = 400;

		QuitWindow quit = options.AddComponent<QuitWindow>();
		quit.guiSkin = skin;
		quit.bodyText = Scene.Text("quit");
		quit.image = Scene.Texture("wolfquest_logo");

		options.AddComponent<StatsWindow>().guiSkin = skin;

		KeyboardLegendWindow legend = options.AddComponent<KeyboardLegendWindow>();
		legend.guiSkin = skin;
		legend.imageWidth = 800;
		legend.imageHeight = 400;

		HelpWindow help = options.AddComponent<HelpWindow>();
		help.guiSkin = skin;
		help.creditRoll = Scene.Text("help");
		help.windowWidth = 500;
		help.windowHeight = 400;
		return menu;
	}
}
