// Level 1: the wild. Built as its scene would have held it; the parts are in Level1*.cs:
// the world (here), the missions (Level1Missions.cs), the HUD and menus (Level1Hud.cs), the life in it (Level1Life.cs).
using UnityEngine;

public static partial class Level1
{
	// Where the player's wolf first stands: the middle of the two kilometre square.
	static readonly Vector3 spawn = new Vector3(1000, 0, 1000);

	static GUISkin skin;
	static Transform cameras;
	static LevelData levelData;
	static GameObject compassUnit;

	public static void Build()
	{
		skin = Scene.Skin("WolfQuest Skin");
		World();
		MissionObjects();
		Hud();
		Life();
	}

	// The land, the spawn point and the fence, the camera rig, light and time, and LevelData.
	static void World()
	{
		// The terrain: flat, two kilometres square, on the "scape" layer the ground casts look for.
		GameObject land = Scene.Make("Terrain");
		land.layer = Layers.scape;
		Terrain terrain = land.AddComponent<Terrain>();
		terrain.terrainData = new TerrainData { name = "Amethyst Mountain", size = new Vector3(2000, 600, 2000) };
		LightmapManager lightmaps = land.AddComponent<LightmapManager>();
		lightmaps.terrain = terrain.terrainData;
		lightmaps.lightmaps = Scene.Textures("Amethyst Mountain lightmap ", 2);		// day and dusk
		lightmaps.defaultLightmap = 0;

		// NetworkController spawns the player's wolf here; WolfWalker moves it to where the last wolf died.
		Scene.Make("WolfPlayerSpawn", land.transform, spawn);
		// The camera's opening flight starts here, beyond the edge of the meadow, looking at the spawn.
		GameObject camStart = Scene.Make("Cam Start Pos", land.transform, spawn + new Vector3(40, 10, -20));
		camStart.transform.LookAt(spawn);

		// The fence around the yearling's two kilometre square, with a marker near each side:
		// respawns stay between Left and Right, saved carcasses are restored inside all four.
		GameObject fence = Scene.Make("Outer fence 2k", spawn);
		Scene.Make("Back", fence.transform, new Vector3(0, 0, -995));
		Scene.Make("Front", fence.transform, new Vector3(0, 0, 995));
		Scene.Make("Left", fence.transform, new Vector3(-995, 0, 0));
		Scene.Make("Right", fence.transform, new Vector3(995, 0, 0));

		// The streams, whose water mode follows the quality setting.
		GameObject water = Scene.Make("Water Features");
		Scene.Make("Soda Butte Creek", water.transform, new Vector3(1250, 0, 1100)).AddComponent<Water>();
		Scene.Make("Lamar River", water.transform, new Vector3(850, 0, 800)).AddComponent<Water>();

		Cameras();

		// The sun turns with the time of day; the date shows at the bottom of the screen.
		GameObject daylight = Scene.Make("Daylight", spawn + new Vector3(0, 100, 0));
		GameObject sun = Scene.Make("Sun", daylight.transform);
		Light sunLight = sun.AddComponent<Light>();
		GameObject date = Scene.Make("Date Display", new Vector3(0.02f, 0.06f, 0));
		date.AddComponent<GUIText>();
		DaylightSimulator simulator = daylight.AddComponent<DaylightSimulator>();
		simulator.sunLight = sunLight;
		simulator.timeDisplay = date.GetComponent<GUIText>();
		simulator.longitude = 45;		// the tilt of the sun's daily circle (a latitude, whatever its name): Yellowstone
		daylight.AddComponent<GameTime>();

		// Adapts the physics step to the frame rate (shown with it in its text).
		GameObject timestep = Scene.Make("Timestep Display", new Vector3(0.02f, 0.1f, 0));
		timestep.AddComponent<GUIText>();
		ModifiableTimestep step = timestep.AddComponent<ModifiableTimestep>();
		step.targetFramerate = 25;
		step.minimumFixedTimestep = 0.02f;
		step.maximumFixedTimestep = 0.04f;
		step.timestepChangeInterval = 0.001f;

		// The level's directory: the camera rig, the cursor and the prey herds (filled in by Life).
		levelData = Scene.Make("LevelData").AddComponent<LevelData>();
		levelData.cameras = cameras;
		levelData.aiColliders = new Transform[0];
	}

	// The camera rig the player's WolfCamera moves: the main view, the scent views it switches on, and the HUD camera.
	static void Cameras()
	{
		cameras = Scene.Make("Cameras", spawn + new Vector3(0, 2, -4)).transform;

		GameObject main = Scene.Make("Main Camera", cameras);
		main.tag = "MainCamera";
		main.AddComponent<Camera>().farClipPlane = 1500;
		main.AddComponent<GrayscaleEffect>().enabled = false;
		main.AddComponent<ShortScript>();												// "c" turns the view

		GameObject scentView = Scene.Make("Scent Camera", cameras);
		Camera scent = scentView.AddComponent<Camera>();
		scent.farClipPlane = 60;															// how far the nose reaches
		scent.enabled = false;
		// Names the scent in sight while the scent view is on.
		RaycastForScents scents = scentView.AddComponent<RaycastForScents>();
		scents.guiSkin = skin;
		scents.windowWidth = 160;
		Camera plume = Scene.Make("Scent Plume Camera", cameras).AddComponent<Camera>();
		plume.farClipPlane = 60;
		plume.enabled = false;

		Camera ui = Scene.Make("UI Camera").AddComponent<Camera>();
		ui.depth = 10;
	}
}
