/*
 * Collects every FixedMission-tagged object in Awake; in networked play it sets territory
 * challenge zones to None and deactivates their Collider and MapMarker children.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class Missions : MonoBehaviour {
	public GameObject[] fixedMissions;
	public void Awake () {
		fixedMissions = GameObject.FindGameObjectsWithTag ("FixedMission");
		
		// Without networking, all zones are left as they are, which requires
		// NetworkController.main to exist by this Awake.
		if( ! NetworkController.main.doNetworking )
			return;
		
		//disable the territory challenge
		//can not test it in the time we have for the proj.
		for(int i = 0; i<fixedMissions.Length; ++i){
			var missType = (fixedMissions [ i ].GetComponent ( typeof(MissionZone) ) as MissionZone).myMissionType;
			
			if( missType == FixedMissionType.TerritoryChallenge ) {
				(fixedMissions [ i ].GetComponent ( typeof(MissionZone) ) as MissionZone).myMissionType = FixedMissionType.None ;
				// Deactivating these children hides the zone on the map and takes its trigger
				// volume out of play.
				fixedMissions [ i ].transform.Find("Collider").gameObject.active = false;
				fixedMissions [ i ].transform.Find("MapMarker").gameObject.active = false;
			}
				
		}
	}
	public void Main () {
	}
}
