using UnityEngine;

public class RegroupState : CreatureStateBase {
	// Use the StateBase reference, so it can be SwitchToState
	// using several FSMs.
	public override string StateName() {
		return "Regroup";
	}
	
	public Transform regroupTarget;
	public float regroupDistance = 10;
	
	public void SetFlockCenter(Transform t) { 
		regroupTarget = t;
	}
	
	// Stop flocking with neighbors, but do flock with the flock center.
	public override void Enter(GameObject go) { 
		base.Enter(go);
		
		// Exit turns this back off.
		cohesion.cohesionTargetsFlockCenter = true;

		FlockBase fb = boid.GetMyFlock();

		// A flock overrides anything given through SetFlockCenter, so that setter only matters for
		// boids without a flock.
		if (fb)
			regroupTarget = fb.transform;
	}
	
	public override void Exit(GameObject go) { 
		base.Exit(go);

		cohesion.cohesionTargetsFlockCenter = false;
	}
	
	// Updating the regroup point?
	public override void Execute(GameObject go) { 
		base.Execute(go);
		
		// Regrouping ends within regroupDistance (10) of the target, or as soon as the target is
		// gone.
		if ( regroupTarget ) {
			if ((regroupTarget.position - transform.position).magnitude < regroupDistance) {
				fsm.RevertToPreviousState();
			}
		}
		else if (!regroupTarget) {
			fsm.RevertToPreviousState();
		}
	}
}
