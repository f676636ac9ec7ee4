// The wolf prefabs: the player's wolf, the mate, the strangers and their packs.
using UnityEngine;

public static partial class Prefabs
{
	// A stranger wolf (NPCWolfDefinition and NPCRandomWolf npcWolfPrefab): met in a territory, greeted through its zone.
	public static GameObject NPCWolf { get { return Cached("NPCWolf", MakeNPCWolf); } }

	// The gaits of a wolf; the speeds match WolfWalker (trot 4, gallop 8 and up, backwards) and PlayerControlState.
	static GaitController WolfGaits(GameObject wolf)
	{
		return Gaits(wolf,
			Gait(wolf, "Walk_backwards", -100, 0, 1, 0.5f),
			Gait(wolf, "Idle", 0, 0.5f, 1, 0),
			Gait(wolf, "Walk", 0.5f, 2.5f, 0.5f, 0.5f),
			Gait(wolf, "Trot", 2.5f, 6, 0.25f, 1),
			Gait(wolf, "Gallop", 6, 100, 0.1f, 4));
	}

	// The wolf's animation controller: plays the death animation the dead state asks for, takes bites, bites back.
	static GenericAnimationController WolfAnimation(GameObject wolf, Transform model)
	{
		GenericAnimationController controller = wolf.AddComponent<GenericAnimationController>();
		controller.model = model;
		controller.yelpSound = Scene.Clip("wolf_yelp");
		return controller;
	}

