// J7-J15: the player's wolf in the wild, from spawn to death: moving, the camera, targeting, biting, eating, howling
// with the mate, vitals and respawn, scent. Then the rules those rest on.
using UnityEngine;
using Xunit;

public class PlayerJobsTests : GameTest
{
	// The creature held still (its boid off).
	static Physiology Still(GameObject creature)
	{
		// With its boid off, the creature stays where it was spawned, so the distances and angles
		// below hold.
		creature.GetComponent<BoidBase>().SetBoidDisabled(true);
		return Phys(creature);
	}

	/// <summary>
	/// Drops height, so terrain and jumps do not count in horizontal distances.
	/// </summary>
	static Vector3 Flat(Vector3 v) { v.y = 0; return v; }

	// The scent capsule last laid by the creature (the one nearest it).
	static Transform LatestScentOf(Physiology creature)
	{
		Transform latest = null;
		// The capsule nearest the creature is taken as its newest one. The result is null when
		// there are no scents.
		foreach (Transform scent in GameObject.Find(" Scent Controller").transform)
			if (!latest || (scent.position - creature.transform.position).magnitude < (latest.position - creature.transform.position).magnitude)
				latest = scent;
		return latest;
	}

	// The wolf stands behind the creature's rear, close enough to bite it, facing it.
	static void BehindOf(WolfWalker wolf, Physiology prey, float distance)
	{
		// The wolf is placed distance units back along the prey's forward and faces the same way,
		// so the prey is straight ahead.
		wolf.transform.position = prey.transform.position - prey.transform.forward * distance;
		wolf.transform.rotation = prey.transform.rotation;
	}

	// J7: the wolf chosen in the menu stands at the spawn point with its sex, pelt, size and stat bonuses; the meters
	// show its name, health and energy; the compass turns with it.
	[Fact]
	public void SpawnsTheChosenWolf()
	{
		OpenMenu();
		Run("click Single Player");
		Frames(2);
		Run("click pelt_3");
		Run("click Female");
		Run("slide 3 0.8");								// strength up, the others down
		Frames(2);
		WolfWalker wolf = Play("Save Wolf & Play Game");
		Physiology phys = wolf.GetComponent<Physiology>();

		Assert.Equal(GameObject.Find("WolfPlayerSpawn").transform.position, wolf.transform.position);
		Assert.Equal(Sex.Female, phys.sex);
		Assert.Equal("pelt_3", wolf.transform.Find("Wolf_lobone").renderer.material.mainTexture.name);
		Assert.Equal(PlayerPrefs.GetFloat("Wolf Size"), wolf.transform.Find("Wolf").localScale.x, 3);
		// Raising strength trades speed for bite: bite damage above 5 and gallop speed under 8.
		Assert.True(wolf.initialBiteDamage > 5 && wolf.gallopSpeed < 8, wolf.initialBiteDamage + " " + wolf.gallopSpeed);
		string screen = Screen();
		Assert.Contains("Label: GrayWolf", screen);
		Assert.Contains("Label: Health 100%", screen);
		Assert.Contains("Label: Energy 100%", screen);

		Run("axis Horizontal 1 20");
		Frames(2);
		Assert.True(wolf.transform.eulerAngles.y > 30);
		// DeltaAngle handles the wrap at 360, so 359 against 2 counts as 3 degrees apart.
		Assert.InRange(Mathf.DeltaAngle(wolf.transform.eulerAngles.y, GameObject.Find("Compass Dial").transform.eulerAngles.y), -5, 5);
		AssertNoErrors();
	}

	// J8: forward the wolf trots, with "Always Run" it gallops (and tires faster), back it backs up, sideways it turns,
	// and "Leap" jumps it ahead; the gait animations follow.
	[Fact]
	public void TrotsGallopsBacksTurnsAndLeaps()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology phys = wolf.GetComponent<Physiology>();
		Animation anim = wolf.transform.Find("Wolf_lobone").animation;

