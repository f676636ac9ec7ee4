// The creatures of the wild and the flocks that spawn them: elk, hares, coyotes and grizzlies.
using UnityEngine;

public static partial class Prefabs
{
	// The flocks' creatures: a cow elk (most of a herd) and a bull, a hare, a coyote, a grizzly.
	public static GameObject Elk { get { return Cached("Elk", () => MakeElk("Elk", Sex.Female, 100, 6)); } }
	public static GameObject BullElk { get { return Cached("BullElk", () => MakeElk("Bull Elk", Sex.Male, 150, 10)); } }
	public static GameObject Hare { get { return Cached("Hare", MakeHare); } }
	public static GameObject Coyote { get { return Cached("Coyote", MakeCoyote); } }
	public static GameObject Grizzly { get { return Cached("Grizzly", MakeGrizzly); } }

	// An elk: grazes and wanders with the herd, flees wolves, coyotes and bears, regroups, rests when spent,
	// stands and kicks when badly hurt; its dead body becomes a carcass.
	static GameObject MakeElk(string name, Sex sex, float maxHealth, float strength)
	{
		GameObject elk = Scene.Make(name);
		Transform model = Model(elk.transform, "Elk", true).transform;
		Zone(elk, "ActionZone", name, new Vector3(0, 1.2f, -0.9f), 0.6f, "Bite");
		Zone(elk, "ActionZone", name, new Vector3(0, 1.2f, 1.1f), 0.6f, "Bite");	// the throat, which a standing elk turns to the wolf
		AutopilotZone(elk, 5);
		Transform frontLegs = Scene.Make("Front Legs", elk.transform, new Vector3(0, 0.6f, 1)).transform;
		Transform hindLegs = Scene.Make("Hind Legs", elk.transform, new Vector3(0, 0.6f, -1)).transform;

		Body(elk, 12, Enemies(true, true, true));
		Phys(elk, CreatureType.Elk, sex, maxHealth, strength).energyRecoveryRate = 2;

		ElkFSM fsm = elk.AddComponent<ElkFSM>();
		fsm.debugText = DebugText(elk.transform);
		fsm.coyoteFlockPrefab = CoyoteFlock;
		WanderState wander = State<WanderState>(elk, 2);
		wander.wanderWeight = 1;
		wander.cohesionWeight = 0.5f;
		wander.separationWeight = 0.3f;
		wander.alignmentWeight = 0.3f;
		wander.obstacleAvoidanceWeight = 1;
		EatingState eating = State<EatingState>(elk, 0);
		eating.isGrazer = true;
		eating.eatingAnimationName = "Graze";
		EscapeState escape = State<EscapeState>(elk, 9);			// a weak elk (slowed by its wounds) can be caught
		escape.fleeEnemiesWeight = 3;
		escape.cohesionWeight = 0.5f;
		escape.separationWeight = 0.3f;
		escape.alignmentWeight = 0.3f;
		escape.obstacleAvoidanceWeight = 1;
		RegroupState regroup = State<RegroupState>(elk, 6);
		regroup.cohesionWeight = 5;
		regroup.separationWeight = 0.3f;
		regroup.obstacleAvoidanceWeight = 1;
		RecoverEnergyState recover = State<RecoverEnergyState>(elk, 1);
		recover.cohesionWeight = 0.5f;
		recover.separationWeight = 0.3f;
		State<StandingDefenseState>(elk, 0).disableBoidOnEnter = true;	// it moves itself, facing the wolf
		State<NullState>(elk, 0).disableBoidOnEnter = true;
		Dead(elk, model, "Stumble_Die", Carcass);

		Gaits(elk,
			Gait(elk, "Idle", 0, 0.3f, 1, 0),
			Gait(elk, "Walk", 0.3f, 3, 0.5f, 0.5f),
			Gait(elk, "Trot", 3, 7, 0.2f, 2),
			Gait(elk, "Gallop", 7, 100, 0.1f, 5));
		ElkAnimationController animation = elk.AddComponent<ElkAnimationController>();
		animation.model = model;
		animation.frontKicker = frontLegs;
		animation.rearKicker = hindLegs;
		animation.kickSound = Scene.Clip("elk_kick");
		animation.fallSound = Scene.Clip("elk_fall");
		ScentTrail(elk);
		return elk;
	}

