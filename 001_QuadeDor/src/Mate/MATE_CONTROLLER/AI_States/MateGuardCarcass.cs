using UnityEngine;

/// <summary>
/// Walks to a carcass, stops on it, and gives up after a fixed time.
/// </summary>
public class MateGuardCarcass : CreatureStateBase {
	private Transform carcass;
	
	// Has the mate's seek behavior reported in arrive range of the carcass?
	private bool hasArrived;
	private float arriveStopDistance = 1.5f;
	
	// How long do we stay and guard the carcass, without other prey
	// targets comming near?
	private float guardTimer;
	private float guardTimeout = 10;
	
	// Indicate whether the guard station.
	private bool giveupGuard;
	
	public override string StateName() {
		return "MateGuardCarcass";
	}
	
	// Init the seek target to the carcass.
	public override void Enter(GameObject go) {
		// SetCarcassTarget must be called before Enter, because carcass is dereferenced below.
		base.Enter(go);
		
		seek.SetTarget(carcass);
		seek.SetBehavior(SeekBehavior.ARRIVE);
		
		// Clear flags.
		hasArrived = false;
		guardTimer = 0;
		giveupGuard = false;
		
		// Check if coyotes. Don't touch them and leave.
		if (carcass.GetComponent(typeof(CoyoteFSM))) {
			// Clearing carcass means GetCarcassTarget returns null afterward. Execute skips the
			// approach, and IsFinishedGuarding is already true.
			carcass = null;
			giveupGuard = true;
		}
	}
	
	// Super.
	public override void Exit(GameObject go) {
		base.Exit(go);
	}
	
	// Every fram check how close we are and if we
	// stick around long enough.
	public override void Execute(GameObject go) {
		base.Execute(go);
		
		// The timer runs from Enter whether or not the wolf has arrived, so guarding ends after
		// more than 10 s in this state.
		if (guardTimer > guardTimeout) {
			giveupGuard = true;
		}
		else if (carcass) {
			if ((carcass.position - transform.position).magnitude < arriveStopDistance) {
				// Once set, hasArrived stays true until the next Enter.
				hasArrived = true;
				
				// It is time to stop.
				boid.maxSpeed = 0;
			}
		}
		guardTimer += Time.deltaTime;
	}
	
	// Has the mate reported in range of his target?
	public bool HasArrived() {
		return hasArrived;
	}
	
	// Timed out?
	public bool IsFinishedGuarding() {
		return giveupGuard;
	}
	
	// Set the carcass to guard.
	public void SetCarcassTarget(Transform c) {
		carcass = c;
	}
	
	// Get the carcass. A Mate may want to check if it has been destroyed
	// or something.
	public Transform GetCarcassTarget() {
		return carcass;
	}
}
