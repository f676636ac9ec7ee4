// Level 1, the life in it: the elk and hare herds, a crowd of elk run by state machines and steering
// behaviours, a small legacy boid flock, and the little scene helpers (a follower, a test cube, the grayscale test screen).
using UnityEngine;

public static partial class Level1
{
	static void Life()
	{
		// The herds that graze the valley from the start.
		GameObject elk = (GameObject)Object.Instantiate(Prefabs.ElkFlock, spawn + new Vector3(-150, 0, 150), Quaternion.identity);
		elk.name = "Elk Herd";
		// The member counts are set on the fresh flocks, before any frame has run their scripts.
		elk.GetComponent<FlockBase>().SetMemberCount(6);
		GameObject hares = (GameObject)Object.Instantiate(Prefabs.HareFlock, spawn + new Vector3(60, 0, -60), Quaternion.identity);
		hares.name = "Hare Warren";
		hares.GetComponent<FlockBase>().SetMemberCount(3);
		// A joining client gets the herds' members from the server (FlockBase spawns them offline or on the server only;
		// while the client is still connecting it would spawn its own).
		bool joining = NetworkController.main && NetworkController.main.doNetworking && !NetworkController.startServer;
		// This is set in the frame the flocks are made, before their Start runs.
		elk.GetComponent<FlockBase>().spawnOnStart = hares.GetComponent<FlockBase>().spawnOnStart = !joining;

		Transform crowd = CrowdHerd(spawn + new Vector3(0, 0, 60));
		levelData.preyHerds = new Transform[] { crowd, elk.transform };		// the first is the one the "serial killer" cheat culls

		LegacyBoids(spawn + new Vector3(-40, 0, 20));
		Helpers();
	}

	// A crowd of elk (CrowdJS): GenerateArray copies the first elk into a small herd, the Crowd keeps them in cells and
	// finds their centre; each elk's brain (GenericFSM) switches states that carry its steering behaviours.
	static Transform CrowdHerd(Vector3 position)
	{
		// The grid starts 20 below the centre in x and z, and 5 below it in height. Its 8 cells of
		// 5 span 40, so the grid covers the centre ±20.
		GameObject crowdObject = Scene.Make("Crowd", position + new Vector3(-20, -5, -20));
		Crowd crowd = crowdObject.AddComponent<Crowd>();
		crowd.cellOrigin = crowdObject.transform.position;
		crowd.cellLength = 5;
		crowd.cellCount = 8;
		GameObject center = Scene.Make("Crowd Flock Center", position);
		center.AddComponent<CrowdFlockCenter>().crowd = crowd;

		GameObject template = CrowdElk(position, crowd, center.transform);
		GameObject herd = Scene.Make("Crowd Herd", position);
		GenerateArray array = herd.AddComponent<GenerateArray>();
		array.ArrayObject = template;
		// 2×1×2 gives four elk, 4 apart. Each is jittered by up to 1 in x and z and turned by up
		// to 20 degrees.
		array.xCount = 2;
		array.yCount = 1;
		array.zCount = 2;
		array.xOffset = new Vector3(4, 0, 0);
		array.zOffset = new Vector3(0, 0, 4);
		array.positionRandomness = new Vector3(1, 0, 1);
		array.angleRandomness = 20;
		return herd.transform;
	}

