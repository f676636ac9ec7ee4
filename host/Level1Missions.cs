// Level 1, the missions: MissionManager with its states and the music, the fixed mission zones
// (an elk hunt and a territory challenge), the carcass sites and the creature areas.
using UnityEngine;

public static partial class Level1
{
	// The tracks MissionFSM and MusicFSM ask for by name ("Theme-Music" comes along from the menu).
	static readonly string[] tracks =
	{
		"Exploration-Open", "Exploration-Woods", "Chase", "Low Hunt", "High Hunt", "Major Danger",
		"Death", "Wary", "Forboding", "Freeplay", "Family Theme",
	};

	static void MissionObjects()
	{
		MissionManager();

		// The directory of the fixed missions (it collects the objects tagged "FixedMission").
		Scene.Make("Missions").AddComponent<Missions>();
		ElkHuntZone();
		TerritoryZone();

		CarcassSite("Carcass Site Coyotes", spawn + new Vector3(-100, 0, 50), true, false);
		CarcassSite("Carcass Site Grizzly", spawn + new Vector3(100, 0, -100), false, true);

		CreatureArea("Hare Area", spawn + new Vector3(-50, 0, -150), CreatureTrigger.MissionType.Hare, Prefabs.HareFlock, 3);
		CreatureArea("Coyote Area", spawn + new Vector3(-200, 0, 0), CreatureTrigger.MissionType.Coyote, Prefabs.CoyoteFlock, 2);
		CreatureArea("Grizzly Area", spawn + new Vector3(200, 0, 250), CreatureTrigger.MissionType.Grizzly, Prefabs.GrizzlyFlock, 1);
	}

	// The mission state machine; MusicManager under it starts it once the music is set up.
	static void MissionManager()
	{
		GameObject manager = Scene.Make("MissionManager");
		MissionFSM mission = manager.AddComponent<MissionFSM>();
		mission.coyoteFlockPrefab = Prefabs.CoyoteFlock;
		mission.grizzlyFlockPrefab = Prefabs.GrizzlyFlock;
		mission.carcassPrefab = Prefabs.Carcass;
		mission.matePrefab = Prefabs.Mate.GetComponent<MateFSM>();
		manager.AddComponent<ElkHuntingState>();
		manager.AddComponent<DefendCarcassState>();
		manager.AddComponent<WalkaboutState>().carcassMissionPrefab = Prefabs.CarcassMission;
		manager.AddComponent<StrangerWolfState>();
		manager.AddComponent<OptionMenuState>();
		manager.AddComponent<NetworkClientState>();

		GameObject music = Scene.Make("MusicManager", manager.transform);
		music.AddComponent<MusicFSM>();
		foreach (string track in tracks)
		{
			GameObject trackObject = Scene.Make(track, music.transform);
			AudioSource source = trackObject.AddComponent<AudioSource>();
			source.clip = Scene.Clip(track);
			source.loop = track != "Family Theme" && track != "Death";			// the mate's theme is a blip, death a sting
			trackObject.AddComponent<MusicStateBase>();
		}
	}

	// A fixed mission zone (tagged "FixedMission"): its trigger sphere "Collider", its "MapMarker", and the
	// mission's own trigger, which the zone moves to a random spot inside it when a player enters.
	static MissionZone Zone(string name, Vector3 position, float radius, FixedMissionType type, string sound)
	{
		GameObject zone = Scene.Make(name, position);
		zone.tag = "FixedMission";
		zone.AddComponent<AudioSource>();
		MissionZone mission = zone.AddComponent<MissionZone>();
		mission.myMissionType = type;
		mission.scentPrefab = Prefabs.ScentSpoke;
		mission.scentSpokes = 3;
		mission.missionStartSound = Scene.Clip(sound);

		GameObject sphere = Scene.Make("Collider", zone.transform);
		Scene.Trigger(sphere, radius);
		sphere.AddComponent<MissionZoneTrigger>();

		GameObject marker = Scene.Make("MapMarker", zone.transform);
		marker.transform.localScale = new Vector3(1, 0.1f, 1);
		return mission;
	}

	// The elk hunt: entering the area of its CreatureTrigger starts the hunt and brings the herd.
	static void ElkHuntZone()
	{
		MissionZone zone = Zone("Elk Hunt Lamar Valley", spawn + new Vector3(0, 0, 200), 70, FixedMissionType.ElkHunt, "Elk Bugle");
		GameObject trigger = Scene.Make("Elk Hunt Trigger", zone.transform);
		Scene.Trigger(trigger, 60);
		CreatureTrigger hunt = trigger.AddComponent<CreatureTrigger>();
		hunt.missionType = CreatureTrigger.MissionType.ElkHunt;
		hunt.flockPrefab = Prefabs.ElkFlock.GetComponent<FlockBase>();
		hunt.creatureCount = 6;
		zone.missionTrigger = trigger;
		zone.positionIsRandom = true;
	}

