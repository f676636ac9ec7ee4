/*
 * Runs one mission area. Start sizes the map marker to the zone's sphere and picks the trigger
 * component and scent label for the mission type. OnZoneEnter, called by the trigger child once
 * triggerCreature is set, shows a tutorial, plays a delayed sound, moves the mission trigger to
 * ground height and lays scent trails from the creature toward it, either through the network on
 * the server or locally. It also shows the compass icon for the local player. OnZoneExit hides the
 * icon and removes the trails.
 */
using Boo.Lang;
using System;
using System.Collections;
using UnityEngine;
[System.Serializable]
public class MissionZone : MonoBehaviour {
	public FixedMissionType myMissionType;
	public GameObject missionTrigger;
	public GameObject triggerCreature;
	public int scentSpokes = 3;
	public GameObject scentPrefab;
	public bool positionIsRandom = true;
	public AudioClip missionStartSound;
	public float missionSoundVolume = 0.7f;
	public float missionSoundDelay = 5;
	private CompassController compassUnit;
	private CreatureTrigger elkHunt;
	private StrangerWolfTrigger stranger;
	private GameObject scentTrails;
	private Transform triggerTransform;
	private String scentLabel;
	private MissionFSM missionManager;
	
	
	public void Start () {
		missionManager = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
		compassUnit = GameObject.Find("CompassUnit").GetComponent (typeof(CompassController)) as CompassController;
		
		// The marker's x and z scales become the collider's diameter, so a radius of 10 gives 20
		// on both, and y is kept.
		Vector3 markerScale = transform.Find("MapMarker").transform.localScale;
		markerScale.x = (transform.Find("Collider").GetComponent (typeof(SphereCollider)) as SphereCollider).radius * 2;
		transform.Find("MapMarker").transform.localScale = markerScale;
		markerScale = transform.Find("MapMarker").transform.localScale;
		markerScale.z = (transform.Find("Collider").GetComponent (typeof(SphereCollider)) as SphereCollider).radius * 2;
		transform.Find("MapMarker").transform.localScale = markerScale;
		
		
		// For any other mission type, elkHunt and stranger stay null and scentLabel is left unset.
		if( myMissionType == FixedMissionType.ElkHunt ) {
		   elkHunt = missionTrigger.GetComponent(typeof(CreatureTrigger))  as CreatureTrigger;
		   scentLabel = "Elk";
		}
		if( myMissionType == FixedMissionType.TerritoryChallenge ) {
		   stranger = missionTrigger.GetComponent(typeof(StrangerWolfTrigger))  as StrangerWolfTrigger;
		   scentLabel = "Territory Marker";
		}
		triggerTransform = missionTrigger.transform;
		
		// this.audio requires an AudioSource on this object.
		this.audio.volume = missionSoundVolume;
	}
	
	/// <summary>
	/// With the default delay of 5 the wait is exactly 5 seconds, and a delay of 0 plays the sound
	/// at once.
	/// </summary>
	public IEnumerator PlaySoundOnEnter ( object theSound ) {
		if(missionSoundDelay != 0)
			yield return new WaitForSeconds( UnityEngine.Random.Range(5, missionSoundDelay) );
		this.audio.PlayOneShot( theSound as AudioClip );
	}
	
