// The game's prefabs, made of its own components with the inspector values their scripts need.
// Each is built once (as an asset: never in the scene, never running) and cached until Clear.
// The wolves are in PrefabsWolves.cs, the other creatures and their flocks in PrefabsCreatures.cs.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

	public static void Clear() { cache.Clear(); }

	// The prefabs the game instantiates over the network: every peer finds them by name.
	public static void RegisterNetworked()
	{
		foreach (GameObject prefab in new GameObject[] { PlayerWolf, Mate, Carcass, SmallCarcass, ScentSpoke, Elk, BullElk, Hare, Coyote, Grizzly })
			Resources.Registered[prefab.name] = prefab;
	}

	static T Cached<T>(string key, System.Func<T> make) where T : Object
	{
		Object o;
		if (!cache.TryGetValue(key, out o))
			using (Engine.Assets()) cache[key] = o = make();
		return (T)o;
	}

	// NetworkController.wolfGhost: the player wolf.
	public static GameObject PlayerWolf { get { return Cached("PlayerWolf", MakePlayerWolf); } }
	// NetworkController.wolfMate and MissionFSM.matePrefab: the mate.
	public static GameObject Mate { get { return Cached("Mate", MakeMate); } }
	// Flocks (FlockBase on the root): MissionFSM/ElkFSM coyoteFlockPrefab, grizzlyFlockPrefab, CreatureTrigger.flockPrefab.
	public static GameObject ElkFlock { get { return Cached("ElkFlock", MakeElkFlock); } }
	public static GameObject HareFlock { get { return Cached("HareFlock", MakeHareFlock); } }
	public static GameObject CoyoteFlock { get { return Cached("CoyoteFlock", MakeCoyoteFlock); } }
	public static GameObject GrizzlyFlock { get { return Cached("GrizzlyFlock", MakeGrizzlyFlock); } }
	// The carcass (MissionFSM, CarcassTrigger, DeadState carcassPrefab), with its "eat collider".
	public static GameObject Carcass { get { return Cached("Carcass", () => MakeCarcass("Carcass", 100)); } }
	// What a dead hare or coyote leaves: a small carcass.
	public static GameObject SmallCarcass { get { return Cached("SmallCarcass", () => MakeCarcass("Small Carcass", 20)); } }
	// WalkaboutState.carcassMissionPrefab: a CarcassTrigger mission object.
	public static GameObject CarcassMission { get { return Cached("CarcassMission", MakeCarcassMission); } }
	// MissionZone.scentPrefab: the scent spoke laid toward a zone.
	public static GameObject ScentSpoke { get { return Cached("ScentSpoke", MakeScentSpoke); } }
	// CompassController landmarkPrefab and mateIconPrefab.
	public static GameObject CompassLandmark { get { return Cached("CompassLandmark", () => CompassIcon("Compass Landmark")); } }
	public static GameObject CompassMateIcon { get { return Cached("CompassMateIcon", () => CompassIcon("Compass Heart")); } }
	// StrangerWolfTrigger.npcPackPrefab (a territory's pack, by pack name) and dispersalPackPrefab ("Dispersal").
	public static NPCPackDefinition Pack(string packName) { return Cached("Pack " + packName, () => MakePack(packName)); }
	public static NPCPackDefinition Dispersal { get { return Cached("Dispersal", () => MakePack("Dispersal")); } }

	// The wolf model (children "Wolf" and "Wolf_lobone" with an Animation, renderers and a WolfPelts) that the
	// menu's preview wolf carries too: adds it under parent (a scene object or a prefab being built). The high
	// quality "Wolf" is the one shown; wolves that play in the wild show "Wolf_lobone" instead (LowQualityModel).
	public static void WolfModel(Transform parent)
	{
		Model(parent, "Wolf", true).AddComponent<WolfPelts>().pelts = Scene.Textures("pelt_", 6);
		Model(parent, "Wolf_lobone", false).AddComponent<WolfPelts>().pelts = Scene.Textures("pelt_", 6);
	}

	// Shows the low quality model of a WolfModel, as the wolves in the wild start.
	static void LowQualityModel(Transform wolf)
	{
		wolf.Find("Wolf").gameObject.active = false;
		wolf.Find("Wolf_lobone").gameObject.active = true;
	}

	// A model: a skinned mesh with its Animation (blank clips by name, "Idle" by default).
	static GameObject Model(Transform parent, string name, bool active)
	{
		GameObject model = Scene.Make(name, parent);
		model.AddComponent<SkinnedMeshRenderer>();
		model.AddComponent<Animation>().clip = new AnimationClip { name = "Idle" };
		model.active = active;
		return model;
	}

	// The state label the FSMs write each frame (hidden unless toggled in the editor); a TextMesh shows through its renderer.
	static TextMesh DebugText(Transform parent)
	{
		GameObject label = Scene.Make("Debug Text", parent, new Vector3(0, 3, 0));
		label.AddComponent<MeshRenderer>();
		return label.AddComponent<TextMesh>();
	}

	// A creature's moving body: a rigidbody, the boid and every steering behaviour (the combiner takes the ones
	// present at Start; the states weight them). Forces are about 1 (wander) times the state weights.
	static BoidBase Body(GameObject go, float maxSpeed, SteeringFleeEnemies.EnemyTypes enemies)
	{
		go.AddComponent<Rigidbody>().freezeRotation = true;
		go.AddComponent<AudioSource>();
		go.AddComponent<NetworkView>();
		BoidBase boid = go.AddComponent<BoidBase>();
		boid.terrainMask = 1 << Layers.scape;
		boid.maxSpeed = maxSpeed;
		boid.minSpeed = 0;									// a state with no speed stands still
		boid.maxTurnSpeed = 12;								// sharp enough to reach what it seeks at a run
		boid.rearEnd = Scene.Make("Rear End", go.transform, new Vector3(0, 0, -0.8f)).transform;
		go.AddComponent<SteeringAlignment>();
		go.AddComponent<SteeringCohesion>();
		go.AddComponent<SteeringWander>();
		go.AddComponent<SteeringSeparation>();
		go.AddComponent<SteeringAvoidObstacles>().obstacleLayers = 1 << Layers.obstacles;
		go.AddComponent<SteeringFleeEnemies>().enemyTypes = enemies;
		go.AddComponent<SteeringSeek>();
		return boid;
	}

	static SteeringFleeEnemies.EnemyTypes Enemies(bool wolf, bool coyote, bool grizzly)
	{
		SteeringFleeEnemies.EnemyTypes enemies = new SteeringFleeEnemies.EnemyTypes();
		enemies.WolfFSM = wolf;
		enemies.CoyoteFSM = coyote;
		enemies.GrizzlyFSM = grizzly;
		return enemies;
	}

	// The creature's physiology: what it is, its health and strength.
	static Physiology Phys(GameObject go, CreatureType type, Sex sex, float maxHealth, float strength)
	{
		Physiology phys = go.AddComponent<Physiology>();
		phys.creatureType = type;
		phys.creatureName = type.ToString();
		phys.sex = sex;
		phys.maxHealth = maxHealth;
		phys.strength = strength;
		return phys;
	}

	// A state of the creature's FSM with its top speed; the caller weights the steering.
	static T State<T>(GameObject go, float maxSpeed) where T : CreatureStateBase
	{
		T state = go.AddComponent<T>();
		state.maxSpeedForState = maxSpeed;
		return state;
	}

	// The dead state: the creature falls with its death animation and leaves the carcass given (none: the body stays).
	static DeadState Dead(GameObject creature, Transform model, string deathAnimation, GameObject carcass)
	{
		DeadState dead = State<DeadState>(creature, 0);
		dead.liveCreatureAnimationModel = model.gameObject;
		dead.deathAnimationName = deathAnimation;
		dead.carcassPrefab = carcass;
		dead.destroyOnDeath = new GameObject[0];
		return dead;
	}

	// The gaits by speed, on a "Gaits" child; they cover every speed from standing to the top (and backwards).
	static GaitController Gaits(GameObject go, params GaitDefinition[] gaits)
	{
		GaitController controller = go.AddComponent<GaitController>();
		controller.gaits = gaits;
		controller.interruptPrefabs = new MomentaryGaitDefinition[0];
		return controller;
	}

	static GaitDefinition Gait(GameObject go, string animation, float minSpeed, float maxSpeed, float scale, float energyLossPerSecond)
	{
		Transform holder = go.transform.Find("Gaits");
		if (holder == null) holder = Scene.Make("Gaits", go.transform).transform;
		GaitDefinition gait = holder.gameObject.AddComponent<GaitDefinition>();
		gait.animationName = animation;
		gait.minSpeed = minSpeed;
		gait.maxSpeed = maxSpeed;
		gait.animationScaleFactor = scale;
		gait.energyLossPerSecond = energyLossPerSecond;
		gait.minChangeTime = 0.3f;
		return gait;
	}

	// A zone the player can target and bite (or greet), on its own child with a small trigger (none for radius 0).
	public static ActionZone Zone(GameObject creature, string name, string zoneName, Vector3 position, float radius, params string[] actions)
	{
		GameObject go = Scene.Make(name, creature.transform, position);
		if (radius > 0)
		{
			Scene.Trigger(go, radius);
		}
		ActionZone zone = go.AddComponent<ActionZone>();
		zone.actions = actions;
		zone.zoneName = zoneName;
		zone.target = creature;
		zone.hoverIcon = Scene.Texture(actions[0].ToLower() + "_icon");
		return zone;
	}

	// The trigger that makes a passing player wolf lock onto the creature (WolfWalker.OnTriggerEnter).
	static void AutopilotZone(GameObject creature, float radius)
	{
		GameObject go = Scene.Make("Autopilot Zone", creature.transform, new Vector3(0, 0.5f, 0));
		Scene.Trigger(go, radius);
	}

	// The creature lays scent capsules as it goes (described by its Physiology).
	static void ScentTrail(GameObject creature)
	{
		GameObject trail = Scene.Make("Scent Trail", creature.transform);
		// The trail's particles (seen through the scent camera) live as long as its scent capsules: three minutes.
		ParticleEmitter particles = trail.AddComponent<ParticleEmitter>();
		particles.maxEnergy = 180;
		particles.emit = false;									// the capsules carry the scent; no plume is drawn here
		trail.AddComponent<ParticleRenderer>();
		trail.AddComponent<LayDownScentTrail>();
	}

	// A carcass: tagged "Carcass" for the eaters that look for one; its "eat collider" holds the food (Carcass,
	// with the "Eat" zone and the trigger the player wolf locks onto), the body shows the eaten stages.
	static GameObject MakeCarcass(string name, float foodPoints)
	{
		GameObject root = Scene.Make(name);
		root.tag = "Carcass";
		GameObject body = Model(root.transform, name + " Body", true);
		GameObject eat = Scene.Make("eat collider", root.transform, new Vector3(0, 0.5f, 0));
		Scene.Trigger(eat, 1.5f);
		eat.AddComponent<NetworkView>();
		ActionZone zone = eat.AddComponent<ActionZone>();
		zone.actions = new string[] { "Eat" };
		zone.zoneName = "Carcass";
		zone.target = eat;
		zone.hoverIcon = Scene.Texture("eat_icon");
		Carcass carcass = eat.AddComponent<Carcass>();
		carcass.maxFoodPoints = foodPoints;
		carcass.foodPoints = foodPoints;
		carcass.bodyRenderer = body;
		carcass.bodyTextureNames = new string[] { "carcass_bones", "carcass_eaten", "carcass_opened", "carcass_whole" };
		carcass.animationObject = body;
		carcass.animationStageNames = new string[] { "Carcass_bones", "Carcass_eaten", "Carcass_opened", "Carcass_whole" };
		carcass.vanishDestroyGO = root;
		return root;
	}

	// The carcass mission: where the player killed an elk, scavengers come for the carcass while the player is near.
	static GameObject MakeCarcassMission()
	{
		GameObject root = Scene.Make("Carcass Mission");
		Scene.Trigger(root, 30);
		CarcassTrigger trigger = root.AddComponent<CarcassTrigger>();
		trigger.carcassPrefab = Carcass;
		trigger.previewPlume = Scene.Make("Carrion Plume", root.transform, new Vector3(0, 3, 0));
		trigger.previewPlume.AddComponent<MeshRenderer>();
		trigger.spawnsCoyote = true;
		trigger.spawnsGrizzly = true;
		return root;
	}

	// Scent spokes toward a mission zone: a particle emitter that lays scent capsules along each spoke.
	static GameObject MakeScentSpoke()
	{
		GameObject root = Scene.Make("Scent Spoke");
		root.AddComponent<ParticleEmitter>();
		root.AddComponent<ParticleRenderer>();
		root.AddComponent<NetworkView>();
		LayDownScentTrail trail = root.AddComponent<LayDownScentTrail>();
		trail.autoStart = false;
		trail.spokeDropSpacing = 2;
		return root;
	}

	// An icon on the compass dial; the compass sets its picture's texture and turns the icon about the dial's centre to
	// its bearing less 45 degrees, so the picture sits on a child out at 45 degrees.
	static GameObject CompassIcon(string name)
	{
		GameObject icon = Scene.Make(name);
		Scene.Make(name + " Picture", icon.transform, new Vector3(1, 0, 1)).AddComponent<MeshRenderer>();
		return icon;
	}
}
