using UnityEngine;

/**
* This is a silly state just for instantiating the hunt point
* at the position of the trigger for the scene.
*/
public class ElkHuntingState : StateBase {
	private MissionFSM mission;
	
	// Pass this to MissionFSM on Enter. 
	private GameObject trigger;
	
	private Transform triggerCreature;
	private Transform flockEnemy;
	private FlockBase flock;
	
	public override string StateName() {
		return "ElkHunting";
	}

	public void SetTrigger(GameObject go) { 
		trigger = go;
	}

	/// <summary>
	/// Requires a MissionFSM on the same object. Exit reuses the mission cached here, so Exit must
	/// only follow an Enter.
	/// </summary>
	public override void Enter(GameObject sender) {
		mission = (MissionFSM)GetComponent(typeof(MissionFSM));
		
		mission.RegisterEvent(MissionFSM.Event.ElkHuntStarted);
		
		if (trigger) {
			// Create the man and the elk (if not done so)
			trigger.SendMessage("DoInstantiate", true);
		}
	}

	public override void Exit(GameObject go) { 
		mission.RegisterEvent(MissionFSM.Event.ElkHuntEnded);
	}

	public override void Execute(GameObject go) { }
}
