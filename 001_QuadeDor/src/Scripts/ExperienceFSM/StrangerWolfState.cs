using UnityEngine;

/**
* A stranger wolf's territory was entered: its trigger brings the stranger
* and the encounter; the state ends when the trigger cancels it.
*/
public class StrangerWolfState : StateBase {
	private MissionFSM mission;
	
	// Pass this to MissionFSM on Enter. 
	private GameObject trigger;

	public override string StateName() {
		return "StrangerWolf";
	}

	public void SetTrigger(GameObject go) { 
		trigger = go;
	}

	public override void Enter(GameObject sender) {
		mission = (MissionFSM)GetComponent(typeof(MissionFSM));
		
		mission.RegisterEvent(MissionFSM.Event.StrangerWolfStarted);
		
		if (trigger) {
			// Bring the stranger (if not done so)
			trigger.SendMessage("DoInstantiate", true);
		}
	}

	public override void Exit(GameObject go) { 
		mission.RegisterEvent(MissionFSM.Event.StrangerWolfEnded);
	}

	public override void Execute(GameObject go) { }
}
