using System;
using System.Collections;
using UnityEngine;

// The area of a creature mission: an elk hunt, or a hare, coyote or grizzly pickup. A player wolf entering it
// asks MissionFSM for the mission, which answers with DoInstantiate; on true the creatures of the area come
// (once: not again while their flock lives). Leaving the area cancels the mission.
[Serializable()]
public class CreatureTrigger : MonoBehaviour
{
	public enum MissionType { ElkHunt, Hare, Coyote, Grizzly }

	public MissionType missionType = MissionType.ElkHunt;
	public FlockBase flockPrefab;
	public int creatureCount = 8;
	private FlockBase flockInstance;
	private ArrayList triggerCreatures = new ArrayList();
	private GameObject scentTrails;
	private MissionFSM missionManager;

	public void Start()
	{
		this.missionManager = ((MissionFSM)(GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM))));
	}

	// The player wolves that entered
	public ArrayList GetTriggerCreatures()
	{
		return this.triggerCreatures;
	}

	// Scent trails leading here, removed when the mission is left
	public void RegisterScentTrails(GameObject trails)
	{
		this.scentTrails = trails;
	}

	public void DoInstantiate(bool doit)
	{
		if (doit && !this.flockInstance)
		{
			this.flockInstance = (FlockBase)Instantiate(this.flockPrefab, this.transform.position, Quaternion.identity);
			this.flockInstance.SetMemberCount(this.creatureCount);
		}
	}

	public void OnTriggerEnter(Collider coll)
	{
		if (Network.isClient) return;
		if (coll.tag == "Player")
		{
			if (!this.triggerCreatures.Contains(coll.gameObject))
				this.triggerCreatures.Add(coll.gameObject);
			switch (this.missionType)
			{
				case MissionType.ElkHunt: this.missionManager.OnElkHuntAreaTrigger(this.gameObject); break;
				case MissionType.Hare: this.missionManager.OnHareAreaTrigger(this.gameObject); break;
				case MissionType.Coyote: this.missionManager.OnCoyoteAreaTrigger(this.gameObject); break;
				case MissionType.Grizzly: this.missionManager.OnGrizzlyAreaTrigger(this.gameObject); break;
			}
		}
	}

	public void OnTriggerExit(Collider coll)
	{
		if (Network.isClient) return;
		if (coll.tag == "Player")
		{
			this.triggerCreatures.Remove(coll.gameObject);
			switch (this.missionType)
			{
				case MissionType.ElkHunt: this.missionManager.CancelElkHunt(); break;
				case MissionType.Hare: this.missionManager.CancelHarePickup(); break;
				case MissionType.Coyote: this.missionManager.CancelCoyotePickup(); break;
				case MissionType.Grizzly: this.missionManager.CancelGrizzlyPickup(); break;
			}
			MissionZone.DestroyScentTrails(this.collider, this.scentTrails);
		}
	}
}