	// The player's wolf (NetworkController spawns it at "WolfPlayerSpawn"). WolfWalker reads the input and sets the
	// speeds, WolfFSM runs PlayerControlState, which steers the boid toward a cursor ahead or the locked target.
	static GameObject MakePlayerWolf()
	{
		GameObject wolf = Scene.Make("WolfPlayer");
		wolf.tag = "Player";
		WolfModel(wolf.transform);
		LowQualityModel(wolf.transform);
		Transform model = wolf.transform.Find("Wolf_lobone");

		// The parts the scripts find by name.
		Scene.Make("WolfBite", wolf.transform, new Vector3(0, 0.6f, 0.8f)).AddComponent<AudioSource>();	// the howler too
		Scene.Make("CompassDirection", wolf.transform);
		Scene.Make("POV", wolf.transform, new Vector3(0, 0.8f, 0.7f));
		Transform cameraTarget = Scene.Make("CameraTarget", wolf.transform, new Vector3(0, 1, 0)).transform;
		GameObject marker = Scene.Make("MapMarker", wolf.transform);
		Scene.Make("pack", marker.transform);
		Scene.Make("player", marker.transform);
		Transform nose = Scene.Make("Nose", wolf.transform, new Vector3(0, 0.6f, 1)).transform;
		GameObject deathCamera = Scene.Make("Death Camera", wolf.transform, new Vector3(0, 6, -8));
		deathCamera.transform.localRotation = Quaternion.Euler(35, 0, 0);
		Zone(wolf, "ActionZone", "Wolf", new Vector3(0, 0.6f, 0.6f), 0, "Bite");	// for other players; no trigger of its own

		BoidBase boid = Body(wolf, 12, Enemies(false, false, false));
		boid.minSpeed = -10;								// backwards: WolfWalker gives a negative top speed, BoidBase keeps it down to -10
		((SteeringSeek)wolf.GetComponent(typeof(SteeringSeek))).maxSpeed = 15;
		Physiology phys = Phys(wolf, CreatureType.Wolf, Sex.Male, 100, 5);
		phys.healthRecoveryRate = 0.05f;

		WolfWalker walker = wolf.AddComponent<WolfWalker>();
		walker.nose = nose;
		walker.deathCameraDestination = deathCamera.transform;
		walker.howlSound = Scene.Clip("wolf_howl");
		walker.eatSound = Scene.Clip("wolf_eat");
		walker.bowWhineSound = Scene.Clip("wolf_bow_whine");
		walker.biteSound = Scene.Clip("wolf_bite");
		walker.whimperSound = Scene.Clip("wolf_whimper");
		walker.fallSound = Scene.Clip("wolf_fall");

		wolf.AddComponent<WolfFSM>();
		PlayerControlState control = State<PlayerControlState>(wolf, 0);
		control.flockTargetWeight = 40;						// the arrive force toward the cursor is small: weigh it up to close on prey
		control.obstacleAvoidanceWeight = 1;
		State<NullState>(wolf, 0).disableBoidOnEnter = true;
		SeekState seek = State<SeekState>(wolf, 4);			// walking off after running from a stranger
		seek.flockTargetWeight = 20;
		State<EatingState>(wolf, 0).eatingAnimationName = "Eating_posture";
		DeadState dead = Dead(wolf, model, "Fall_down_die", null);
		dead.meltCarcassTime = 30;							// the body sinks away after the new wolf came

		WolfGaits(wolf);
		WolfAnimation(wolf, model);
		wolf.AddComponent<ConstantHealthDrain>();

		WolfCamera camera = wolf.AddComponent<WolfCamera>();
		camera.cameraTarget = cameraTarget;
		camera.POV = wolf.transform.Find("POV");
		camera.cameraTargetIsOn = true;						// the follow camera runs unless the opening fly-in takes it
		wolf.AddComponent<PlayerNameDisplay>().guiSkin = Scene.Skin("Name Tag");

		CapsuleCollider trigger = wolf.AddComponent<CapsuleCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0, 0.6f, 0);
		trigger.radius = 0.4f;
		trigger.height = 1.6f;
		trigger.direction = 2;
		return wolf;
	}

	// The mate: MateFSM and its states; the WolfFSM it carries (off) makes it a wolf to the other creatures.
	// MateFSM comes first, so that GetComponent(CreatureFSM) finds it.
	static GameObject MakeMate()
	{
		GameObject mate = Scene.Make("Mate");
		WolfModel(mate.transform);
		LowQualityModel(mate.transform);
		Transform model = mate.transform.Find("Wolf_lobone");
		Scene.Make("POV", mate.transform, new Vector3(0, 0.8f, 0.7f));

		Body(mate, 12, Enemies(false, false, false));
		((SteeringSeek)mate.GetComponent(typeof(SteeringSeek))).maxSpeed = 10;
		Phys(mate, CreatureType.Wolf, Sex.Female, 100, 5).healthRecoveryRate = 0.05f;

		MateFSM fsm = mate.AddComponent<MateFSM>();
		fsm.debugText = DebugText(mate.transform);
		fsm.howlSound = Scene.Clip("mate_howl");
		mate.AddComponent<WolfFSM>().enabled = false;

		State<SeekState>(mate, 12).flockTargetWeight = 5;
		State<NullState>(mate, 0).disableBoidOnEnter = true;
		Dead(mate, model, "Fall_down_die", null);
		EatingState eating = State<EatingState>(mate, 0);
		eating.eatingAnimationName = "Eating_posture";
		eating.foodUnitsPerSecond = 5;
		eating.eatSound = Scene.Clip("wolf_eat");
		State<MateIdleState>(mate, 0);
		MateFollowPlayer follow = State<MateFollowPlayer>(mate, 12);
		follow.flockTargetWeight = 5;
		follow.obstacleAvoidanceWeight = 1;
		State<MateHunting>(mate, 12).flockTargetWeight = 5;
		State<MateGuardCarcass>(mate, 6).flockTargetWeight = 5;
		State<MateElkHunting>(mate, 12).flockTargetWeight = 5;
		State<MateGrizzlyAttack>(mate, 8).flockTargetWeight = 5;

		WolfGaits(mate);
		WolfAnimation(mate, model);
		mate.AddComponent<MateHealthUpdate>();
		mate.AddComponent<PlayerNameDisplay>().guiSkin = Scene.Skin("Name Tag");
		ScentTrail(mate);
		return mate;
	}

	// A stranger: it waits (null state) by its territory's SocialController, which animates its "Wolf" model through
	// the encounter and sends it ExitScene (WolfFSM walks it off) or kills it (it leaves a carcass).
	static GameObject MakeNPCWolf()
	{
		GameObject npc = Scene.Make("Stranger Wolf");
		npc.tag = "SocialWolf";
		WolfModel(npc.transform);
		Transform model = npc.transform.Find("Wolf");
		Zone(npc, "ActionZone", "Stranger", new Vector3(0, 0.6f, 0.6f), 0.5f, "Greet");
		AutopilotZone(npc, 6);

		Body(npc, 8, Enemies(false, false, false));
		Phys(npc, CreatureType.Wolf, Sex.Male, 100, 5).naturalAggressiveness = 0.5f;
		npc.AddComponent<WolfFSM>();
		State<NullState>(npc, 0).disableBoidOnEnter = true;
		State<SeekState>(npc, 6).flockTargetWeight = 6;
		Dead(npc, model, "Fall_down_die", Carcass);
		WolfGaits(npc);
		WolfAnimation(npc, model);
		ScentTrail(npc);
		return npc;
	}

	// A pack: its members (named wolves of both sexes) and a base for random wolves when none is left.
	// "Dispersal" has no members: its wolves are random, lone wolves of either sex looking for a mate.
	static NPCPackDefinition MakePack(string packName)
	{
		GameObject root = Scene.Make(packName);
		NPCPackDefinition pack = root.AddComponent<NPCPackDefinition>();
		NPCRandomWolf random = Scene.Make("Random Wolf", root.transform).AddComponent<NPCRandomWolf>();
		random.npcWolfPrefab = NPCWolf;
		random.randomNames = new string[] { "Drifter", "Rover", "Nomad", "Scout", "Wanderer" };
		pack.randomWolfBase = random;
		if (packName == "Dispersal")
		{
			pack.packMembers = new NPCWolfDefinition[0];
			return pack;
		}

		// Each territory names its wolves from the list, by its own name.
		string[] names = { "Ash", "Juniper", "Flint", "Sage", "Timber", "Willow", "Cedar", "Aspen", "Storm" };
		int first = 0;
		foreach (char c in packName) first += c;
		pack.packMembers = new NPCWolfDefinition[]
		{
			Member(root, names[first % names.Length], Sex.Male, 0.8f, 7, 1, new Color(0.4f, 0.4f, 0.4f, 1)),
			Member(root, names[(first + 1) % names.Length], Sex.Female, 0.6f, 5, 2, new Color(0.6f, 0.55f, 0.5f, 1)),
			Member(root, names[(first + 2) % names.Length], Sex.Male, 0.3f, 4, 3, new Color(0.2f, 0.2f, 0.2f, 1)),
		};
		return pack;
	}

	static NPCWolfDefinition Member(GameObject pack, string name, Sex sex, float aggressiveness, float strength, int pelt, Color color)
	{
		NPCWolfDefinition member = Scene.Make(name, pack.transform).AddComponent<NPCWolfDefinition>();
		member.npcWolfPrefab = NPCWolf;
		member.sex = sex;
		member.aggressiveness = aggressiveness;
		member.strength = strength;
		member.peltIndex = pelt;
		member.peltColor = color;
		return member;
	}
}
