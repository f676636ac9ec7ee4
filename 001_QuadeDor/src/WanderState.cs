using UnityEngine;

public class WanderState : CreatureStateBase {
	// Some animals like to look around after a while of just wandering.
	public string lookAroundAnimation = "";
	
	private CreatureFSM cfsm;

	// Use the StateBase reference, so it can be SwitchToState
	// using several FSMs.
	public override string StateName() {
		return "Wander";
	}
	
	// Super.
	public override void Enter(GameObject go) { 
		base.Enter(go);
		
		cfsm = (CreatureFSM)GetComponent(typeof(CreatureFSM));
	}
	
	// Super.
	public override void Exit(GameObject go) { 
		base.Exit(go);
	}

	public override void Execute(GameObject go) { 
		base.Execute(go);
		
		// Look around when we've (nearly) stopped.
		if (rigidbody.velocity.magnitude < 1.0f && lookAroundAnimation != "") {
			cfsm.Animate(lookAroundAnimation,1);
		}
	}
}
