/*
 * Forwards enter and exit events from Player-tagged colliders to the MissionZone on the parent,
 * first recording the root object of the entering collider as triggerCreature.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class MissionZoneTrigger : MonoBehaviour {
	private MissionZone missionZone;
	public void Start () {
		missionZone = transform.parent.GetComponent(typeof(MissionZone)) as MissionZone;
	}
	public void OnTriggerEnter ( Collider coll ) {
		if(coll.tag == "Player") {
			missionZone.triggerCreature = coll.transform.root.gameObject;
			// The zone gets this object's own collider rather than the player's, and PlayersInZone
			// measures the zone volume from it.
			missionZone.OnZoneEnter(collider);
		}
	}
	public void OnTriggerExit ( Collider coll ) {
		if(coll.tag == "Player") {
			missionZone.triggerCreature = coll.transform.root.gameObject;
			missionZone.OnZoneExit(collider);
		}
	}
	public void Main () {
	}
}
