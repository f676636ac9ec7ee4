using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class Missions : MonoBehaviour {
	public GameObject[] fixedMissions;
	public void Awake () {
		fixedMissions = GameObject.FindGameObjectsWithTag ("FixedMission");
		
		if( ! NetworkController.main.doNetworking )
			return;
		
		//disable the territory challenge
		//can not test it in the time we have for the proj.
		for(int ua_0 = 0; ua_0<fixedMissions.Length; ++ua_0){
			var missType = (fixedMissions [ ua_0 ].GetComponent ( typeof(MissionZone) ) as MissionZone).myMissionType;
			
			if( missType == FixedMissionType.TerritoryChallenge ) {
				(fixedMissions [ ua_0 ].GetComponent ( typeof(MissionZone) ) as MissionZone).myMissionType = FixedMissionType.None ;
				fixedMissions [ ua_0 ].transform.Find("Collider").gameObject.active = false;
				fixedMissions [ ua_0 ].transform.Find("MapMarker").gameObject.active = false;
			}
				
		}
	}
	public void Main () {
	}
}
