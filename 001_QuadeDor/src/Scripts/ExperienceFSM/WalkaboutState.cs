using UnityEngine;

/**
* The default mission state: the wolf roams free. Pickup missions (hare, coyote and
* grizzly areas) run inside it, one at a time.
*/
public class WalkaboutState : StateBase {
	public enum PickupType { Carcass }

	// The carcass mission object: a trigger collider with a CarcassTrigger.
	public GameObject carcassMissionPrefab;

	private MissionFSM mission;
	private Transform playerAvatar;
	private bool inPickupMission = false;

	public override string StateName() {
		return "Walkabout";
	}

	public void SetPlayerAvatar(Transform avatar) {
		playerAvatar = avatar;
	}

	public bool IsInPickupMission() {
		return inPickupMission;
	}

	public void SetPickupMissionStatus(bool status) {
		inPickupMission = status;
	}

	// Places the mission object of that type where the player stands.
	public GameObject SpawnMission(PickupType type) {
		return (GameObject)Instantiate(carcassMissionPrefab, playerAvatar.position, Quaternion.identity);
	}

	public override void Enter(GameObject go) {
		mission = (MissionFSM)GetComponent(typeof(MissionFSM));
		mission.RegisterEvent(MissionFSM.Event.WalkaboutStarted);
	}

	public override void Exit(GameObject go) { }
	public override void Execute(GameObject go) { }
}
