// The creatures of the wild (J16-J22): the elk herd, hares, coyotes, the grizzly, the mate, the generic state
// machines with their crowd, and the legacy boids; then the rules they rest on.
using System.Collections;
using UnityEngine;
using Xunit;

public class CreatureJobsTests : GameTest
{
	// Runs frames until done (at most max of them); whether it is.
	static bool Until(System.Func<bool> done, int max)
	{
		// Checks before each frame, so an already met condition costs no frame; done() runs once
		// more at the end, side effects included.
		for (int i = 0; i < max && !done(); i++) Frames(1);
		return done();
	}

	// The player's wolf somewhere quiet, facing +z.
	static WolfWalker WolfAlone()
	{
		WolfWalker wolf = StartSinglePlayer();
		wolf.transform.position = new Vector3(1500, 0, 1500);
		wolf.transform.rotation = Quaternion.identity;
		// Two frames after the teleport, so callers start from the moved pose.
		Frames(2);
		return wolf;
	}

	// The wolf bites what it has locked onto, holding forward for a second as the player does.
	static void Bite()
	{
		// Thirty frames make the second, so a frame is 1/30 s (Frames(60) is two seconds).
		Input.SetAxis("Vertical", 1, 30);
		Run("press Bite");
	}

	// The prey, worn down to this health, just ahead of the wolf, which bites it; two seconds pass.
	static void BiteWeakened(WolfWalker wolf, Transform prey, float ahead, float health)
	{
		// Facing +z, the axis the prey is put on.
		wolf.transform.rotation = Quaternion.identity;
		prey.position = wolf.transform.position + new Vector3(0, 0, ahead);
		Phys(prey).health = health;
		// One frame so the moved, weakened prey is in place before the bite.
		Frames(1);
		Bite();
		Frames(60);
	}

