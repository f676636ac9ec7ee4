/*
 * Steers the mate after the player. Each frame a marker is placed ahead of and beside the player,
 * and the seek behavior either chases that marker or arrives at it or at the player. SetMate must
 * be called before Enter. Enter creates the marker and Exit destroys it.
 */
using UnityEngine;

public class MateFollowPlayer : CreatureStateBase {
	private Transform playerMate;
	private bool hasArrived;
	
	private float arriveStopDistance = 2;
	
	private MateFSM me;
	private float savedMaxSpeed;
	private Transform followTarget;
	private float lastTiredTime;
	private float currDistance;
	private float playerSpeed;
	
	public override string StateName() {
		return "MateFollowPlayer";
	}
	
	// Set the playerMate.
	public override void Enter(GameObject go) {
		base.Enter(go);
		
		followTarget = new GameObject().transform;
		seek.SetTarget(followTarget);
		seek.SetBehavior(SeekBehavior.SEEK);
		
		hasArrived = false;
		
		me = (MateFSM)GetComponent(typeof(MateFSM));
		savedMaxSpeed = seek.maxSpeed;
		
		if (playerMate.rigidbody) {
			if (playerMate.rigidbody.velocity.magnitude > 7) {
				seek.SetBehavior(SeekBehavior.SEEK);
			}
			else {
				seek.SetBehavior(SeekBehavior.ARRIVE);
			}
		}
		else {
			seek.SetBehavior(SeekBehavior.ARRIVE);
		}
	}
	
	public override void Exit(GameObject go) {
		base.Exit(go);
		
		seek.maxSpeed = savedMaxSpeed;
		
		if (followTarget) {
			Destroy(followTarget.gameObject);
		}
	}
	
	public override void Execute(GameObject go) {
		base.Execute(go);
		
		// The marker sits in the player's local frame, 9 units forward and 2 to the right.
		followTarget.position = playerMate.position + playerMate.TransformDirection(Vector3.forward) * 9 + playerMate.TransformDirection(Vector3.right) * 2;
		playerSpeed = playerMate.rigidbody == null ? 0 : playerMate.rigidbody.velocity.magnitude;


		// Above 7 units per second plain SEEK keeps up. A player at speed 0, or one with no
		// rigidbody, is approached directly with ARRIVE.
		if (playerSpeed > 7) {
			seek.SetTarget(followTarget);
			seek.SetBehavior(SeekBehavior.SEEK);
		}
		else {
			if (playerSpeed == 0) {
				seek.SetTarget(playerMate);
			}
			else {
				seek.SetTarget(followTarget);
			}
			seek.SetBehavior(SeekBehavior.ARRIVE);
		}

		currDistance = seek.GetTarget() != playerMate ? (followTarget.position - transform.position).magnitude : (playerMate.position - transform.position).magnitude;
		
		// hasArrived is set only while heading for the standing player. At exactly 2 units it
		// keeps its previous value.
		if (currDistance < arriveStopDistance && seek.GetTarget() == playerMate) {
			hasArrived = true;
		}
		else if (currDistance > arriveStopDistance) {
			// If we've got off the path, clear hasArrived.
			hasArrived = false;
		}
		
		// At or below 80% energy, speed is capped at 1.5 and the clock restarts. Full speed
		// returns only after 10 seconds above that level.
		if (me.GetEnergyPercentage() <= 0.8f) {
			seek.maxSpeed = 1.5f;
			
			lastTiredTime = Time.time;
		}
		else if (Time.time - lastTiredTime >= 10f) {
			// Set it back after a while, if he's still tired.
			seek.maxSpeed = savedMaxSpeed;
		}
	}
	
	// Is target in arrive range?
	public bool HasArrived() {
		return hasArrived;
	}
	
	public void SetMate(Transform mate) {
		playerMate = mate;
	}
}
