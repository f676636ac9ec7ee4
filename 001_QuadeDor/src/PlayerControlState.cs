using UnityEngine;

/// <summary>
/// Steers the wolf from horizontal input through a cursor that leads its facing.
/// </summary>
public class PlayerControlState : CreatureStateBase {
	// The transform that the player is facing -- it can
	// be the cursor or a chosen target.
	private GameObject cursor;
	
	private Transform lockTarget;
	
	private Quaternion facing;
	
	// The extent to which we will attempt to snap back
	// towards the movement direction after a neutral input.
	private float snapSteering;
	
	public float maxRunSpeed = 12;
	public float neutralSteeringSnap = 0.15f;
	public float steeringStandSnapMultiplier = 25;
	public float rotationScale = 150;
	public float defaultRotationScale = 150;
	public float minRotationScale = 50;
	public float maxRotationScale = 200;
	
	// Stop the Boid from overriding the turn speed.
	float originalTurnSpeed;
	
	// Allow the turn speed to be returned to normal allowing it to keep being
	// "set back" to normal before having to "untoggle".
	float resumeNormalTurnSpeedTimer;
	bool turnSpeedModulated;

	public override string StateName() {
		return "PlayerControl";
	}
	
	// Create a cursor object. Wolf looks at cursor.
	public override void Enter(GameObject go) { 
		base.Enter(go);
		
		// The cursor is created once and reused on later Enters. Exit does not destroy it.
		if (!cursor) cursor = new GameObject();
		cursor.transform.position = transform.position + transform.TransformDirection(Vector3.forward) * 10;
		
		seek.SetTarget(cursor.transform);
		seek.SetBehavior(SeekBehavior.ARRIVE);
		
		boid.SetCatchupAngle(5);
		
		// To allow us to slerp without problems.
		facing = transform.rotation;
	}
	
	public override void Exit(GameObject go) { 
		base.Exit(go);
	}
	
	public void SetLock(Transform targ) {
		lockTarget = targ;
		boid.SetMinTurnAngle(8f);
	}
	
	public void ReleaseLock() { 
		lockTarget = null;

		boid.ResetMinTurnAngle();
	}
	
	public bool HasLock() { 
		return lockTarget != null;
	}
	
	public Transform GetLockTarget() { 
		return lockTarget;
	}
	
	public override void Execute(GameObject go) { 
		base.Execute(go);
		
		float inputRight = Input.GetAxis("Horizontal");
		// With no input, facing eases back toward the body's rotation. Standing still, the rate is
		// 25 × 0.15 = 3.75; moving, it is 0.15. A lock overrides this and faces the target.
		if ( inputRight == 0 ) { 
			Vector3 vel = rigidbody.velocity;
			if ( vel.magnitude == 0 )
				snapSteering = steeringStandSnapMultiplier * neutralSteeringSnap;
			else
				snapSteering = neutralSteeringSnap;
			
			if ( lockTarget != null ) {
				facing = Quaternion.LookRotation(lockTarget.position - transform.position);
			}
			else {
				facing = Quaternion.Slerp(facing, transform.rotation, snapSteering *(Time.deltaTime));
			}
		}
		else {
			// Don't let it spin 180.
			if ( Quaternion.Angle(transform.rotation,facing) < 110 )
				facing *= Quaternion.AngleAxis((inputRight*rotationScale)*Time.deltaTime,(transform.TransformDirection(Vector3.up)));
			
			// Turning while stopped releases any lock.
			if ( rigidbody.velocity.magnitude == 0 ) {
				ReleaseLock();
			}
		}
		
		Debug.DrawRay(transform.position + transform.TransformDirection(Vector3.up), facing*Vector3.forward, Color.red);
		
		// Cursor follows player, rotates independent of it
		cursor.transform.position = lockTarget != null ? lockTarget.position :
			transform.position + facing*Vector3.forward*10;
		
		// The body turns toward a point 2 units ahead along facing.
		boid.TurnInPlace((transform.position + facing*Vector3.forward*2), true);

		// Stop all movement and disable the boid steering.
		if (Mathf.Approximately(maxSpeedForState, 0)) {
			rigidbody.velocity = Vector3.zero;
			rigidbody.useGravity = false;
			boid.SetBoidDisabled(true);
		}
		else {
			boid.SetBoidDisabled(false);
		}

		// Test if we need to switch back to normal turning speed.
		if (turnSpeedModulated && Time.time > resumeNormalTurnSpeedTimer) {
			turnSpeedModulated = false;
			
			boid.maxTurnSpeed = originalTurnSpeed;
			boid.SetMinTurnInPlaceAngle(40);
		}
	}
	
	public void SetMaxSpeed(float max) { 
		maxSpeedForState = max;
	}
	
	public void SetRotationScale(float scale) { 
		// The scale is kept within 50–200 by default.
		rotationScale = Mathf.Clamp(scale,minRotationScale,maxRotationScale);
	}
	
	public void ResetRotationScale() { 
		rotationScale = defaultRotationScale;
	}
	
	public float GetMinRotationScale() { 
		return minRotationScale;
	}
	
	public float GetMaxRotationScale() { 
		return maxRotationScale;
	}
	
	public float GetDefaultRotationScale() { 
		return defaultRotationScale;
	}
	
	// To get more turn speed.
	public void ModulateTurnSpeed(float multiplier) { 
		// The original speed is saved only on the first call, so repeated calls do not compound
		// the multiplier.
		if (! turnSpeedModulated) {
			originalTurnSpeed = boid.maxTurnSpeed;
			boid.maxTurnSpeed *= multiplier;
			boid.SetMinTurnInPlaceAngle(40f);
		}
		
		// Call this often enough to stay set for as long as necessary.
		resumeNormalTurnSpeedTimer = Time.time + .1f;
		turnSpeedModulated = true;
	}
}