	// A hare: grazes, hops about, bolts from wolves and coyotes.
	static GameObject MakeHare()
	{
		GameObject hare = Scene.Make("Hare");
		Transform model = Model(hare.transform, "Hare", true).transform;
		Zone(hare, "ActionZone", "Hare", new Vector3(0, 0.2f, 0), 0.3f, "Bite");
		AutopilotZone(hare, 3);

		Body(hare, 10, Enemies(true, true, false)).enemyPanicDistance = 12;
		Physiology phys = Phys(hare, CreatureType.Hare, Sex.Female, 10, 1);
		phys.goodHealthThreshold = 7.5f;										// the thresholds scaled to its health of 10
		phys.lowHealthThreshold = 4;
		phys.veryLowHealthThreshold = 1.5f;

		hare.AddComponent<HareFSM>().debugText = DebugText(hare.transform);
		WanderState wander = State<WanderState>(hare, 1.5f);
		wander.wanderWeight = 1;
		wander.cohesionWeight = 0.3f;
		wander.separationWeight = 0.3f;
		wander.obstacleAvoidanceWeight = 1;
		EatingState eating = State<EatingState>(hare, 0);
		eating.isGrazer = true;
		eating.eatingAnimationName = "Graze";
		EscapeState escape = State<EscapeState>(hare, 10);
		escape.fleeEnemiesWeight = 4;
		escape.obstacleAvoidanceWeight = 1;
		escape.safeDistance = 20;
		escape.criticalPanicDistance = 10;
		State<NullState>(hare, 0).disableBoidOnEnter = true;
		Dead(hare, model, "Die", SmallCarcass);

		Gaits(hare,
			Gait(hare, "Idle", 0, 0.3f, 1, 0),
			Gait(hare, "Hop", 0.3f, 4, 0.4f, 0.5f),
			Gait(hare, "Run", 4, 100, 0.15f, 3));
		hare.AddComponent<GenericAnimationController>().model = model;
		ScentTrail(hare);
		return hare;
	}

	// A coyote: goes for the nearest carcass and eats, else harasses an elk; flees wolves and bears, bites back.
	static GameObject MakeCoyote()
	{
		GameObject coyote = Scene.Make("Coyote");
		Transform model = Model(coyote.transform, "Coyote", true).transform;
		Zone(coyote, "ActionZone", "Coyote", new Vector3(0, 0.5f, -0.3f), 0.4f, "Bite");
		AutopilotZone(coyote, 4);

		Body(coyote, 9, Enemies(true, false, true));
		Phys(coyote, CreatureType.Coyote, Sex.Male, 40, 3).attackModifier = 5;

		coyote.AddComponent<CoyoteFSM>().debugText = DebugText(coyote.transform);
		WanderState wander = State<WanderState>(coyote, 3);
		wander.wanderWeight = 1;
		wander.cohesionWeight = 0.5f;
		wander.separationWeight = 0.5f;
		wander.obstacleAvoidanceWeight = 1;
		EatingState eating = State<EatingState>(coyote, 0);
		eating.eatingAnimationName = "Eat";
		eating.foodUnitsPerSecond = 3;
		EscapeState escape = State<EscapeState>(coyote, 9);
		escape.fleeEnemiesWeight = 4;
		escape.obstacleAvoidanceWeight = 1;
		escape.safeDistance = 25;
		escape.criticalPanicDistance = 10;
		SeekState seek = State<SeekState>(coyote, 8);
		seek.flockTargetWeight = 7;
		seek.separationWeight = 0.5f;
		seek.obstacleAvoidanceWeight = 1;
		State<NullState>(coyote, 0).disableBoidOnEnter = true;
		Dead(coyote, model, "Die", SmallCarcass);

		Gaits(coyote,
			Gait(coyote, "Idle", 0, 0.3f, 1, 0),
			Gait(coyote, "Walk", 0.3f, 2.5f, 0.5f, 0.5f),
			Gait(coyote, "Trot", 2.5f, 6, 0.25f, 1),
			Gait(coyote, "Gallop", 6, 100, 0.12f, 3));
		GenericAnimationController animation = coyote.AddComponent<GenericAnimationController>();
		animation.model = model;
		animation.yelpSound = Scene.Clip("coyote_yelp");
		ScentTrail(coyote);
		return coyote;
	}