	// One crowd elk. It grazes and looks up now and then; watching, it flees from a wolf that comes close and is
	// startled into charging one that attacks it or stands right beside it; tired, it rests with the herd.
	// It always keeps its distance from the others and stays with the herd.
	static GameObject CrowdElk(Vector3 position, Crowd crowd, Transform herdCenter)
	{
		GameObject elk = Scene.Make("Crowd Elk", position);
		elk.AddComponent<MeshRenderer>();
		// Physics is kept from tipping the elk over; the agent turns it.
		elk.AddComponent<Rigidbody>().freezeRotation = true;
		CapsuleCollider body = elk.AddComponent<CapsuleCollider>();
		body.height = 2;
		body.center = new Vector3(0, 1, 0);
		elk.AddComponent<NetworkView>();									// Physiology asks it who owns the elk
		Physiology phys = elk.AddComponent<Physiology>();
		phys.creatureName = "Elk Cow";
		phys.creatureType = CreatureType.Elk;
		phys.sex = Sex.Female;
		phys.energyRecoveryRate = 0.8f;									// tires slowly: the brain sends it to rest
		CrowdAgent agent = elk.AddComponent<CrowdAgent>();
		agent.crowd = crowd;
		agent.moveTransform = elk.transform;
		// Ground casts hit only the terrain layer, which is 1 << 8 = 256.
		agent.groundCastMask = 1 << Layers.scape;
		agent.constrainHeight = Vector3.zero;
		agent.maxSpeed = 6;
		agent.minSpeed = 0.5f;
		agent.maxTurnSpeed = 90;
		agent.velocChange = 10;
		elk.AddComponent<ElkRandomizeStats>().randomizeSpeed = 1;		// on the template and again on each copy: 4 to 8
		elk.AddComponent<AdjustMaxSpeed>();
		elk.AddComponent<OnDeathDestroyCollider>();
		Prefabs.Zone(elk, "ActionZone", "Elk", new Vector3(0, 1.2f, -0.9f), 0.6f, "Bite");	// as the herd's elk: the wolf can lock on
		// Its gaits, for its breath: standing it recovers (energyRecoveryRate), moving tires it a little faster.
		GaitController gaits = elk.AddComponent<GaitController>();
		gaits.interruptPrefabs = new MomentaryGaitDefinition[0];
		GaitDefinition stand = Scene.Make("Stand", elk.transform).AddComponent<GaitDefinition>();
		// The two gaits meet at 0.3, so every speed falls in a gait.
		stand.maxSpeed = 0.3f;
		GaitDefinition move = Scene.Make("Move", elk.transform).AddComponent<GaitDefinition>();
		move.minSpeed = 0.3f;
		move.maxSpeed = 100;
		move.energyLossPerSecond = 1;
		gaits.gaits = new GaitDefinition[] { stand, move };

		// The model: the neck turns the head to look at the camera, a hoof tracks its lowest step,
		// and its bones are a ragdoll held still until needed.
		GameObject model = Scene.Make("Model", elk.transform);
		Animation animation = model.AddComponent<Animation>();
		animation.clip = new AnimationClip { name = "Graze" };
		GameObject neck = Scene.Make("Neck", model.transform, new Vector3(0, 1.5f, 0.8f));
		neck.AddComponent<Rigidbody>();
		GameObject head = Scene.Make("Head", neck.transform, new Vector3(0, 0.3f, 0.6f));
		head.AddComponent<Rigidbody>();
		IK lookAt = head.AddComponent<IK>();
		lookAt.ikRoot = model.transform;
		// The head looks toward the camera rig, turning at most 30 degrees per unit.
		lookAt.ikTarget = cameras;
		lookAt.maxAnglePerUnit = 30;
		Scene.Make("Hoof", model.transform, new Vector3(0, 0, 0.8f)).AddComponent<Footfalls>().root = elk;
		model.AddComponent<RagdollHelper>();

		// Always on: keep apart from the others, stay near the herd's centre.
		AgentChild(elk.transform, "Keep Apart").AddComponent<Separation>().minRange = 3;
		HerdFlee herd = AgentChild(elk.transform, "Stay With Herd").AddComponent<HerdFlee>();
		herd.targets = new Transform[] { herdCenter };
		herd.minRange = 3;
		herd.maxRange = 10;

		// The brain. Only Graze is on at first; the states that look at the player come on later, once the wolf is there.
		GameObject brain = Scene.Make("Brain", elk.transform);
		GenericFSM fsm = brain.AddComponent<GenericFSM>();
		fsm.phys = phys;
		State graze = MakeState(fsm, "Graze", true);
		State watch = MakeState(fsm, "Watch", false);
		State flee = MakeState(fsm, "Flee", false);
		State startle = MakeState(fsm, "Startle", false);
		startle.gameObject.active = true;									// nothing runs here but its switch, which must have started
		State charge = MakeState(fsm, "Charge", false);
		State rest = MakeState(fsm, "Rest", false);

		graze.gameObject.AddComponent<AgentBehaviour>();
		graze.gameObject.AddComponent<Wander>();
		OnRandomTimedInterval look = graze.gameObject.AddComponent<OnRandomTimedInterval>();
		look.targetState = watch;
		// The elk looks up after about 8 seconds, with a random offset of up to 3.
		look.baseTime = 8;
		look.randOffset = 3;
		CheckPhysiology spent = graze.gameObject.AddComponent<CheckPhysiology>();
		spent.checkType = PhysiologyCheckType.IsLowEnergy;
		spent.targetState = rest;

		watch.gameObject.AddComponent<AgentBehaviour>();
		watch.gameObject.AddComponent<LookAround>();
		WithinRangeWeighted sight = watch.gameObject.AddComponent<WithinRangeWeighted>();
		sight.targetState = flee;
		sight.minRange = 0;
		// Both checks run in Watch. A wolf within 40 makes it flee, and one within 6, which is
		// also inside 40, startles it.
		sight.maxRange = 40;
		sight.HeadObject = head.transform;
		watch.gameObject.AddComponent<WRWGetTargetFromLevelData>().GetTargetOfType = CreatureClass.PlayerWolf;
		WithinRange cornered = watch.gameObject.AddComponent<WithinRange>();		// a wolf right beside it: it charges
		cornered.targetState = startle;
		cornered.minRange = 0;
		cornered.maxRange = 6;
		watch.gameObject.AddComponent<WRGetTargetFromLevelData>().GetTargetOfType = CreatureClass.PlayerWolf;
		OnTimedInterval backToGrazing = watch.gameObject.AddComponent<OnTimedInterval>();
		backToGrazing.targetState = graze;
		backToGrazing.baseTime = 5;
		watch.gameObject.AddComponent<OnAttacked>().targetState = startle;

		flee.gameObject.AddComponent<AgentBehaviour>();
		FleeTarget away = flee.gameObject.AddComponent<FleeTarget>();
		away.minRange = 60;
		away.maxRange = 1000;
		PredatorRangeWeighted danger = flee.gameObject.AddComponent<PredatorRangeWeighted>();
		// This state's check points back to Flee, so the elk stays in Flee while the wolf is
		// within 60. The 60 matches the flee distance, and OnOutOfRange then returns it to
		// grazing.
		danger.targetState = flee;
		danger.maxRange = 60;
		danger.HeadObject = head.transform;
		danger.isInRange = true;											// in danger until it has looked
		flee.gameObject.AddComponent<PRWGetTargetFromLevelData>().GetTargetOfType = CreatureClass.PlayerWolf;
		flee.gameObject.AddComponent<OnOutOfRange>().targetState = graze;
		CheckPhysiology tired = flee.gameObject.AddComponent<CheckPhysiology>();
		tired.checkType = PhysiologyCheckType.IsLowEnergy;
		tired.targetState = rest;
		// A hit while fleeing turns it straight to Charge, skipping Startle.
		flee.gameObject.AddComponent<OnTakeDamage>().targetState = charge;
		OnTimedInterval catchBreath = flee.gameObject.AddComponent<OnTimedInterval>();
		catchBreath.targetState = watch;									// looks round again after a long run
		catchBreath.baseTime = 20;

		// Startle does nothing but pass on to Charge at once.
		startle.gameObject.AddComponent<DefaultStateChange>().targetState = charge;

		charge.gameObject.AddComponent<AgentBehaviour>();
		Pursuit pursuit = charge.gameObject.AddComponent<Pursuit>();
		pursuit.minRange = 1;
		pursuit.maxRange = 2;
		OnTimedInterval giveUp = charge.gameObject.AddComponent<OnTimedInterval>();
		giveUp.targetState = flee;
		// A charge lasts 3 seconds, then the elk flees.
		giveUp.baseTime = 3;

		// Resting draws it back to within 4 of the herd's centre. It grazes again after about 10
		// seconds, with an offset of up to 3.
		rest.gameObject.AddComponent<AgentBehaviour>().target = herdCenter;
		SeekTarget toHerd = rest.gameObject.AddComponent<SeekTarget>();
		toHerd.minRange = 0;
		toHerd.maxRange = 4;
		OnRandomTimedInterval rested = rest.gameObject.AddComponent<OnRandomTimedInterval>();
		rested.targetState = graze;
		rested.baseTime = 10;
		rested.randOffset = 3;
		return elk;
	}