	// J16: the herd spawns with graded health, flees a wolf that comes near, and an elk killed by a bite leaves a
	// carcass and counts as a cow killed.
	[Fact]
	public void ElkHerdFleesAndAKilledCowBecomesACarcass()
	{
		WolfWalker wolf = StartSinglePlayer();
		ArrayList members = GameObject.Find("Elk Herd").GetComponent<FlockBase>().GetMembers();
		Assert.Equal(6, members.Count);
		// Health is graded down the list: the first member has over 40 more than the sixth.
		Assert.True(Phys((Component)members[0]).health > Phys((Component)members[5]).health + 40);

		Transform elk = ((Component)members[2]).transform;
		// Twelve metres behind the elk.
		wolf.transform.position = elk.position - elk.forward * 12;
		Frames(30);
		Assert.StartsWith("Escape", State(elk));
		// Farther than the 12 m it started at: it has run.
		Assert.True(Vector3.Distance(elk.position, wolf.transform.position) > 14);

		wolf.transform.rotation = Quaternion.identity;
		// 2.6 m is within the elk's kick reach, and 3 health lets one bite kill.
		elk.position = wolf.transform.position + new Vector3(0, 0, 2.6f);
		elk.rotation = Quaternion.identity;
		Phys(elk).health = 3;
		int experience = MissionFSM.main.GetExperience();
		Frames(1);
		Bite();
		// Three seconds for the bite, the death and the carcass.
		Frames(90);
		// A destroyed object converts to false.
		Assert.False(elk);
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().cowElkKilled);
		Assert.Equal(experience + 100, MissionFSM.main.GetExperience());
		Assert.Contains(GameObject.FindGameObjectsWithTag("Carcass"), c => Vector3.Distance(c.transform.position, wolf.transform.position) < 4);
		AssertNoErrors();
	}

	// J17: the warren's hares graze, bolt from the wolf, and a bitten hare dies for 10 experience.
	[Fact]
	public void HareBoltsAndDiesForTenExperience()
	{
		WolfWalker wolf = StartSinglePlayer();
		ArrayList hares = GameObject.Find("Hare Warren").GetComponent<FlockBase>().GetMembers();
		Assert.Equal(3, hares.Count);
		Transform hare = ((Component)hares[0]).transform;
		wolf.transform.position = hare.position + new Vector3(0, 0, -8);
		Frames(100);
		Assert.StartsWith("Escape", State(hare));

		hare.rotation = Quaternion.Euler(0, 180, 0);
		int experience = MissionFSM.main.GetExperience();
		BiteWeakened(wolf, hare, 1.2f, 2);
		Assert.False(hare);
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().haresKilled);
		Assert.Equal(experience + 10, MissionFSM.main.GetExperience());
		AssertNoErrors();
	}

	// J18: at a carcass site the coyotes come and eat; a bitten coyote bites back and its death is counted.
	[Fact]
	public void CoyotesEatTheCarcassBiteBackAndDie()
	{
		WolfWalker wolf = StartSinglePlayer();
		CarcassTrigger site = GameObject.Find("Carcass Site Coyotes").GetComponent<CarcassTrigger>();
		// Zero delay so the coyotes arrive within the frames run here.
		site.maxCoyoteSpawnDelay = 0;
		wolf.transform.position = site.transform.position + new Vector3(0, 0, -12);
		// Eleven seconds.
		Frames(330);
		CoyoteFSM[] coyotes = (CoyoteFSM[])Object.FindObjectsOfType(typeof(CoyoteFSM));
		Assert.Equal(3, coyotes.Length);
		Assert.Contains(coyotes, c => State(c) == "Eating");

		// Eaten down, the carcass goes; the coyotes move on from where it lay.
		wolf.transform.position = new Vector3(1500, 0, 1500);
		Carcass carcass = (Carcass)Object.FindObjectOfType(typeof(Carcass));
		Vector3 lay = carcass.transform.position;
		// One point left, so the next bites finish it.
		carcass.foodPoints = 1;
		Frames(300);
		Assert.False(carcass);
		// The state is the failure message, showing what a coyote that stayed was doing.
		Assert.All(coyotes, c => Assert.True(Vector3.Distance(c.transform.position, lay) > 5, State(c)));

		Transform coyote = coyotes[0].transform;
		float health = Phys(wolf).health;
		int experience = MissionFSM.main.GetExperience();
		BiteWeakened(wolf, coyote, 1.8f, 4);
		// The coyote's bite back costs the wolf 2.5 to 4 health.
		Assert.InRange(health - Phys(wolf).health, 2.5f, 4);
		Assert.False(coyote);
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().coyotesKilled);
		Assert.Equal(experience + 25, MissionFSM.main.GetExperience());
		AssertNoErrors();
	}

	// J19: at its carcass site the grizzly stares the wolf down and swipes at it; badly hurt, it runs off and is gone.
	[Fact]
	public void GrizzlyDefendsItsCarcassThenFleesAndDisappears()
	{
		WolfWalker wolf = StartSinglePlayer();
		CarcassTrigger site = GameObject.Find("Carcass Site Grizzly").GetComponent<CarcassTrigger>();
		site.maxCoyoteSpawnDelay = 0;
		wolf.transform.position = site.transform.position + new Vector3(0, 0, 14);
		GrizzlyFSM grizzly = null;
		// The assignment keeps the found bear; the object converts to true once one exists.
		Assert.True(Until(() => grizzly = (GrizzlyFSM)Object.FindObjectOfType(typeof(GrizzlyFSM)), 450));
		// Pulled back to 45 m so the bear settles to eat undisturbed.
		wolf.transform.position = site.transform.position + new Vector3(0, 0, 45);
		Assert.True(Until(() => State(grizzly) == "Eating", 450));
		// Then 8 m off, close enough to be defended against.
		wolf.transform.position = site.transform.position + new Vector3(0, 0, 8);
		float health = Phys(wolf).health;
		Assert.True(Until(() => State(grizzly) == "Grizzly Defense", 60));
		// Seven seconds for a swipe costing more than 5 health.
		Assert.True(Until(() => Phys(wolf).health < health - 5, 210));

		wolf.transform.rotation = Quaternion.Euler(0, 180, 0);			// facing the bear, it chases it off
		// Two seconds so it is gone well within the 150 frames below.
		grizzly.runawayDisappearInSecs = 2;
		Phys(grizzly).health = 50;
		Assert.True(Until(() => State(grizzly) == "Seek", 90));
		float away = 0;
		// The comparison with 0 is never true: this only records the distance each frame until the
		// bear is destroyed.
		Assert.True(Until(() => !grizzly || (away = Vector3.Distance(grizzly.transform.position, wolf.transform.position)) < 0, 150));
		// Its last distance before vanishing: it fled more than 15 m.
		Assert.True(away > 15);
		AssertNoErrors();
	}

	// J20: the mate idles by the player, follows a running player, hunts when hurt and breaks off to follow when
	// far, howls along, and when killed the player resurrects it.
	[Fact]
	public void MateFollowsHuntsHowlsAndIsResurrected()
	{
		WolfWalker wolf = WolfAlone();
		MateFSM mate = Mate(wolf, 3, 0);
		Assert.Equal("MateIdle", State(mate));
		// Two seconds of running forward; 240 frames (8 s) after the player stops, the mate idles
		// again.
		Input.SetAxis("Vertical", 1, 60);
		Frames(60);
		Assert.Equal("MateFollowPlayer", State(mate));
		Frames(240);
		Assert.Equal("MateIdle", State(mate));

		// 85 is below the 90 % at which the idle mate hunts.
		Phys(mate).health = 85;
		GameObject hare = Spawn(Prefabs.Hare, wolf, 8, 8);
		Frames(10);
		Assert.Equal("MateHunting", State(mate));
		// 60 m off counts as far: it breaks off the hunt to follow.
		mate.transform.position = wolf.transform.position + new Vector3(0, 0, 60);
		Frames(2);
		Assert.Equal("MateFollowPlayer", State(mate));
		// Gone so the hare draws the mate no more.
		Object.Destroy(hare);

		mate.transform.position = wolf.transform.position + new Vector3(1, 0, 0);
		Run("press Howl");
		Frames(70);
		// While howling the mate is in no named state.
		Assert.Equal("NullState", State(mate));
		Assert.True(mate.anim.IsPlaying("Howl"));
		Frames(120);
		Assert.StartsWith("Mate", State(mate));

		Phys(mate).Kill();
		Frames(150);
		Assert.False(mate);
		// wolf.mate now holds the resurrected mate at full health; the old one is destroyed.
		Assert.Equal("MateIdle", State(wolf.mate.transform));
		Assert.Equal(100, Phys(wolf.mate.transform).health);
		AssertNoErrors();
	}

	// J21: a crowd elk grazes on the move; one that is hurt while watching is startled into a charge, the only state
	// then on; the test screen's key switches once per press, however long it is held.
	[Fact]
	public void CrowdElkGrazesAndChargesAKeySwitchesTheTestScreenOnce()
	{
		WolfWalker wolf = StartSinglePlayer();
		Transform elk = GameObject.Find("Crowd Herd").transform.GetChild(0);
		Vector3 start = elk.position;
		Frames(120);
		// Over 3 m in four seconds while grazing.
		Assert.True(Vector3.Distance(start, elk.position) > 3);

		GenericFSM brain = elk.GetComponentInChildren<GenericFSM>();
		Assert.True(Until(() => brain.activeState.name == "Watch", 450));
		Frames(2);
		// Hurt while watching, it is startled.
		Phys(elk).Damage(1);
		Frames(40);
		Assert.Equal("Charge", brain.activeState.name);
		// Watch and Startle are left inactive: Charge is the only state on.
		Assert.False(elk.Find("Brain/Watch").gameObject.active);
		Assert.False(elk.Find("Brain/Startle").gameObject.active);

		GenericFSM screens = GameObject.Find("Test Screens").GetComponent<GenericFSM>();
		// Two presses held for different lengths; each advances the screen by exactly one state.
		Run("press g 2");
		Frames(3);
		Assert.Equal("Grayscale Test", screens.activeState.name);
		Run("press g 3");
		Frames(3);
		Assert.Equal("Off", screens.activeState.name);
		AssertNoErrors();
	}

	// Rules: crowd elk run at sane, positive speeds; a spent one goes to rest with the herd and gets its breath back;
	// spent to nothing and standing, it can still turn.
	[Fact]
	public void SpentCrowdElkRestsAndRecovers()
	{
		StartSinglePlayer();
		Transform herd = GameObject.Find("Crowd Herd").transform;
		// Every crowd elk's top speed is within 3 to 9.
		foreach (CrowdAgent agent in herd.GetComponentsInChildren<CrowdAgent>()) Assert.InRange(agent.maxSpeed, 3, 9);
		// The whole herd spent at once, so it rests together.
		foreach (Physiology each in herd.GetComponentsInChildren<Physiology>()) each.energy = 30;
		Transform elk = herd.GetChild(1);
		GenericFSM brain = elk.GetComponentInChildren<GenericFSM>();
		Assert.True(Until(() => brain.activeState.name == "Rest", 60));
		float energy = Phys(elk).energy;
		Frames(240);
		Assert.True(Phys(elk).energy > energy);

		Phys(elk).energy = 0;											// spent and standing: it cannot run, but can turn
		// Standing still, so the turn rule for a spent, standing elk applies.
		elk.rigidbody.velocity = Vector3.zero;
		Frames(1);
		Assert.Equal(90, elk.GetComponent<CrowdAgent>().maxTurnSpeed);
		AssertNoErrors();
	}

	// J22: the legacy boids wander as a flock, keep apart and seek their flock's target; they flee only an enemy within
	// their panic distance, and one out of the flock wanders on alone.
	[Fact]
	public void LegacyBoidsFlockAndSeekTheirTarget()
	{
		StartSinglePlayer();
		BoidFlock flock = GameObject.Find("Legacy Boid Flock").GetComponent<BoidFlock>();
		Boid[] boids = flock.GetComponentsInChildren<Boid>();
		Vector3 start = boids[0].transform.position;
		Frames(150);
		Assert.True(Vector3.Distance(start, boids[0].transform.position) > 1);
		for (int i = 0; i < boids.Length; i++)
		{
			// Every boid is within the flock radius of its start point.
			Assert.True(Vector3.Distance(boids[i].transform.position, flock.StartPoint()) < flock.maxFlockRadius);
			// The modulo pairs the last boid with the first; a flock of one would compare a boid
			// with itself and fail.
			Assert.True(Vector3.Distance(boids[i].transform.position, boids[(i + 1) % boids.Length].transform.position) > 1);
		}

		float before = Vector3.Distance(boids[0].transform.position, flock.flockTarget.position);
		foreach (Boid b in boids) b.SetSeekTargetWeight(3);
		Frames(150);
		// The raised seek weight brings it over 5 m closer in five seconds.
		Assert.True(Vector3.Distance(boids[0].transform.position, flock.flockTarget.position) < before - 5);

		// Precondition: without it a zero flee force proves nothing.
		Assert.True(Vector3.Distance(flock.flockEnemy.position, boids[0].transform.position) > flock.enemyPanicDistance);
		Assert.Equal(Vector3.zero, boids[0].FleeEnemies());				// the enemy beyond its panic distance
		boids[0].LinkOut();												// out of the flock, it wanders on alone
		start = boids[0].transform.position;
		Frames(60);
		Assert.True(Vector3.Distance(start, boids[0].transform.position) > 1);
		AssertNoErrors();
	}

	// Rules: a creature notices the wolf within its panic distance and panics within its critical distance (a hare's
	// 12 and 10 m).
	[Theory]
	[InlineData(9, "Escape (PANIC)")]
	[InlineData(11, "Escape")]
	[InlineData(14, "Wander")]
	public void FleeAndPanicDistances(float distance, string state)
	{
		WolfWalker wolf = WolfAlone();
		// Spawn's two numbers are sideways and ahead of the wolf, which faces +z.
		GameObject prey = Spawn(Prefabs.Hare, wolf, 0, distance);
		Frames(5);
		Assert.Equal(state, State(prey.transform));
		AssertNoErrors();
	}

	// An elk below 15 health this far ahead of the wolf, facing it, after it has turned to stand its ground.
	static GameObject StandingElk(WolfWalker wolf, float ahead)
	{
		GameObject elk = Spawn(Prefabs.Elk, wolf, 0, ahead);
		// Turned to face the wolf.
		elk.transform.rotation = Quaternion.Euler(0, 180, 0);
		// Just under the 15 at which an elk stands its ground.
		Phys(elk).health = 14;
		Frames(10);
		Assert.Equal("StandingDefense", State(elk.transform));
		return elk;
	}

	// Rules: an elk below 15 health stands its ground against a wolf within 10 m, backing off and kicking the biter;
	// the wolf gone past 15 m, it wanders again.
	[Fact]
	public void BadlyHurtElkStandsItsGround()
	{
		WolfWalker wolf = WolfAlone();
		GameObject elk = StandingElk(wolf, 8);
		Frames(30);
		// It backed off from the 8 m it started at.
		Assert.True(Vector3.Distance(elk.transform.position, wolf.transform.position) > 8.5f);

		// Two metres, within kick reach.
		elk.transform.position = wolf.transform.position + new Vector3(0, 0, 2);
		elk.transform.rotation = Quaternion.identity;
		float health = Phys(wolf).health;
		Frames(1);
		Bite();
		Assert.InRange(health - Phys(wolf).health, 1.9f, 2.5f);

		// 40 m back, well past the 15 m at which it gives up.
		wolf.transform.position += new Vector3(0, 0, -40);
		Frames(10);
		Assert.Equal("Wander", State(elk.transform));
		AssertNoErrors();
	}

	// Rules: an elk turning to stand its ground breaks off the wolf's aim; aimed at again, its throat is in reach.
	[Fact]
	public void StandingElkIsAimedAtAndBittenAtTheThroat()
	{
		WolfWalker wolf = WolfAlone();
		GameObject elk = StandingElk(wolf, 2.5f);
		// Turning has dropped the wolf's aim.
		Assert.Null(Cursor3D.singleton.activeActionZone);
		AimAt(wolf.GetClosestActionZone(elk.transform).transform.position);
		Frames(2);
		Bite();
		Assert.True(Phys(elk).health < 14);
		AssertNoErrors();
	}

	// Rules: an elk's kick hurts only a biter within reach of its legs, and once per kick.
	[Theory]
	[InlineData(2.6f, 2)]
	[InlineData(3.2f, 0)]
	public void ElkKickHurtsOnlyWithinReachOncePerKick(float distance, float damage)
	{
		WolfWalker wolf = WolfAlone();
		GameObject elk = Spawn(Prefabs.Elk, wolf, 0, distance);
		Frames(1);
		float health = Phys(wolf).health;
		Bite();
		Assert.InRange(health - Phys(wolf).health, damage - 0.1f, damage + 0.2f);
		AssertNoErrors();
	}

	// Rules: a grizzly guarding its carcass notices an intruder; below 20 % health it runs for good instead.
	[Theory]
	[InlineData(0.22f, "Notice")]
	[InlineData(0.18f, "Seek")]
	public void GrizzlyFleesBelowAFifthOfItsHealth(float health, string state)
	{
		WolfWalker wolf = WolfAlone();
		Spawn(Prefabs.Carcass, wolf, 0, 20);
		GameObject grizzly = Spawn(Prefabs.Grizzly, wolf, 0, 19);
		Frames(30);
		Assert.Equal("Eating", State(grizzly.transform));
		Phys(grizzly).health = Phys(grizzly).maxHealth * health;
		Frames(2);
		// Now 12 m from the bear, close enough to be noticed.
		wolf.transform.position += new Vector3(0, 0, 7);
		Frames(40);
		Assert.Equal(state, State(grizzly.transform));
		AssertNoErrors();
	}

	// Rules: a carcass site sends coyotes only while fewer than ten are in the world.
	[Theory]
	[InlineData(9, 12)]
	[InlineData(10, 10)]
	public void CoyotesAreCappedPerWorld(int already, int after)
	{
		WolfWalker wolf = StartSinglePlayer();
		// Spread 5 m apart, away from the site.
		for (int i = 0; i < already; i++) Object.Instantiate(Prefabs.Coyote, new Vector3(100 + 5 * i, 0, 100), Quaternion.identity);
		CarcassTrigger site = GameObject.Find("Carcass Site Coyotes").GetComponent<CarcassTrigger>();
		site.maxCoyoteSpawnDelay = 0;
		wolf.transform.position = site.transform.position + new Vector3(0, 0, -12);
		Frames(180);
		Assert.Equal(after, Object.FindObjectsOfType(typeof(CoyoteFSM)).Length);
		AssertNoErrors();
	}

	// Rules: the idle mate hunts a nearby critter once below 90 % health and guards (then eats) a nearby carcass
	// below 75 %.
	[Theory]
	[InlineData(95, true, false, "MateIdle")]
	[InlineData(85, true, false, "MateHunting")]
	[InlineData(80, false, true, "MateIdle")]
	[InlineData(60, false, true, "MateGuardCarcass")]
	public void MateHuntsAndGuardsBelowItsThresholds(float health, bool hare, bool carcass, string state)
	{
		WolfWalker wolf = WolfAlone();
		MateFSM mate = Mate(wolf, 2, 0);
		Phys(mate).health = health;
		// Hare about 14 m off, carcass about 11 m, both near enough.
		if (hare) Spawn(Prefabs.Hare, wolf, 10, 10);
		if (carcass) Spawn(Prefabs.Carcass, wolf, 8, 8);
		Frames(10);
		Assert.Equal(state, State(mate));
		AssertNoErrors();
	}

	// Rules: the idle mate wags its tail beside the player and sniffs a player who has stood still for ten seconds
	// (not one who shifts now and then); after the sniff it wags again.
	[Fact]
	public void IdleMateWagsAndSniffsAStillPlayer()
	{
		WolfWalker wolf = WolfAlone();
		MateFSM mate = Mate(wolf, 1.5f, 0);
		Frames(30);
		Assert.True(mate.anim.IsPlaying("Tail_motion"));
		for (int i = 0; i < 8; i++)
		{
			// A 0.2 m shift every two seconds; eight of them cover sixteen seconds with no
			// ten-second stillness.
			wolf.transform.position += new Vector3(i % 2 == 0 ? 0.2f : -0.2f, 0, 0);
			Assert.False(Until(() => mate.anim.IsPlaying("Sniff_noses"), 60));
		}
		wolf.transform.position += new Vector3(1.5f, 0, 0);			// a step off, out of wagging reach
		// Eleven seconds, just past ten of stillness; the screen shows the clip drawn.
		Assert.True(Until(() => Screen().Contains("playing Sniff_noses"), 330));
		Frames(30);
		Assert.Contains("playing Sniff_noses", Screen());				// held, not cut off by its idle gait
		Assert.True(Until(() => !mate.anim.IsPlaying("Sniff_noses") && mate.anim.IsPlaying("Tail_motion"), 450));
		AssertNoErrors();
	}

	// Rules: the mate hunting elk slows to a trot when tired, and afterwards its seek is as strong as before.
	[Fact]
	public void MateElkHuntSlowsWhenTiredAndLeavesItsSpeedAsItWas()
	{
		WolfWalker wolf = WolfAlone();
		MateFSM mate = Mate(wolf, 3, 0);
		SteeringSeek seek = (SteeringSeek)mate.GetComponent(typeof(SteeringSeek));
		// Kept to check the hunt leaves it unchanged.
		float strength = seek.maxSpeed;
		Phys(mate).health = 85;
		GameObject elk = Spawn(Prefabs.Elk, wolf, 10, 10);
		Frames(10);
		Assert.Equal("MateElkHunting", State(mate));
		Phys(mate).energy = 90;
		Frames(10);
		// The trot is capped at 4.
		Assert.Equal(4, ((BoidBase)mate.GetComponent(typeof(BoidBase))).maxSpeed);
		Object.Destroy(elk);
		Frames(10);
		Assert.Equal("MateFollowPlayer", State(mate));
		Assert.Equal(strength, seek.maxSpeed);
		AssertNoErrors();
	}

	// Rules: an elk's escape, its rest and its regrouping each hand back to the state it was in.
	[Fact]
	public void ElkStatesRevertWhenDone()
	{
		WolfWalker wolf = WolfAlone();
		// 60 m ahead, far from the wolf, so only energy drives its state.
		GameObject elk = Spawn(Prefabs.Elk, wolf, 0, 60);
		Frames(3);
		// Spent, it recovers; restored to 60, it wanders again.
		Phys(elk).energy = 3;
		Frames(5);
		Assert.Equal("RecoverEnergy", State(elk.transform));
		Phys(elk).energy = 60;
		Frames(70);
		Assert.Equal("Wander", State(elk.transform));

		// Ten metres behind, then far off.
		wolf.transform.position = elk.transform.position - elk.transform.forward * 10;
		Frames(5);
		Assert.StartsWith("Escape", State(elk.transform));
		wolf.transform.position = new Vector3(1500, 0, 1300);
		Frames(5);
		Assert.Equal("Wander", State(elk.transform));
		AssertNoErrors();
	}

	// Rules: a creature or the mate left without its optional debug text lives as well.
	[Fact]
	public void CreaturesRunWithoutTheirDebugText()
	{
		WolfWalker wolf = WolfAlone();
		Spawn(Prefabs.Hare, wolf, -20, 40).GetComponent<HareFSM>().debugText = null;
		Spawn(Prefabs.Elk, wolf, 0, 40).GetComponent<ElkFSM>().debugText = null;
		Spawn(Prefabs.Grizzly, wolf, 20, 40).GetComponent<GrizzlyFSM>().debugText = null;
		Mate(wolf, 3, 0).debugText = null;
		Frames(5);
		AssertNoErrors();
	}

	// Rules: a grizzly running off for good runs on when the wolf it fled lies dead.
	[Fact]
	public void FleeingGrizzlyRunsOnPastADeadWolf()
	{
		WolfWalker wolf = WolfAlone();
		// Eight metres off and below a fifth of its health, so it runs for good.
		GameObject grizzly = Spawn(Prefabs.Grizzly, wolf, 0, 8);
		Phys(grizzly).health = Phys(grizzly).maxHealth * 0.18f;
		Assert.True(Until(() => State(grizzly.transform) == "Seek", 60));
		Phys(wolf).Kill();
		Vector3 from = grizzly.transform.position;
		Frames(30);
		// Over 2 m in one second: it runs on.
		Assert.True(Vector3.Distance(from, grizzly.transform.position) > 2);
		AssertNoErrors();
	}

	// Rules: a grizzly defending with no carcass left backs off a wolf right in front of it; out of its defense, it
	// runs free.
	[Fact]
	public void GrizzlyBacksOffThenRunsFree()
	{
		WolfWalker wolf = WolfAlone();
		GameObject carcass = Spawn(Prefabs.Carcass, wolf, 0, 20);
		GameObject grizzly = Spawn(Prefabs.Grizzly, wolf, 0, 19);
		Frames(30);
		wolf.transform.position += new Vector3(0, 0, 12);
		Assert.True(Until(() => State(grizzly.transform) == "Grizzly Defense", 100));
		Object.Destroy(carcass);
		// Two and a half metres in front of the bear.
		wolf.transform.position = grizzly.transform.position + grizzly.transform.forward * 2.5f;
		Assert.True(Until(() => State(grizzly.transform).StartsWith("Escape"), 150));
		Frames(60);
		Assert.True(Vector3.Distance(grizzly.transform.position, wolf.transform.position) > 8);
		AssertNoErrors();
	}

	// A thin post on the obstacle layer at this point.
	static void Post(Vector3 at)
	{
		GameObject post = new GameObject("Post");
		post.layer = Layers.obstacles;
		post.transform.position = at;
		// 0.3 m thick and 3 m tall.
		post.AddComponent<BoxCollider>().size = new Vector3(0.3f, 3, 0.3f);
	}

	// Rules: the look-ahead rays span the whole cone: a creature sees a thin post dead ahead, a legacy boid one on
	// the right edge of its cone.
	[Fact]
	public void LookAheadRaysSpanTheCone()
	{
		WolfWalker wolf = WolfAlone();
		GameObject elk = Spawn(Prefabs.Elk, wolf, 0, 40);
		Frames(1);
		// Ten metres dead ahead, along the centre ray.
		Post(elk.transform.position + elk.transform.forward * 10);
		Assert.NotEqual(Vector3.zero, elk.GetComponent<SteeringAvoidObstacles>().CalculateForce());

		Boid boid = GameObject.Find("Legacy Boid Flock").GetComponentInChildren<Boid>();
		boid.transform.position = new Vector3(1600, 0.5f, 1600);
		// Forward turned 15° to the right, 4 m out: the edge of the boid's cone.
		Post(boid.transform.position + boid.transform.rotation * Quaternion.Euler(0, 15, 0) * Vector3.forward * 4);
		Assert.NotEqual(Vector3.zero, boid.AvoidObstacles());
	}

	// Rules: prey flees every enemy within its panic distance at once.
	[Fact]
	public void PreyFleesEveryEnemyInReach()
	{
		WolfWalker wolf = WolfAlone();
		GameObject coyote = Spawn(Prefabs.Coyote, wolf, 0, -30);
		GameObject hare = Spawn(Prefabs.Hare, wolf, 0, 30);
		Frames(1);
		// The wolf 8 m to -x and a coyote 8 m to -z; fleeing both gives positive x and z, fleeing
		// one leaves the other near zero.
		wolf.transform.position = hare.transform.position + new Vector3(-8, 0, 0);
		coyote.transform.position = hare.transform.position + new Vector3(0, 0, -8);
		Vector3 flee = hare.GetComponent<SteeringFleeEnemies>().CalculateForce();
		Assert.True(flee.x > 0.5f && flee.z > 0.5f, flee.ToString());
		AssertNoErrors();
	}

	// Rules: a herd elk, or a legacy boid, on the same spot as another keeps a separation force and a place that are
	// numbers.
	[Fact]
	public void HerdMatesOnOneSpotKeepASaneSeparation()
	{
		StartSinglePlayer();
		ArrayList members = GameObject.Find("Elk Herd").GetComponent<FlockBase>().GetMembers();
		Transform a = ((Component)members[0]).transform, b = ((Component)members[1]).transform;
		// Zero distance between the two; the sum is NaN if any component is.
		b.position = a.position;
		Vector3 apart = b.GetComponent<SteeringSeparation>().CalculateForce();
		Assert.False(float.IsNaN(apart.x + apart.y + apart.z));

		Boid[] boids = GameObject.Find("Legacy Boid Flock").GetComponentsInChildren<Boid>();
		Frames(160);													// the boids have looked round for friends (every 5 s)
		boids[1].transform.position = boids[0].transform.position;
		apart = boids[1].Separation();
		// Run with the two boids still on one spot.
		boids[0].EnforceNonPenetrationConstraint();
		Vector3 at = boids[1].transform.position;
		Assert.False(float.IsNaN(apart.x + apart.y + apart.z + at.x + at.y + at.z));
	}
}