	// A grizzly: walks to a carcass and eats till sated; stares down intruders, swipes at them and turns on biters;
	// hurt badly, it flees and disappears.
	static GameObject MakeGrizzly()
	{
		GameObject grizzly = Scene.Make("Grizzly");
		Transform model = Model(grizzly.transform, "Grizzly", true).transform;
		Zone(grizzly, "ActionZoneRear", "Grizzly", new Vector3(0, 1, -1.2f), 0.7f, "Bite");
		Zone(grizzly, "ActionZoneFront", "Grizzly", new Vector3(0, 1.2f, 1.2f), 0.7f, "Bite");
		AutopilotZone(grizzly, 6);

		Body(grizzly, 10, Enemies(true, true, false)).enemyPanicDistance = 15;
		Physiology phys = Phys(grizzly, CreatureType.Grizzly, Sex.Male, 300, 20);
		phys.attackModifier = 20;
		phys.startingHunger = 60;							// it eats till sated (OnSated), then gets hungry again (OnHungry)
		phys.satedTimeInSeconds = 120;

		grizzly.AddComponent<GrizzlyFSM>().debugText = DebugText(grizzly.transform);
		WanderState wander = State<WanderState>(grizzly, 2);
		wander.wanderWeight = 1;
		wander.obstacleAvoidanceWeight = 1;
		EatingState eating = State<EatingState>(grizzly, 0);
		eating.eatingAnimationName = "eat_all_fours";
		eating.foodUnitsPerSecond = 5;
		eating.stuffedUnitsPerSecond = 5;					// more than its hunger builds, so it gets sated
		EscapeState escape = State<EscapeState>(grizzly, 10);
		escape.fleeEnemiesWeight = 3;
		escape.obstacleAvoidanceWeight = 1;
		escape.safeDistance = 40;
		escape.criticalPanicDistance = 15;
		SeekState seek = State<SeekState>(grizzly, 5);
		seek.flockTargetWeight = 4;
		seek.obstacleAvoidanceWeight = 1;
		seek.arrivedDistance = 3;
		State<NullState>(grizzly, 0).disableBoidOnEnter = true;
		State<NoticeState>(grizzly, 0);
		GrizzlyDefense defense = State<GrizzlyDefense>(grizzly, 0);
		defense.southPawAnimation = "swipe_left";
		defense.rightAttackAnimation = "swipe_right";
		defense.attackSound = Scene.Clip("grizzly_roar");
		Dead(grizzly, model, "die", Carcass);

		Gaits(grizzly,
			Gait(grizzly, "idle_all_fours", 0, 0.3f, 1, 0),
			Gait(grizzly, "walk_all_fours", 0.3f, 3.5f, 0.4f, 0.5f),
			Gait(grizzly, "run_all_fours", 3.5f, 100, 0.15f, 3));
		GenericAnimationController animation = grizzly.AddComponent<GenericAnimationController>();
		animation.model = model;
		animation.idleName = "idle_all_fours";
		animation.trotName = "walk_all_fours";
		animation.gallopName = "run_all_fours";
		animation.attackInitialDamage = 10;
		animation.fallSound = Scene.Clip("grizzly_fall");
		ScentTrail(grizzly);
		return grizzly;
	}

	// The flocks: each spawns its creatures in a grid on the ground where it is placed, with graded health,
	// and goes when none is left (so that a CreatureTrigger may spawn it again).
	static GameObject MakeElkFlock() { return Flock<ElkFlock>("Elk Herd", Elk, BullElk, 8, 20); }
	static GameObject MakeHareFlock() { return Flock<HareFlock>("Hares", Hare, Hare, 3, 0); }
	static GameObject MakeCoyoteFlock() { return Flock<CoyoteFlock>("Coyotes", Coyote, Coyote, 3, 0); }
	static GameObject MakeGrizzlyFlock() { return Flock<GrizzlyFlock>("Grizzly", Grizzly, Grizzly, 1, 0); }

	static GameObject Flock<T>(string name, GameObject creature, GameObject secondary, int size, int percentSecondary) where T : FlockBase
	{
		GameObject root = Scene.Make(name);
		T flock = root.AddComponent<T>();
		flock.spawnType = SpawnPattern.Grid;
		flock.flockSize = size;
		flock.creaturePrefab = (BoidBase)creature.GetComponent(typeof(BoidBase));
		flock.secondaryPrefab = (BoidBase)secondary.GetComponent(typeof(BoidBase));
		flock.percentSecondaryCreatures = percentSecondary;
		flock.groundCreatures = true;
		flock.destroyOnEmpty = true;
		flock.maxFlockDistance = 60;
		return root;
	}
}
