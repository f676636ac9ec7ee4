using UnityEngine;

public class NullState : CreatureStateBase {
	/// <summary>
	/// When false, CreatureStateBase.Execute is skipped entirely, so the base per-frame behavior
	/// does not run in this state.
	/// </summary>
	public bool doBaseExecute;
	
	public override string StateName() {
		return "NullState";
	}
	
	public override void Enter(GameObject go) { 
		base.Enter(go);
	}
	
	public override void Exit(GameObject go) { 
		base.Exit(go);
	}

	public override void Execute(GameObject go) { 
		// For some AIs, we want to move after seeing waypoints, if we get 
		// stuck and are waiting to arrive at a waypoint.
		if (doBaseExecute)
			base.Execute(go);
	}
}
