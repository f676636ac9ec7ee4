using UnityEngine;

public class SeekState : CreatureStateBase {
	
	public float arrivedDistance = 2;
	
	private Transform seekTarget;
	private bool hasArrived;
	
	// Use the StateBase reference, so it can be SwitchToState
	// using several FSMs.
	public override string StateName() {
		return "Seek";
	}
	
	// Set the targeting info blind.
	public void SetSeekTarget(Transform t) {
		// This stores the target only. The seek behavior picks it up on the next Enter.
		seekTarget = t;
	}
	
	// If you use the internal seek behavior to seek, set autoSet
	// to true.
	public void SetSeekTarget(Transform t, bool autoSet) {
		SetSeekTarget(t);
		
		// With autoSet, the target reaches the seek behavior immediately, even mid-state.
		if (autoSet && seek) {
			seek.SetTarget(t);
		}
	}
	
	public Transform GetSeekTarget() {
		return seekTarget;
	}
	
	// Super. Set the seek behavior's target.
	public override void Enter(GameObject go) {
		base.Enter(go);
		
		seek.SetTarget(seekTarget);
		
		hasArrived = false;
	}
	
	public override void Exit(GameObject go) {
		base.Exit(go);
	}
	
	// Just wait to see if we arrive.
	public override void Execute(GameObject go) {
		base.Execute(go);
		
		// If the target is destroyed, hasArrived keeps its last value.
		if (!seekTarget)
			return;
		
		float distToTarg = (seekTarget.position - transform.position).magnitude;

		if (distToTarg < arrivedDistance) {
			hasArrived = true;
		}
		else {
			hasArrived = false;
		}
	}
	
	public bool HasArrived() {
		return hasArrived;
	}
}
