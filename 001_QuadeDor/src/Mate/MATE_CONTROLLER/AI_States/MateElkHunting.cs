using UnityEngine;

/// <summary>
/// Chases the hunting target and attacks it when close. If the elk's standing defense is active, it
/// closes on a point just in front of the elk.
/// </summary>
public class MateElkHunting : CreatureStateBase {
	// We're told this when we enter the state.
	// We may also get a new one later if another target comes 
	// in visual range or if this one gets destroyed.
	private Transform huntingTarget;
	
	// Once we find out it is an agent GetComponent it.
	private BoidBase boidTarget;
	private ElkFSM elkTarget;
	
	// Cache the mate.
	private WolfFSM mate;
	private MateFSM mfsm;
	
	// How far away from the mate will we chase a deer? (Set this here)
	private float breakOffHuntDistance = 100;
	private bool huntFinished;
	
	private float timeToNextAttack = 5;
	private float nextAttackTimer;
	
	// Save the speed when we enter so that we can know where 
	// to go back to when we exit.
	private float savedSpeed;
	
	// If an object is to be pursued, create a new one at its position
	// as a marker. Allow anyone else to take the huntingTarget
	// transform.
	private Transform standingTarget;

	private float energy;

	public override string StateName() {
		return "MateElkHunting";
	}
	
	// Begin chasing the transform.
	public override void Enter(GameObject go) {
		// SetHuntingTarget must be called before Enter, because the GetComponent calls below use
		// huntingTarget.
		base.Enter(go);

		seek.SetTarget(huntingTarget);
		seek.SetBehavior(SeekBehavior.SEEK);
		
		mfsm = (MateFSM)GetComponent(typeof(MateFSM));
		
		boidTarget = (BoidBase)huntingTarget.GetComponent(typeof(BoidBase));
		elkTarget = (ElkFSM)huntingTarget.GetComponent(typeof(ElkFSM));
		
		mate = mfsm.GetMate();
		
		huntFinished = false;
		
		// Starting at zero means the first attack comes as soon as the wolf is within 2 units.
		// After that, attacks come every timeToNextAttack (5) seconds.
		nextAttackTimer = 0.0f;
		
		// Save the speed.
		savedSpeed = seek.maxSpeed;
	}
	
	// Super exists.
	public override void Exit(GameObject go) {
		base.Exit(go);
		
		if (boid.MovementAnimationSuspended()) {
			boid.SuspendMovementAnimation(false);
		}
		
		seek.maxSpeed = savedSpeed;
		
		if (standingTarget) {
			Destroy(standingTarget.gameObject);
		}
	}
	
	public override void Execute(GameObject go) {
		base.Execute(go);
		
		energy = mfsm.GetEnergyPercentage();
		
		// Test to see if we've moved too far away
		// from the player. If so, break this state.
		Vector3 v = transform.position - mate.transform.position;
		
		// The early returns also skip the timer decrement at the end, so the attack timer is
		// frozen once the hunt is finished.
		if (v.magnitude > breakOffHuntDistance) {
			huntFinished = true;
			return;
		}
		
		// We need a Boid Base (neither include targets without it BOTH animals).
		if (!boidTarget || !huntingTarget) {
			huntFinished = true;
			return;
		}
		
		// How close are we?
		float dist = (huntingTarget.position - transform.position).magnitude;
		if (dist < 2) {
			// TIMER. Every few seconds, do a warning attack 
			// to test if it will bring the elk to its feet.
			// We can't use LateUpdate becuase we're never in LateUpdate while
			// in this state.
			if (nextAttackTimer <= 0) {
				nextAttackTimer = timeToNextAttack;
				mfsm.AttackTarget(huntingTarget);
			}
		}
		
		// The marker is created only once per Enter and is destroyed in Exit. The seek switches
		// from the elk itself to this marker, using ARRIVE.
		if (standingTarget == null && elkTarget && elkTarget.StandingDefenseActive()) {
			standingTarget = new GameObject().transform;
			seek.SetTarget(standingTarget);
			seek.SetBehavior(SeekBehavior.ARRIVE);
		}
		else if (standingTarget) {
			// The marker sits 1 unit ahead of the elk along its facing, so the wolf arrives in
			// front of the elk rather than at its center.
			standingTarget.position = huntingTarget.position + huntingTarget.TransformDirection(Vector3.forward) * 1;
		}
		
		// When he's tired, run a little slowely.
		if (energy <= 0.95f && seek.maxSpeed == savedSpeed) {
			boid.SetMaxSpeed(4);
		}
		else if (energy >= 0.95f && seek.maxSpeed != savedSpeed) {
			boid.SetMaxSpeed(savedSpeed);
		}
		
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
