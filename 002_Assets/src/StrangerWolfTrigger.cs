using System;
using UnityEngine;

// The territory of a stranger pack. A player wolf entering it asks MissionFSM for the StrangerWolf mission, which
// answers with DoInstantiate; on true a stranger of the pack waits by the SocialController below for the player's
// greeting. Once this territory's strangers met reach the dispersal threshold, and while no first mate was found,
// a wolf of the "Dispersal" pack comes instead, which may court the player.
[Serializable()]
public class StrangerWolfTrigger : MonoBehaviour
{
	public NPCPackDefinition npcPackPrefab;
	public NPCPackDefinition dispersalPackPrefab;
	public int dispersalThreshold = 3;
	/// <summary>
	/// This is static, so every territory shares it: once a first mate is found, no trigger sends a
	/// dispersal wolf.
	/// </summary>
	private static bool firstMateFound = false;
	private int npcsMet = 0;
	private NPCPackDefinition pack;
	private GameObject npc;
	private Physiology stranger;
	private SocialController social;
	private MissionFSM missionManager;

	public static void SetFirstMateFound(bool found)
	{
		firstMateFound = found;
	}

	public int GetNPCsMet()
	{
		return this.npcsMet;
	}

	public void SetNPCsMet(int met)
	{
		this.npcsMet = met;
	}

	public int GetDispersalThreshold()
	{
		return this.dispersalThreshold;
	}

	public void SetDispersalThreshold(int threshold)
	{
		this.dispersalThreshold = threshold;
	}

	public void Start()
	{
		this.missionManager = ((MissionFSM)(GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM))));
		this.social = (SocialController)GetComponentInChildren(typeof(SocialController));
		// The pack lives in the level under its own name, where saved games find its members
		this.pack = (NPCPackDefinition)Instantiate(this.npcPackPrefab);
		firstMateFound = false;	// a new game; a loaded one sets it after
	}

	public void OnTriggerEnter(Collider coll)
	{
		// Only the server or an offline game runs the missions; clients ignore the trigger.
		if (Network.isClient) return;
		if (coll.tag == "Player")
			this.missionManager.OnStrangerWolfAreaTrigger(this.gameObject);
	}

	public void OnTriggerExit(Collider coll)
	{
		if (Network.isClient) return;
		// Leaving during a greeting does not cancel the mission; EndEncounter cancels it instead.
		if (coll.tag == "Player" && !this.social.isActive)
			this.missionManager.CancelStrangerWolfMission(this.gameObject);
	}

	public void DoInstantiate(bool doit)
	{
		// While a greeting is running, the stranger already there is kept and not replaced.
		if (!doit || this.social.isActive) return;
		// A wolf that is still alive from an earlier visit is reused, so the same stranger waits
		// again.
		if (!this.npc)
		{
			// The dispersal test comes first. With the default threshold of 3, the fourth and
			// later visits bring a dispersal wolf until a first mate is found.
			if (this.npcsMet >= this.dispersalThreshold && !firstMateFound)
				this.npc = this.dispersalPackPrefab.InstantiateRandomWolf(this.social.transform);
			else if (HasLivingMember())
				this.npc = this.pack.InstantiateRandomPackMember(this.social.transform);
			else
				this.npc = this.pack.InstantiateRandomWolf(this.social.transform);
		}
		this.stranger = (Physiology)this.npc.GetComponent(typeof(Physiology));
		this.stranger.SetSWTrigger(this);
		this.social.Init(this.npc);
		this.social.RegisterCollider(((ActionZone)this.npc.GetComponentInChildren(typeof(ActionZone))).gameObject);
	}

	bool HasLivingMember()
	{
		foreach (NPCWolfDefinition member in this.pack.packMembers)
			if (member && !member.isDead) return true;
		return false;
	}

	public void IncrementNPCsMet()
	{
		this.npcsMet++;
	}

	public void EndEncounter(bool finished)
	{
		// A dead stranger is marked dead in the pack so it is not picked again. Clearing npc lets
		// the next visit spawn a new wolf.
		if (this.stranger.health <= 0)
		{
			NPCWolfDefinition member = this.pack.GetMemberByName(this.stranger.creatureName);
			if (member) member.isDead = true;
			this.npc = null;
		}
		if (this.stranger.packName == "Dispersal")
			this.missionManager.RegisterEvent(MissionFSM.Event.DispersalMateEncountered);
		// The marital status is read after every encounter, so a mate won in this one stops later
		// dispersal wolves.
		if (this.missionManager.GetMaritalStatus())
			firstMateFound = true;
		this.social.Shutdown();
		this.missionManager.CancelStrangerWolfMission(this.gameObject);
	}
}