		Run("axis Vertical 1 30");
		// xUnit's precision argument rounds both values to that many decimals, so this asks for
		// 4.0 to one decimal.
		Assert.Equal(4, wolf.rigidbody.velocity.magnitude, 1);
		Assert.True(anim.IsPlaying("Trot"));
		// Energy starts at 100, so this is what 30 frames of trotting cost.
		float trotCost = 100 - phys.energy;
		Run("press Always Run");
		Run("axis Vertical 1 30");
		Assert.Equal(8, wolf.rigidbody.velocity.magnitude, 1);
		Assert.True(anim.IsPlaying("Gallop"));
		// The total spent includes the trot. For example, a trot cost of 2 needs more than 6 in
		// all, so the gallop alone spent over 4.
		Assert.True(100 - phys.energy > 3 * trotCost, trotCost + " " + phys.energy);
		// Pressed again to turn the toggle off.
		Run("press Always Run");

		Frames(15);
		float z = wolf.transform.position.z;
		Run("axis Vertical -1 30");
		Assert.Equal(WolfAction.Backwards, wolf.currentAction);
		Assert.True(anim.IsPlaying("Walk_backwards"));
		// Backing up is slow: 30 frames move it only 0.5 to 1.2 units back.
		Assert.InRange(wolf.transform.position.z - z, -1.2f, -0.5f);

		Run("axis Horizontal 1 15");
		Assert.InRange(wolf.transform.eulerAngles.y, 20, 120);
		Frames(30);