	// A steering behaviour of a crowd agent, on its own child.
	static GameObject AgentChild(Transform agent, string name)
	{
		GameObject go = Scene.Make(name, agent);
		go.AddComponent<AgentBehaviour>();
		return go;
	}

	// A state of a GenericFSM, on its own child; the ones not on at first wait inactive until the brain switches to them.
	static State MakeState(GenericFSM fsm, string name, bool isDefault)
	{
		GameObject go = Scene.Make(name, fsm.transform);
		State state = go.AddComponent<State>();
		state.fsm = fsm;
		state.isDefaultState = isDefault;
		// An inactive child's components do not run until the FSM activates it.
		go.active = isDefault;
		return state;
	}

	// The old one-script boids: wander, keep together, keep apart, line up and steer round the boulder; the flock has a
	// target to make for, and flees the player's camera (the wolf under it).
	static void LegacyBoids(Vector3 position)
	{
		GameObject flockObject = Scene.Make("Legacy Boid Flock", position);
		BoidFlock flock = flockObject.AddComponent<BoidFlock>();
		flock.maxFlockRadius = 30;
		flock.enemyPanicDistance = 20;
		flock.flockTarget = Scene.Make("Boid Target", flockObject.transform, new Vector3(-20, 0, 0)).transform;
		// Transform.Find gives null if the rig has no child named "Main Camera".
		flock.flockEnemy = cameras.Find("Main Camera");

		// The starts sit at height 0.5, the same as constrainHeight below.
		Vector3[] starts = { new Vector3(0, 0.5f, 0), new Vector3(3, 0.5f, 1), new Vector3(-2, 0.5f, 3) };
		for (int i = 0; i < starts.Length; i++)
		{
			GameObject boid = Scene.Make("Boid " + (i + 1), flockObject.transform, starts[i]);
			boid.AddComponent<MeshRenderer>();
			boid.AddComponent<SphereCollider>();
			boid.AddComponent<Rigidbody>().freezeRotation = true;
			Boid b = boid.AddComponent<Boid>();
			b.constrainHeight = 0.5f;
			b.maxSpeed = 4;
		}

		GameObject boulder = Scene.Make("Boulder", flockObject.transform, new Vector3(10, 1, 0));
		// The boulder is on the obstacles layer, 9, the one the boids steer round.
		boulder.layer = Layers.obstacles;
		boulder.AddComponent<MeshRenderer>();
		boulder.AddComponent<BoxCollider>().size = new Vector3(3, 2, 3);
	}