	// The territory challenge: a stranger of the Slough Creek pack waits in its arena for the player's greeting.
	static void TerritoryZone()
	{
		MissionZone zone = Zone("Slough Creek Territory", spawn + new Vector3(250, 0, 0), 90, FixedMissionType.TerritoryChallenge, "Distant Howl");
		GameObject trigger = Scene.Make("Slough Creek Stranger Trigger", zone.transform);
		Scene.Trigger(trigger, 30);
		StrangerWolfTrigger stranger = trigger.AddComponent<StrangerWolfTrigger>();
		stranger.npcPackPrefab = Prefabs.Pack("Slough Creek");
		stranger.dispersalPackPrefab = Prefabs.Dispersal;
		stranger.dispersalThreshold = 3;
		zone.missionTrigger = trigger;
		zone.positionIsRandom = false;											// the arena stays where it is

		// The arena: the stranger appears here facing PlayerPos, where the player is placed facing it (they close in
		// along that line to sniff or bite); the camera watches from the side, at CamTarget.
		GameObject arena = Scene.Make("Social Arena", trigger.transform);
		Scene.Make("PlayerPos", arena.transform, new Vector3(0, 0, 4)).transform.rotation = Quaternion.Euler(0, 180, 0);
		GameObject camTarget = Scene.Make("CamTarget", arena.transform, new Vector3(-9, 3, 2));
		camTarget.transform.LookAt(arena.transform.position + Vector3.up);
		SocialController social = arena.AddComponent<SocialController>();
		social.guiSkin = skin;
		social.behaviorStates = SocialBehaviors("social_behaviors");
		social.fallSound = Scene.Clip("Wolf Fall");
		social.growlSound = Scene.Clip("Wolf Growl");
		social.biteSound = Scene.Clip("Wolf Bite");
		social.whineSound = Scene.Clip("Wolf Whine");
		social.grinSound = Scene.Clip("Wolf Grin");
		social.sniffNosesSound = Scene.Clip("Wolf Sniff");
		social.foodBegSound = Scene.Clip("Wolf Food Beg");
		social.startSound = Scene.Clip("Encounter Start");
		social.heartSound = Scene.Clip("Heart Gained");
		social.loseHeartSound = Scene.Clip("Heart Lost");
		social.mateSound = Scene.Clip("Mate Found");
	}

	// The stranger's moods, 0 (friendly) to 4 (furious), from a shipped text file: "field: text" lines, a blank line between moods.
	static SocialWolfBehavior[] SocialBehaviors(string file)
	{
		System.Collections.Generic.List<SocialWolfBehavior> moods = new System.Collections.Generic.List<SocialWolfBehavior>();
		SocialWolfBehavior mood = null;
		foreach (string raw in Scene.Text(file).text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.StartsWith("#")) continue;
			if (line == "") { mood = null; continue; }
			if (mood == null) moods.Add(mood = new SocialWolfBehavior());
			int colon = line.IndexOf(':');
			typeof(SocialWolfBehavior).GetField(line.Substring(0, colon)).SetValue(mood, line.Substring(colon + 1).Trim());
		}
		return moods.ToArray();
	}

	// A carcass site: entering it lays a carcass; coyotes or a grizzly come for it. Its plume shows from afar.
	static void CarcassSite(string name, Vector3 position, bool coyotes, bool grizzly)
	{
		GameObject site = Scene.Make(name, position);
		Scene.Trigger(site, 15);
		CarcassTrigger trigger = site.AddComponent<CarcassTrigger>();
		trigger.carcassPrefab = Prefabs.Carcass;
		trigger.spawnsCoyote = coyotes;
		trigger.spawnsGrizzly = grizzly;
		GameObject plume = Scene.Make("Carrion Plume", site.transform, new Vector3(0, 3, 0));
		plume.AddComponent<MeshRenderer>();
		trigger.previewPlume = plume;
	}

	// A pickup area: entering it brings its creatures, leaving it ends the pickup.
	static void CreatureArea(string name, Vector3 position, CreatureTrigger.MissionType type, GameObject flock, int count)
	{
		GameObject area = Scene.Make(name, position);
		Scene.Trigger(area, 20);
		CreatureTrigger trigger = area.AddComponent<CreatureTrigger>();
		trigger.missionType = type;
		trigger.flockPrefab = flock.GetComponent<FlockBase>();
		trigger.creatureCount = count;
	}
}