		Vector3 before = wolf.transform.position;
		float energy = phys.energy;
		Run("press Leap");
		Frames(45);
		Assert.InRange(Flat(wolf.transform.position - before).magnitude, 3, 5);
		Assert.True(phys.energy < energy - 5, energy + " " + phys.energy);
		AssertNoErrors();
	}

	// Gallop and leap need energy: a tired wolf trots on "Always Run" (and still sets off from a standstill), and its
	// leap does nothing.
	[Fact]
	public void TiredWolfTrotsAndCannotLeap()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology phys = wolf.GetComponent<Physiology>();
		// Energy is set low enough that gallop and leap are refused.
		phys.energy = 30;
		Frames(2);
		Run("press Always Run");
		Run("axis Vertical 1 30");
		Assert.Equal(4, wolf.rigidbody.velocity.magnitude, 1);
		Assert.Equal(WolfAction.Trot, wolf.currentAction);

		Frames(15);
		Vector3 before = wolf.transform.position;
		Run("press Leap");
		Frames(45);
		Assert.Equal(before, wolf.transform.position);
		Assert.Equal(WolfAction.Idle, wolf.currentAction);
		AssertNoErrors();
	}

	// The steering sensitivity (Game Settings, 50 slow to 200 fast) sets how fast the keys turn a running wolf.
	[Fact]
	public void SteeringSensitivitySetsTheTurnRate()
	{
		WolfWalker wolf = StartSinglePlayer();
		PlayerControlState control = wolf.GetComponent<PlayerControlState>();
		Assert.Equal(control.GetDefaultRotationScale(), control.rotationScale);
		float[] turned = new float[2];
		float[] scales = { 50, 200 };
		// Forward is held through both measurements, so the wolf is running each time it turns.
		Input.SetAxis("Vertical", 1, 200);
		for (int i = 0; i < 2; i++)
		{
			control.SetRotationScale(scales[i]);
			Assert.Equal(scales[i], control.rotationScale);
			Frames(30);
			float start = wolf.transform.eulerAngles.y;
			Run("axis Horizontal 1 10");
			Frames(10);
			turned[i] = Mathf.DeltaAngle(start, wolf.transform.eulerAngles.y);
		}
		// Four times the scale must more than double the turn. The slow turn must still exceed 3
		// degrees, so it is not zero.
		Assert.True(turned[1] > 2 * turned[0] && turned[0] > 3, turned[0] + " " + turned[1]);
		// Values above 200 are clamped to 200.
		control.SetRotationScale(300);
		Assert.Equal(200, control.rotationScale);
	}

	// J9: the camera flies in from "Cam Start Pos" (space skips it), then follows behind the wolf; the wheel zooms,
	// "Orbit Toggle" lets the orbit keys swing it round, "f" puts it back behind.
	[Fact]
	public void CameraFliesInFollowsZoomsOrbitsAndResets()
	{
		OpenMenu();
		Run("click Single Player");
		Frames(2);
		Run("click Play Game");
		Frames(10);
		Transform rig = GameObject.Find("Cameras").transform;
		Assert.True(WolfCamera.flyingCamera);
		Assert.InRange((rig.position - GameObject.Find("Cam Start Pos").transform.position).magnitude, 0, 5);
		// Space cuts the fly-in short.
		Run("press space");
		Frames(30);
		Assert.False(WolfCamera.flyingCamera);
		Run("click Begin");
		Frames(3);
		Run("click Close");
		WolfWalker wolf = WolfWalker.singleton;

		Run("axis Horizontal 1 20");
		Run("axis Vertical 1 30");
		Frames(30);
		Vector3 back = Flat(wolf.transform.position - rig.position);
		Assert.InRange(back.magnitude, 2.5f, 3.5f);
		Assert.InRange(Vector3.Angle(back, wolf.transform.forward), 0, 10);

		// Scrolling down zooms out from about 3 to 7..9 units.
		Run("axis Mouse ScrollWheel -1 5");
		Assert.InRange(Flat(wolf.transform.position - rig.position).magnitude, 7, 9);

		Run("press Orbit Toggle");
		Run("axis Camera Orbit 1 30");
		Assert.InRange(Vector3.Angle(Flat(wolf.transform.position - rig.position), wolf.transform.forward), 20, 90);
		Run("press f");
		Frames(2);
		Assert.InRange(Vector3.Angle(Flat(wolf.transform.position - rig.position), wolf.transform.forward), 0, 5);
		AssertNoErrors();
	}

	// J10: moving the mouse sideways sweeps the cursor over the creatures in view, near or far; it picks the one under
	// it (the prey panel names it) and, once the mouse rests, the wolf locks on and turns to it. Walking into a
	// creature's autopilot zone locks on too, and the mate is sent to help.
	[Fact]
	public void CursorPicksLocksAndTheMateHelps()
	{
		WolfWalker wolf = StartSinglePlayer();
		// The elk is 10 across and 20 along: atan(10/20) ≈ 27°, which is the heading the 20..40
		// check below expects.
		Physiology elk = Still(Spawn(Prefabs.Elk, wolf, 10, 20));
		PlayerControlState control = wolf.GetComponent<PlayerControlState>();
		PreyData prey = (PreyData)Object.FindObjectOfType(typeof(PreyData));
		Frames(40);

		// Creatures nearer in the crowd are hovered first, so the cursor steps on until the elk is
		// hovered, at most 8 times.
		for (int i = 0; i < 8 && Cursor3D.hoverCreature != elk; i++)				// past the crowd ahead
			Run("mouse 5 0");
		Assert.Equal(elk, Cursor3D.hoverCreature);
		Frames(2);
		Assert.Equal("Elk", prey.nameText.text);
		// The mouse rests for 45 frames, which gives the lock time to set.
		Frames(45);
		Assert.Equal(elk.transform, control.GetLockTarget().root);
		Assert.InRange(wolf.transform.eulerAngles.y, 20, 40);
		Assert.Contains("GUIText: Elk", Screen());
		Assert.Contains("GUITexture: Prey Life Meter", Screen());

		// Four units off, 30° to the left of the wolf's heading.
		Vector3 left = Quaternion.Euler(0, -30, 0) * wolf.transform.forward * 4;
		Physiology hare = Still(Spawn(Prefabs.Hare, wolf, left.x, left.z));
		for (int i = 0; i < 10 && Cursor3D.hoverCreature != hare; i++)
			Run("mouse -4 0");								// a swing off the locked elk
		Assert.Equal(hare, Cursor3D.hoverCreature);
		Frames(45);
		Assert.Equal(hare.transform, control.GetLockTarget().root);

		Physiology coyote = Still(Spawn(Prefabs.Coyote, wolf, 0, -40));
		GameObject mate = Mate(wolf, 3, 3).gameObject;
		// A swing far off every creature drops the lock.
		Run("mouse 60 0");
		Frames(45);
		Assert.False(control.HasLock());
		Assert.DoesNotContain("GUIText: Hare", Screen());				// the panel has slid off the screen
		// Three units from the coyote puts the wolf inside its autopilot zone.
		wolf.transform.position = coyote.transform.position + new Vector3(0, 0, 3);
		Frames(3);
		Assert.Equal(coyote.transform, control.GetLockTarget().root);
		Assert.Equal("MateHunting", State(mate.transform));
		AssertNoErrors();
	}

	// The keys move the cursor at most half as fast as the mouse, to either side alike.
	[Fact]
	public void KeysMoveTheCursorAlikeBothWays()
	{
		WolfWalker wolf = StartSinglePlayer();
		Input.SetAxis("Vertical", 1, 100);
		Frames(20);
		float x = Cursor2D.position.x;
		Run("axis Horizontal 1 3");
		float right = Cursor2D.position.x - x;
		Frames(3);
		x = Cursor2D.position.x;
		Run("axis Horizontal -1 3");
		// Both ways cover the same 15 units in 3 frames.
		Assert.Equal(15, right, 1);
		Assert.Equal(-15, Cursor2D.position.x - x, 1);
	}

	// J11: "Bite" on the locked elk bites, and with forward held the wolf hangs on, hurting it over time; the elk kicks
	// back. Killed, the elk becomes a carcass and the kill counts (cow elk killed, experience).
	[Fact]
	public void BitesHangsOnAndKills()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology elk = Still(Spawn(Prefabs.Elk, wolf, 0, 30));
		Physiology phys = wolf.GetComponent<Physiology>();
		Frames(2);
		BehindOf(wolf, elk, 2);
		Frames(1);
		// Forward is held so the bite turns into hanging on.
		Input.SetAxis("Vertical", 1, 60);
		Run("press Bite");
		Assert.True(WolfWalker.isBiting());
		// The first bite takes initialBiteDamage off 100 (rounded to whole numbers).
		Assert.Equal(100 - wolf.initialBiteDamage, elk.health, 0);
		Assert.True(phys.health < 100);						// kicked
		Frames(30);
		Assert.True(WolfWalker.isBiting());
		// 30 frames of hanging on count as one second of sustained damage.
		Assert.Equal(100 - wolf.initialBiteDamage - wolf.sustainedDamagePerSecond, elk.health, 0);
		Assert.Contains("Audio: WolfPlayer(Clone) plays wolf_bite", log.ToString());

		elk.health = 0.05f;								// one more frame of the bite
		Frames(10);
		Assert.Equal(0, elk.health);
		// By then the dead elk has been destroyed, so it compares as false.
		Frames(40);
		Assert.False(elk);
		Assert.NotNull(GameObject.Find("Carcass(Clone)"));
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().cowElkKilled);
		// One cow elk is worth 100 experience.
		Assert.Equal(100, MissionFSM.main.GetExperience());
		Assert.Contains("Audio: Elk(Clone) plays elk_kick", log.ToString());
		AssertNoErrors();
	}

	// J11 as a player hunts: the galloping wolf, aimed with the mouse at the weakest hare of the warren, locks on, runs it
	// down as it bolts and bites it dead.
	[Fact]
	public void RunsDownAndKillsAFleeingHare()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology hare = null;												// the weakest: slowed by its wounds
		foreach (Physiology p in Object.FindObjectsOfType(typeof(Physiology))) if (p.isHare() && (!hare || p.health < hare.health)) hare = p;
		wolf.transform.position = hare.transform.position - Vector3.forward * 16;
		Frames(2);
		Run("hold Vertical 1");
		Run("press Always Run");
		PlayerControlState control = wolf.GetComponent<PlayerControlState>();
		// At most 600 steps, ending once the hare is destroyed or dead.
		for (int i = 0; i < 600 && hare && hare.health > 0; i++)
		{
			// Every 15th step re-aims if the lock is lost or on another creature. Otherwise a bite
			// is tried every 6th step while within 4 units.
			if (i % 15 == 0 && (!control.HasLock() || control.GetLockTarget().root != hare.transform))
				AimAt(hare.transform.position);
			else Run(i % 6 == 0 && Vector3.Distance(wolf.transform.position, hare.transform.position) < 4 ? "press Bite" : "frames 1");	// in reach
		}
		Assert.True(!hare || hare.health <= 0);
		// A hare is worth 10 experience.
		Assert.Equal(10, MissionFSM.main.GetExperience());
		// "hold" lasts until released.
		Run("release Vertical");
	}

	// A bite needs a target in reach: nothing locked, or a locked elk too far, gives no bite; and after a bite the wolf
	// rests a moment before the next.
	[Fact]
	public void BiteNeedsATargetInReachAndRests()
	{
		WolfWalker wolf = StartSinglePlayer();
		Run("press Bite");
		Assert.False(WolfWalker.isBiting());

		Physiology elk = Still(Spawn(Prefabs.Elk, wolf, 0, 30));
		Frames(2);
		// At 4 units the elk is locked but out of biting reach. At 2 it is in reach.
		BehindOf(wolf, elk, 4);
		Frames(1);
		Assert.True(wolf.GetComponent<PlayerControlState>().HasLock());
		Run("press Bite");
		Assert.False(WolfWalker.isBiting());
		Assert.Equal(100, elk.health);

		BehindOf(wolf, elk, 2);
		Frames(1);
		Run("press Bite");									// forward not held: one bite, then it lets go
		Frames(2);
		float bitten = elk.health;
		Assert.True(bitten < 100);
		Assert.False(WolfWalker.isBiting());
		// Still resting after 30 frames, so this press does no harm. After 60 more, the next one
		// bites.
		Frames(30);
		Run("press Bite");
		Assert.Equal(bitten, elk.health);
		Frames(60);
		Run("press Bite");
		Assert.True(elk.health < bitten);
	}

	// J12: "Bite" on a carcass eats: the carcass's food goes into health and energy; eaten up, it sinks away. A full
	// wolf is told so and does not eat.
	[Fact]
	public void EatsTheCarcassUntilItVanishes()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology phys = wolf.GetComponent<Physiology>();
		GameObject carcass = (GameObject)Object.Instantiate(Prefabs.Carcass, wolf.transform.position + new Vector3(0, 0, 2), Quaternion.identity);
		Carcass food = carcass.GetComponentInChildren<Carcass>();
		food.foodPoints = 30;
		Frames(2);
		Run("press Bite");
		Frames(2);
		// Health and energy are both at 100, so the bite is refused and no food is taken.
		Assert.Contains("Label: You are already full", Screen());
		Assert.Equal(30, food.foodPoints);

		phys.health = 50;
		phys.energy = 50;
		Frames(90);
		Run("press Bite");
		Assert.Equal(WolfAction.Eat, wolf.currentAction);
		Frames(60);
		// 60 frames ate 20 points (30 down to 10), and health and energy each rose by about 20
		// from 50.
		Assert.Equal(10, food.foodPoints, 0);
		Assert.InRange(phys.health, 69, 72);
		Assert.InRange(phys.energy, 69, 73);
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().carcassesFed);

		Frames(90);
		Run("press Bite");
		Frames(150);
		Assert.False(carcass);
		AssertNoErrors();
	}

	// J13: "Howl" plays the howl and its sound, and the mate howls back; a howl on the run is not taken.
	[Fact]
	public void HowlsAndTheMateAnswers()
	{
		WolfWalker wolf = StartSinglePlayer();
		GameObject mate = Mate(wolf, 3, 3).gameObject;
		Frames(10);
		// Forward for 20 frames, so the first howl is pressed at a trot.
		Input.SetAxis("Vertical", 1, 20);
		Frames(10);
		Run("press Howl");
		Assert.Equal(WolfAction.Trot, wolf.currentAction);
		// The held frames run out here, so the wolf is standing for the next howl.
		Frames(20);

		Run("press Howl");
		Assert.Equal(WolfAction.Howl, wolf.currentAction);
		Assert.True(wolf.transform.Find("Wolf_lobone").animation.IsPlaying("Howl"));
		Assert.Contains("Audio: WolfBite plays wolf_howl", log.ToString());
		// Only one howl sound: the press at a trot played none.
		Assert.Equal(1, log.ToString().Split("plays wolf_howl").Length - 1);
		Frames(75);
		Assert.Contains("plays mate_howl", log.ToString());
		Assert.True(mate.transform.Find("Wolf_lobone").animation.IsPlaying("Howl"));
		AssertNoErrors();
	}

	// J14: hurt to death, the wolf falls and the camera glides to the observer point; a new wolf spawns beside the
	// body with the meters full, the mate now follows it, the death is counted, and the new wolf runs once the camera
	// is back. The same with the help window open when the wolf dies.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DiesAndRespawnsWithTheMate(bool helpOpen)
	{
		WolfWalker wolf = StartSinglePlayer();
		GameObject mate = Mate(wolf, 3, 3).gameObject;
		Frames(10);
		if (helpOpen) Run("press Help");
		// 500 exceeds full health, so the wolf dies at once.
		wolf.GetComponent<Physiology>().Damage(500);
		Frames(2);
		Assert.True(wolf.GetIsDead());
		Assert.True(wolf.transform.Find("Wolf_lobone").animation.IsPlaying("Fall_down_die"));
		if (!helpOpen) Assert.Contains("Label: Health 0%", Screen());
		float glide = 99;									// the camera's last distance to the observer point
		// Distance is sampled only while the dead wolf is still the player, so glide keeps the
		// last reading before the respawn.
		for (int i = 0; i < 600 && WolfWalker.singleton == wolf; i++)
		{
			Frames(1);
			if (WolfWalker.singleton == wolf) glide = (Camera.main.transform.position - wolf.deathCameraDestination.position).magnitude;
		}
		Assert.True(glide < 0.1f, glide.ToString());
		WolfWalker next = WolfWalker.singleton;
		Assert.NotEqual(wolf, next);
		// The new wolf spawns 10 units along -x from the body.
		Assert.Equal(wolf.transform.position - new Vector3(10, 0, 0), next.transform.position);
		Assert.Equal(mate, next.mate);
		Assert.Equal(next.GetComponent<WolfFSM>(), mate.GetComponent<MateFSM>().GetMate());
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().deaths);

		// The help window is closed again before input is given.
		if (helpOpen) Run("press Help");
		Frames(60);
		Run("press space");
		Frames(30);
		Assert.Contains("Label: Health 100%", Screen());
		Vector3 start = next.transform.position;
		Run("axis Vertical 1 30");
		Assert.True((next.transform.position - start).magnitude > 3);
		AssertNoErrors();
	}

	// J15: a walking elk lays scent; "Scent Toggle" puts the view at the wolf's nose in gray, with the scents in it
	// shown; over the trail the read-out names the scent and its age; toggled off, all is as before.
	[Fact]
	public void ScentViewReadsTheTrail()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology elk = Phys(Spawn(Prefabs.Elk, wolf, 0, 40));
		// 120 frames of walking let the elk lay scent.
		Frames(120);
		Transform scent = LatestScentOf(elk);
		Assert.StartsWith("Female Elk", scent.name);
		// Scents are hidden outside the scent view.
		Assert.False(scent.gameObject.active);

		Run("press Scent Toggle");
		Frames(2);
		Assert.True(Camera.main.GetComponent<GrayscaleEffect>().enabled);
		Assert.True(scent.gameObject.active);
		Assert.Contains("Box: No Scent", Screen());
		// 1.5 units behind the capsule, facing along it, so it is right at the nose.
		wolf.transform.position = scent.position - scent.forward * 1.5f;
		wolf.transform.rotation = scent.rotation;
		Frames(3);
		Assert.Contains("Box: Female Elk / Just Now", Screen());

		Run("press Scent Toggle");
		Frames(2);
		Assert.False(Camera.main.GetComponent<GrayscaleEffect>().enabled);
		Assert.False(scent.gameObject.active);
		Assert.DoesNotContain("Just Now", Screen());
		AssertNoErrors();
	}

	// A scent lasts as long as the trail's particles, then the controller removes it.
	[Fact]
	public void ScentsExpire()
	{
		WolfWalker wolf = StartSinglePlayer();
		Physiology elk = Phys(Spawn(Prefabs.Elk, wolf, 0, 40));
		ParticleEmitter trail = elk.transform.Find("Scent Trail").particleEmitter;
		Frames(100);
		Transform scent = LatestScentOf(elk);
		ScentInfo info = scent.GetComponent<ScentInfo>();
		Assert.Equal("Just Now", info.GetAgeString());
		// The scent is made 90 seconds older.
		info.timeLaid -= 90;
		Assert.Equal("1 Minute Ago", info.GetAgeString());
		Frames(20);
		Assert.True(scent);
		// Its age now exceeds the trail's particle lifetime.
		info.timeLaid -= trail.maxEnergy;
		Frames(20);
		Assert.False(scent);
	}
}