	public void OnZoneEnter(Collider trigBy) {
		if(myMissionType == FixedMissionType.TerritoryChallenge) {
			(FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowTutorial(6);
			StartCoroutine(PlaySoundOnEnter(missionStartSound) );
		}
		else if(myMissionType == FixedMissionType.ElkHunt && !missionManager.GetElkHuntStatus()
				&& NetworkController.IsLocalPlayer(triggerCreature.transform)) {
			(FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowTutorial(7);
			StartCoroutine(PlaySoundOnEnter(missionStartSound) );
		}

		//laydown scent trails
		if(scentPrefab && !scentTrails && !missionManager.GetElkHuntStatus()) {
			var radius = (gameObject.GetComponentInChildren(typeof(SphereCollider)) as SphereCollider).radius;
			if(positionIsRandom)
				triggerTransform.position = transform.position + (UnityEngine.Random.insideUnitSphere * radius) ;
			
			var terrainData = Terrain.activeTerrain.terrainData;
			// GetInterpolatedHeight takes normalized coordinates; dividing world x and z by the
			// terrain size matches them only when the terrain sits at the world origin.
			var groundHeight = terrainData.GetInterpolatedHeight(triggerTransform.position.x / terrainData.size.x, triggerTransform.position.z / terrainData.size.z);
			
			Vector3 pos = triggerTransform.position; 
			pos.y = groundHeight;
			triggerTransform.position = pos;
			
			if( NetworkController.main.doNetworking) {
			
				// Only the server spawns the trails; the buffered RPC then lays the spokes on
				// every machine, including later joiners, with spoke length set to the distance
				// from the creature to the trigger.
				if(Network.isServer) {
					scentTrails = Network.Instantiate(scentPrefab, triggerCreature.transform.position, Quaternion.identity, 0) as GameObject;
					scentTrails.networkView.RPC("LaySpokes", RPCMode.AllBuffered, triggerTransform.position, (triggerCreature.transform.position-triggerTransform.position).magnitude, scentSpokes, scentLabel);
					if(elkHunt)
						elkHunt.RegisterScentTrails(scentTrails);
				}
			}
			else {
				// Offline, the same spokes are laid by a direct call on the local copy.
				scentTrails = Instantiate(scentPrefab, triggerCreature.transform.position, Quaternion.identity) as GameObject;
				
				(scentTrails.GetComponent(typeof(LayDownScentTrail)) as LayDownScentTrail).LaySpokes(triggerTransform.position, (triggerCreature.transform.position-triggerTransform.position).magnitude, scentSpokes, scentLabel);
				if(elkHunt)
					elkHunt.RegisterScentTrails(scentTrails);
			}
			
			
		}

		
		// The compass icon is shown only if the compass is active and the entering creature is the
		// local player.
		if(compassUnit.gameObject.active && NetworkController.IsLocalPlayer(triggerCreature.transform) )
			compassUnit.SetActiveMissionIcon(gameObject);
	}
	
	/// <summary>
	/// A player counts as inside when its distance from the bounds centre is less than half the
	/// extents' magnitude. For a sphere of radius 10 that is about 17.32 / 2, or 8.66.
	/// </summary>
	public static bool PlayersInZone(Collider trigBy) {
		//if any of the players are still within the trigger volume, dont remove the scent
		var players = GameObject.FindGameObjectsWithTag("Player");
		for(int i = 0; i < players.Length; ++i)
			if((trigBy.bounds.center - players[i].transform.position).magnitude < (trigBy.bounds.extents.magnitude / 2))
				return true;
		return false;
	}
	
	/// <summary>
	/// Offline, the trails are destroyed at once. When networked, only the server removes them, and
	/// only if no collider was given or no player remains inside.
	/// </summary>
	public static void DestroyScentTrails(Collider trigBy, GameObject st) {

		//remove the scent trails once all the players have left the trigger
		if(!NetworkController.main.doNetworking) {
			if(st)
				Destroy( st );
		}
		else if(st && Network.isServer)
			if(!trigBy || !PlayersInZone(trigBy)) {
				// Buffered RPCs are removed first so that LaySpokes is not replayed to clients who
				// join later.
				Network.RemoveRPCs( st.networkView.viewID );
				Network.Destroy( st );
			}
	}
	
	/// <summary>
	/// Exit events also set triggerCreature first, so the icon check refers to whoever just left.
	/// </summary>
	public void OnZoneExit(Collider trigBy) {
		//remove compass icon
		if(NetworkController.IsLocalPlayer(triggerCreature.transform) && compassUnit.gameObject.active )
			compassUnit.HideActiveMissionIcon(gameObject);
		
		if(scentTrails)
			DestroyScentTrails(trigBy, scentTrails);
	}
	public void Main () {
	}
}