	static void Helpers()
	{
		// A wolf pup that trots along with the player's keys toward a point ahead of the camera.
		GameObject follower = Scene.Make("NPC Follower", spawn + new Vector3(3, 1, -3));
		follower.AddComponent<MeshRenderer>();
		CharacterController controller = follower.AddComponent<CharacterController>();
		controller.height = 1;
		controller.radius = 0.3f;
		GameObject lead = Scene.Make("Follower Lead", follower.transform);
		// The lead is only a marker, so it stays inactive.
		lead.active = false;
		NPCFollower npc = follower.AddComponent<NPCFollower>();
		npc.playerWolf = cameras.gameObject;
		npc.ahead = lead;
		npc.speed = 5;

		// The test cube that swings back and forth at the west edge of the map.
		GameObject cube = Scene.Make("Move Cube", new Vector3(0, 1, 1000));
		cube.AddComponent<MeshRenderer>();
		cube.AddComponent<MoveCube>();

		// The grayscale test screen, "g" opens and closes it; the compass steps back while it is open.
		GameObject tests = Scene.Make("Test Screens");
		GenericFSM fsm = tests.AddComponent<GenericFSM>();
		State off = MakeState(fsm, "Off", true);
		State grayscale = MakeState(fsm, "Grayscale Test", false);
		// G switches between Off and the grayscale screen. Each state sends its compass message
		// when it becomes active.
		KeyTo(off, "g", grayscale);
		SendOnActivate(off, compassUnit, "BringCompassCamsForward");
		KeyTo(grayscale, "g", off);
		SendOnActivate(grayscale, compassUnit, "SendCompassCamsBack");
		// GetComponent gives null if the main camera has no GrayscaleEffect.
		grayscale.gameObject.AddComponent<GrayScaleToggle>().myGrayscale = cameras.Find("Main Camera").GetComponent<GrayscaleEffect>();
	}

	static void KeyTo(State state, string key, State target)
	{
		OnKeyPress press = state.gameObject.AddComponent<OnKeyPress>();
		press.triggerKey = key;
		press.targetState = target;
	}

	static void SendOnActivate(State state, GameObject messagee, string message)
	{
		SendMessageOnActivate send = state.gameObject.AddComponent<SendMessageOnActivate>();
		send.messagee = messagee;
		send.message = message;
	}
}
