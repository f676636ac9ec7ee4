// J23-J27: missions (carcass, pickups, elk hunt), the territory challenge, courtship, music; then the rules they rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MissionJobsTests : GameTest
{
	static readonly Vector3 coyoteSite = new Vector3(900, 0, 1050), hareArea = new Vector3(950, 0, 850),
		coyoteArea = new Vector3(800, 0, 1000), away = new Vector3(1000, 0, 1000);

	static MissionFSM Mission { get { return MissionFSM.main; } }
	static string MissionState { get { return Mission.CurrentState().StateName(); } }
	static string Track { get { return ((MusicFSM)GameObject.Find("MusicManager").GetComponent(typeof(MusicFSM))).GetCurrentTrack(); } }
	static int Count(System.Type t) { return Object.FindObjectsOfType(t).Length; }
	/// <summary>
	/// GameObject.Find gives null for an unknown name, so this throws NullReferenceException, not a
	/// null result.
	/// </summary>
	static T Find<T>(string name) where T : Component { return (T)GameObject.Find(name).GetComponent(typeof(T)); }

	static void Go(WolfWalker wolf, Vector3 to, int frames)
	{
		// The wolf is teleported, and triggers fire during the frames that follow.
		wolf.transform.position = to;
		Frames(frames);
	}

	static List<string> Buttons()
	{
		List<string> b = new List<string>();
		// "Button: " is eight characters, which Substring(8) strips.
		foreach (string l in Screen().Split('\n')) if (l.Trim().StartsWith("Button: ")) b.Add(l.Trim().Substring(8));
		return b;
	}

	// Into the Slough Creek territory, facing its stranger; the stranger gets this temper (and sex), then the
	// player greets it. npcsMet 3 brings a dispersal wolf.
	static SocialController Greet(WolfWalker wolf, float temper, int npcsMet, Sex sex)
	{
		StrangerWolfTrigger trigger = Find<StrangerWolfTrigger>("Slough Creek Stranger Trigger");
		// The count is set before entering, since it decides which stranger comes.
		trigger.SetNPCsMet(npcsMet);
		// Turned to 180 degrees, the wolf faces the stranger ahead of it.
		wolf.transform.rotation = Quaternion.Euler(0, 180, 0);
		Go(wolf, new Vector3(1250, 0, 1005), 10);
		Run("click OK");								// the territory tutorial
		Frames(3);
		Physiology stranger = Phys(GameObject.FindWithTag("SocialWolf").transform);
		stranger.naturalAggressiveness = temper;
		stranger.sex = sex;
		trigger.DoInstantiate(true);					// as on entering: the encounter takes the stranger as it is now
		SocialController social = (SocialController)trigger.GetComponentInChildren(typeof(SocialController));
		social.actionTime = 0.5f;						// shorter turns
		Run("press Bite");
		Frames(3);
		return social;
	}

	/// <summary>
	/// Any of these texts on screen means the encounter has ended.
	/// </summary>
	static readonly string[] endings = { "ran away", "You died", "You killed", "rejected you", "becomes your mate", "You left", "You submitted" };

	// Clicks the choice and waits for the stranger's turn to end: the choices come back or the encounter ends.
	static void Choose(string choice)
	{
		Run("click " + choice);
		// Waits up to 80 × 15 frames while no choices show, or the clicked one still shows. It
		// leaves the loop once the window closes, and returns at once on an ending so the caller
		// reads the ending screen.
		for (int i = 0; i < 80 && (Buttons().Count == 0 || Buttons().Contains(choice)); i++)
		{
			string screen = Screen();
			if (!screen.Contains("[Window]")) break;
			foreach (string end in endings) if (screen.Contains(end)) return;
			Frames(15);
		}
		Frames(15);
	}

	/// <summary>
	/// n counts from 1.
	/// </summary>
	static void Choose(int n) { Choose(Buttons()[n - 1]); }

	/// <summary>
	/// Splitting on "(heart)" gives one piece more than there are hearts. "a(heart)b(heart)" gives
	/// 3 pieces, so 2 hearts.
	/// </summary>
	static int Hearts() { return Screen().Split(new string[] { "(heart)" }, System.StringSplitOptions.None).Length - 1; }

	// Until the encounter is over and a stranger that walks off is gone.
	static void Finish(SocialController social)
	{
		// Waits up to 100 × 15 frames for the encounter to end.
		for (int i = 0; i < 100 && social.isActive; i++) Frames(15);
		// Then waits while a stranger exists and is not at 1250, 0, 1000.
		for (int i = 0; i < 40 && GameObject.FindWithTag("SocialWolf") && GameObject.FindWithTag("SocialWolf").transform.position != new Vector3(1250, 0, 1000); i++) Frames(15);
	}

	[Fact]
	public void CarcassSiteLaysACarcassAndCoyotesComeToDefendItFrom()
	{
		WolfWalker wolf = StartSinglePlayer();
		// With no delay, the coyotes come within the 160 frames waited below.
		Find<CarcassTrigger>("Carcass Site Coyotes").maxCoyoteSpawnDelay = 0;
		Go(wolf, coyoteSite, 10);
		// On arrival there is one carcass and no coyotes yet.
		Assert.Equal(1, GameObject.FindGameObjectsWithTag("Carcass").Length);
		Assert.Equal(0, Count(typeof(CoyoteFSM)));
		Frames(160);
		Assert.Equal("DefendCarcass", MissionState);
		Assert.Equal(3, Count(typeof(CoyoteFSM)));

		Phys(wolf).Damage(500);								// a death at the site is no leaving it: the Death sting plays on
		Frames(70);
		Assert.Equal("DefendCarcass", MissionState);
		Assert.Equal("Death", Track);
		AssertNoErrors();
	}

	[Fact]
	public void ElkHuntZoneLeadsIntoTheHuntAndTheKillEndsIt()
	{
		WolfWalker wolf = StartSinglePlayer();
		// Elk are counted first, so the hunt's six can be told apart from the herds.
		int elk = Count(typeof(ElkFSM));
		Go(wolf, new Vector3(1000, 0, 1140), 10);
		Assert.Contains("Elk Hunt", Screen());
		Assert.True(CompassController.main.activeMissionIcon.enabled);
		Assert.NotNull(GameObject.Find("Scent Spoke(Clone)"));
		Run("click OK");
		Frames(160);
		Assert.Contains("plays Elk Bugle", log.ToString());
		Go(wolf, GameObject.Find("Elk Hunt Trigger").transform.position + new Vector3(0, 0, -20), 70);
		Assert.Equal("ElkHunting", MissionState);
		Assert.Equal(elk + 6, Count(typeof(ElkFSM)));
		Assert.Equal(1, Mission.GetPlayerStats().elkHunts);
		Assert.Contains("Audio: Chase plays Chase", log.ToString());

		// The kill ends the hunt; scavengers come for its one carcass.
		ElkFSM prey = null;
		// The nearest elk is picked; !prey is true while none has been chosen.
		foreach (ElkFSM e in Object.FindObjectsOfType(typeof(ElkFSM))) if (!prey || Vector3.Distance(e.transform.position, wolf.transform.position) < Vector3.Distance(prey.transform.position, wolf.transform.position)) prey = e;
		Go(wolf, prey.transform.position + new Vector3(2, 0, 0), 2);
		Phys(prey).Damage(10000);
		Frames(90);
		Assert.Equal("DefendCarcass", MissionState);
		// The kill leaves exactly one carcass.
		Assert.Equal(1, GameObject.FindGameObjectsWithTag("Carcass").Length);
		AssertNoErrors();
	}

	[Fact]
	public void TerritoryChallengePlaysOutUntilTheStrangerLeaves()
	{
		WolfWalker wolf = StartSinglePlayer();
		SocialController social = Greet(wolf, 0.5f, 0, Sex.Male);
		// The choices and their order are checked exactly.
		Assert.Equal(new List<string> { "Back away slowly", "Stare at the wolf", "Hold still and watch", "Tuck your tail" }, Buttons());
		Assert.Equal("Wary", Track);
		Choose("Hold still and watch");
		Assert.Contains("Label: Tuck your tail", Screen());			// the stranger gives way
		Choose("Stand still");
		Finish(social);
		Assert.False(GameObject.FindWithTag("SocialWolf"));				// it ran off and is gone
		Assert.Equal("Walkabout", MissionState);
		Assert.Equal(50, Mission.GetExperience());						// once for its submission
		Assert.Equal(1, Mission.GetPlayerStats().strangerWolfSurvivals);
		Assert.True(wolf.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void CourtshipMakesTheDispersalWolfTheNamedMate()
	{
		WolfWalker wolf = StartSinglePlayer();
		SocialController social = Greet(wolf, 0.5f, 3, Sex.Female);
		Assert.Equal("Dispersal", Phys(GameObject.FindWithTag("SocialWolf").transform).packName);
		for (int hearts = 1; hearts <= 5; hearts++)
		{
			Choose(social.GetAffiliativeLevelText());
			// Each affiliative choice adds exactly one heart.
			Assert.Equal(hearts, Hearts());
		}
		Assert.Contains("This wolf becomes your mate", Screen());
		Run("press backspace 6");
		Run("type Luna");
		Run("click Leave Arena");
		Finish(social);
		Assert.Equal("Luna", Phys(wolf.mate.transform).creatureName);
		Assert.True(Mission.GetMaritalStatus());
		Assert.True(CompassController.main.HasMate());
		Assert.Contains("Mate: health", Screen());
		Assert.Equal(1, Mission.GetPlayerStats().dispersalMateEncounters);
		Assert.Contains("Stranger Wolf(Clone) plays Wolf Sniff", log.ToString());	// the stranger's own voice
		Assert.Contains("Family Theme plays Family Theme", log.ToString());
		AssertNoErrors();
	}

	[Fact]
	public void MusicTakesTheVolumeSettingFromTheOptions()
	{
		StartSinglePlayer();
		Run("press Options");
		Run("click Game Settings");
		Frames(1);
		Run("slide 3 0.25");
		Run("click Close");
		Run("click Resume Game");
		// Ninety frames let the exploration track start, and it takes the stored volume.
		Frames(90);
		Assert.Equal("Exploration-Open", Track);
		Assert.Equal(0.25f, GameObject.Find("Exploration-Open").audio.volume, 3);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("Music Volume"), 3);
	}

	[Fact]
	public void OnePickupMissionAtATime()
	{
		WolfWalker wolf = StartSinglePlayer();
		WalkaboutState walkabout = (WalkaboutState)Mission.GetComponent(typeof(WalkaboutState));
		int hares = Count(typeof(HareFSM));
		Go(wolf, hareArea, 5);
		Assert.True(walkabout.IsInPickupMission());
		Assert.Equal(hares + 3, Count(typeof(HareFSM)));
		// The coyote area fires while the hares run, and must bring no coyotes.
		Mission.OnCoyoteAreaTrigger(GameObject.Find("Coyote Area"));		// the other area, while the hares run
		Frames(5);
		Assert.Equal(0, Count(typeof(CoyoteFSM)));
		Go(wolf, away, 5);
		// Leaving the hare area ends the pickup mission, so the coyote area works again.
		Assert.False(walkabout.IsInPickupMission());
		Go(wolf, coyoteArea, 5);
		Assert.Equal(2, Count(typeof(CoyoteFSM)));
		Go(wolf, hareArea, 5);													// the hares came once
		Assert.Equal(hares + 3, Count(typeof(HareFSM)));
	}

	[Fact]
	public void CoyoteCapKeepsScavengersFromTheCarcass()
	{
		WolfWalker wolf = StartSinglePlayer();
		// With the cap at 2 and two coyotes placed far off, the cap is full before the site is
		// reached. No coyote is added and no defence starts.
		Mission.maxCoyotesInTheWorld = 2;
		for (int i = 0; i < 2; i++) Object.Instantiate(Prefabs.Coyote, away + new Vector3(i * 3, 0, -300), Quaternion.identity);
		Find<CarcassTrigger>("Carcass Site Coyotes").maxCoyoteSpawnDelay = 0;
		int coyotes = Count(typeof(CoyoteFSM));
		Go(wolf, coyoteSite, 170);
		Assert.Equal(coyotes, Count(typeof(CoyoteFSM)));
		Assert.Equal("Walkabout", MissionState);
	}

	[Theory]
	[InlineData("carcass site, before the coyotes")]
	[InlineData("carcass site, defending")]
	[InlineData("elk hunt")]
	public void LeavingCancelsTheMission(string mission)
	{
		WolfWalker wolf = StartSinglePlayer();
		Find<CarcassTrigger>("Carcass Site Coyotes").maxCoyoteSpawnDelay = 0;
		// Coyotes already spawned stay after leaving: three when defending, none otherwise.
		int coyotes = mission == "carcass site, defending" ? 3 : 0;
		if (mission == "elk hunt")
		{
			Go(wolf, new Vector3(1000, 0, 1140), 10);					// the zone places the hunt's trigger
			Run("click OK");
			Go(wolf, GameObject.Find("Elk Hunt Trigger").transform.position, 10);
			Assert.Equal("ElkHunting", MissionState);
		}
		else
		{
			// Thirty frames are too few for the coyotes; 160 are enough.
			Go(wolf, coyoteSite, coyotes == 0 ? 30 : 160);
			Assert.Equal(coyotes == 0 ? "Walkabout" : "DefendCarcass", MissionState);
		}
		// Leaving, with 160 frames away, must return the mission to Walkabout.
		Go(wolf, away, 160);
		Assert.Equal("Walkabout", MissionState);
		Assert.Equal(coyotes, Count(typeof(CoyoteFSM)));
	}

	// By the stranger's temper (its level) and the player's choices: who leaves, and what the mission records.
	// Rules: a stranger on its third level bites a player who keeps its distance.
	[Fact]
	public void StrangerOnItsThirdLevelBitesAPlayerKeepingItsDistance()
	{
		WolfWalker wolf = StartSinglePlayer();
		Greet(wolf, 0.8f, 0, Sex.Male);
		Assert.Contains("Label: The wolf growls, hackles up", Screen());
		float health = Phys(wolf).health;
		Choose("Keep your distance");
		Assert.True(Phys(wolf).health < health - 1, Screen());
		AssertNoErrors();
	}

	[Theory]
	[InlineData(0.2f, "3", "The wolf ran away", 25, 0)]				// calm: holding firm makes it go
	[InlineData(0.5f, "2 2", "The wolf ran away", 50, 0)]			// wary: staring it down, it gives way, then goes
	[InlineData(0.5f, "1", "", 0, 0)]								// the player backs off; the stranger stays
	[InlineData(0.95f, "4 4", "", 0, 1)]								// furious: submitting twice brings the attack
	[InlineData(0.95f, "2", "You killed the stranger", 0, 0)]		// a weak stranger falls to the attack
	public void EncounterOutcomesFollowTheChoicesAndTheStrangersLevel(float temper, string choices, string result, int experience, int deaths)
	{
		WolfWalker wolf = StartSinglePlayer();
		SocialController social = Greet(wolf, temper, 0, Sex.Male);
		Physiology stranger = social.npcWolf;
		// Low health makes the attack fatal.
		if (deaths == 1) Phys(wolf).health = 10;
		// A stranger at 10 health falls to the attack.
		if (result == "You killed the stranger") stranger.health = 10;
		// Choices are 1-based button positions, taken in turn.
		foreach (string n in choices.Split(' ')) Choose(int.Parse(n));
		if (temper == 0.5f && choices == "2 2") Assert.Contains("Label: Stalk toward the wolf", Screen());	// it fell back one level, not two
		if (result != "") Assert.Contains(result, Screen());
		Finish(social);
		Assert.Equal(experience, Mission.GetExperience());
		Assert.Equal(deaths, Mission.GetPlayerStats().deaths);
		// A destroyed stranger converts to false.
		Assert.Equal(choices == "1", (bool)stranger);							// only a stranger the player left stays
		Assert.False(social.isActive);
	}

	[Theory]
	[InlineData(Sex.Female, "The wolf rejected you as a mate")]		// one wrong (aggressive) try is all a shy wolf allows
	[InlineData(Sex.Male, "The wolf growls, hackles up")]			// the same sex
	public void CourtshipNeedsTheRightChoicesAndAWolfOfTheOtherSex(Sex sex, string result)
	{
		WolfWalker wolf = StartSinglePlayer();
		SocialController social = Greet(wolf, 0.8f, 3, sex);
		if (sex == Sex.Male)
		{
			Assert.Contains("Keep your distance", Buttons());				// a territorial encounter instead
			Assert.Contains(result, Screen());
			return;
		}
		// Up to four tries with the second button; none may add a heart.
		for (int i = 0; i < 4 && social.isActive && Buttons().Count > 0; i++)
		{
			Choose(Buttons()[1]);
			Assert.Equal(0, Hearts());
			if (Screen().Contains(result)) break;
		}
		Assert.Contains(result, Screen());
		Finish(social);
		Assert.False(wolf.mate);
		Assert.False(Mission.GetMaritalStatus());
	}

	// A female wolf that dies in a territory and comes back inside it meets the stranger as herself: a female
	// dispersal wolf is a rival, not a suitor.
	[Fact]
	public void RespawnedFemaleMeetsAFemaleStrangerAsARival()
	{
		OpenMenu();
		Run("click Single Player");
		Frames(2);
		Run("click Female");
		WolfWalker wolf = Play("Save Wolf & Play Game");
		Find<StrangerWolfTrigger>("Slough Creek Stranger Trigger").SetNPCsMet(3);
		Go(wolf, new Vector3(1250, 0, 1005), 10);
		Run("click OK");
		Phys(GameObject.FindWithTag("SocialWolf").transform).sex = Sex.Female;
		Phys(wolf).Damage(500);
		// Waits up to 900 frames for the respawn to replace the walker.
		for (int i = 0; i < 900 && WolfWalker.singleton == wolf; i++) Frames(1);
		wolf = WolfWalker.singleton;
		wolf.transform.rotation = Quaternion.Euler(0, 180, 0);
		Go(wolf, new Vector3(1250, 0, 1005), 10);
		Run("click OK");									// the tutorial again: a new wolf
		Frames(3);
		Run("press Bite");
		Frames(3);
		Assert.Contains("Trot away", Buttons());
		// A rival offers no affiliative choice.
		Assert.DoesNotContain(Find<SocialController>("Social Arena").GetAffiliativeLevelText(), Buttons());
	}

	[Fact]
	public void StrangersComeFromThePackUntilEnoughWereMetThenDispersalWolves()
	{
		StartSinglePlayer();
		StrangerWolfTrigger trigger = Find<StrangerWolfTrigger>("Slough Creek Stranger Trigger");
		trigger.DoInstantiate(true);
		Physiology first = Phys(GameObject.FindWithTag("SocialWolf").transform);
		Assert.Equal("Slough Creek", first.packName);
		Object.Destroy(first.gameObject);
		// Destroy takes effect at the end of the frame, so the next FindWithTag cannot return the
		// first stranger.
		Frames(1);
		// At the threshold, the next stranger is a dispersal wolf.
		trigger.SetNPCsMet(trigger.GetDispersalThreshold());
		trigger.DoInstantiate(true);
		Assert.Equal("Dispersal", Phys(GameObject.FindWithTag("SocialWolf").transform).packName);
		for (int i = 0; i < 30; i++)						// random wolves: within 0.3 of the base temper (0.5)
			Assert.InRange(Phys(Prefabs.Dispersal.InstantiateRandomWolf(trigger.transform).transform).naturalAggressiveness, 0.2f, 0.8f);
	}

	[Theory]
	[InlineData(MissionFSM.Event.StrangerWolfStarted, "Forboding")]
	[InlineData(MissionFSM.Event.PlayerWolfDied, "Death")]
	[InlineData(MissionFSM.Event.SocialMateAdded, "Family Theme")]
	public void MusicFollowsMissionEvents(MissionFSM.Event e, string track)
	{
		StartSinglePlayer();
		Frames(70);											// the theme has faded into exploration
		Mission.RegisterEvent(e);
		// Seventy frames let the event's track take over.
		Frames(70);
		Assert.Equal(track, Track);
	}
}
