using UnityEngine;

/// <summary>
/// Chases a target and attacks it every timeToNextAttack seconds while within 2 units.
/// </summary>
public class MateHunting : CreatureStateBase {
	// We're told this when we enter the state.
	// We may also get a new one later if another target comes 
	// in visual range or if this one gets destroyed.
	private Transform huntingTarget;
	
	// Once we find out it is an agent GetComponent it.
	private BoidBase boidTarget;
	 
	// Cache the mate.
	private WolfFSM mate;
	private MateFSM mfsm;
	
	// How far away from the mate will we chase a deer? (Set this here)
	private float breakOffHuntDistance = 100;
	private bool huntFinished;
	
	private float timeToNextAttack = 10;
	private float nextAttackTimer;
	
	public override string StateName() {
		return "MateHunting";
	}
	
	// Begin chasing the transform.
	public override void Enter(GameObject go) {
		// SetHuntingTarget must be called before Enter, because huntingTarget is dereferenced
		// below.
		base.Enter(go);
		
		seek.SetTarget(huntingTarget);
		seek.SetBehavior(SeekBehavior.SEEK);
		
		mfsm = (MateFSM)GetComponent(typeof(MateFSM));
		
		boidTarget = (BoidBase)huntingTarget.GetComponent(typeof(BoidBase));
		
		mate = mfsm.GetMate();
		
		huntFinished = false;
		
		// Zero lets the first attack fire as soon as the wolf is within 2 units. Later attacks
		// come every 10 s.
		nextAttackTimer = 0.0f;
	}
	
	// Super exists.
	public override void Exit(GameObject go) {
		base.Exit(go);
	}
	
	public override void Execute(GameObject go) {
		base.Execute(go);
		
		// Test to see if we've moved too far away
		// from the player. If so, break this state.
		Vector3 v = transform.position - mate.transform.position;
		
		// A break-off is checked before the target. Once set, huntFinished stays true until the
		// next Enter.
		if (v.magnitude > breakOffHuntDistance) {
			huntFinished = true;
		}
		else if (!boidTarget || !huntingTarget) {
			huntFinished = true;
		}
		else {
			// How close are we?
			float dist = (huntingTarget.position - transform.position).magnitude;
			if (dist < 2) {
				if (nextAttackTimer <= 0) {
					nextAttackTimer = timeToNextAttack;
					mfsm.AttackTarget(huntingTarget);
				}
			}
		}
		
		// Unlike MateElkHunting, the timer still counts down after the hunt has finished.
		nextAttackTimer += -Time.deltaTime;
	}
	
	// Set the huntingTarget.
	public void SetHuntingTarget(Transform targ) {
		huntingTarget = targ;
	}
	
	// Get the huntingTarget.
	public Transform GetHuntingTarget() {
		return huntingTarget;
	}
	
	// Is the hunt over?
	public bool HuntFinished() {
		return huntFinished;
	}
}
