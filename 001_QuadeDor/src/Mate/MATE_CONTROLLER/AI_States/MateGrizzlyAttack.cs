using UnityEngine;

/// <summary>
/// Distracts a bear by holding a position in front of it.
/// </summary>
public class MateGrizzlyAttack : CreatureStateBase {
	private Transform attackTarget;
	private bool attackFinished;
	
	private float distractDistance = 8;
	private Transform marker;
	private float savedSeekWeight;
	
	public override string StateName() {
		return "MateGrizzlyAttack";
	}
	
	// Super enter.
	// Set a marker position in front of the bear,
	// set that as the seek target and seek to that wile we distract
	// it.
	public override void Enter(GameObject go) {
		// SetGrizzlyTarget must be called before Enter. The marker starts distractDistance (8)
		// units ahead of the bear along its facing.
		base.Enter(go);
		
		marker = new GameObject().transform;
		marker.position = attackTarget.position + attackTarget.TransformDirection(Vector3.forward) * distractDistance;
		
		seek.SetTarget(marker);
		
		// Save the seek weight.
		seek.SetBehavior(SeekBehavior.ARRIVE);
		// Exit restores this weight.
		savedSeekWeight = seek.GetWeight();
		
		attackFinished = false;
	}
	
	// Super.
	// Destroy the marker.
	public override void Exit(GameObject go) {
		base.Exit(go);
		
		if (boid.MovementAnimationSuspended()) {
			boid.SuspendMovementAnimation(false);
		}
		seek.SetWeight(savedSeekWeight);
		if (marker) {
			Destroy(marker.gameObject);
		}
	}

	public override void Execute(GameObject go) {
		base.Execute(go);
		
		// Once the bear is destroyed, the marker stops updating and attackFinished stays true
		// until the next Enter.
		if (!attackTarget) {
			attackFinished = true;
			return;
		}
		
		// The marker tracks the bear's front every frame as the bear turns.
		marker.position = attackTarget.position + attackTarget.TransformDirection(Vector3.forward) * distractDistance;
	}
	
	// Set the huntingTarget.
	public void SetGrizzlyTarget(Transform targ) {
		attackTarget = targ;
	}
	
	// Get the huntingTarget.
	public Transform GetGrizzlyTarget() {
		return attackTarget;
	}
	
	// Is the hunt over?
	public bool AttackFinished() {
		return attackFinished;
	}
}
