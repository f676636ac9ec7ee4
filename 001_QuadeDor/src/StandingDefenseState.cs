using UnityEngine;

public class StandingDefenseState : CreatureStateBase {
	public float turnStartDistance = 10f;
	public float changeStateDistance = 15f;	
	public float backingOffSpeed = 2f;
	
	private GameObject cursorObject;
	
	public override string StateName() {
		return "StandingDefense";
	}
	
	private ElkFSM elk;
	
	/// <summary>
	/// elk is cached here. Enter and Execute rely on it being set.
	/// </summary>
	void Start() { 
		elk = (ElkFSM)GetComponent("ElkFSM");
	}
	
	public override void Enter(GameObject go) {
		base.Enter(go);
		
		// Interrupt his bite, if he's doing it (we don't want him doing anything).
		Transform attacker = elk.GetLastAttacker();
		if (attacker) {
			attacker.SendMessage("InterruptBite", SendMessageOptions.DontRequireReceiver);
		}
		
		// Keep face-to-face with wolf.
		boid.SuspendMovementAnimation(true);
		
		// Let wolf lock on, but not him.
		boid.IgnoreGaitStop(true);
		// The cursor is found by its exact object name, including the leading space.
		cursorObject = GameObject.Find(" Cursor 3D");
		if (cursorObject)
			cursorObject.SendMessage("DisableLock", transform);

		elk.Animate("Idle", 1f);
		
		kicking = false;
	}
	
	public override void Exit(GameObject go) {
		base.Exit(go);
		
		boid.SuspendMovementAnimation(false);
		boid.IgnoreGaitStop(false);
		
		if (cursorObject)
			cursorObject.SendMessage("EnableLock", transform);

		// Better safe than make torpid and slow.
		elk.Animate("Walk",1f);
	}
	
	private float lerpSpeed;
	
	private bool kicking;
	
	public override void Execute(GameObject go) {
		// With no attacker, otherSpot stays at the world origin, and the distances below are
		// measured from it.
		Transform attacker = elk.GetLastAttacker();
		Vector3 otherSpot = Vector3.zero;
		
		// Only update that spot if it exists.
		if (attacker != null) {
			otherSpot = attacker.position;
		}
		
		base.Execute(go);
		
		Vector3 targetDir = otherSpot - (transform.position);
		Vector3 currentDir = transform.position - otherSpot;
					
		// Exit if he's run away.
		if ( targetDir.magnitude > changeStateDistance ) {
			elk.OnSafeRange(attacker);
			return;
		}
		
		// Between 10 and 15 units, the elk turns away and speeds up toward 5 by 1% per frame.
		if (targetDir.magnitude > turnStartDistance) {
			boid.SuspendMovementAnimation(false);
			
			// Face exactly away from the wolf if in the face off and move
			// him back.
			Debug.DrawRay(transform.position, currentDir * 100, Color.white);

			Quaternion rot = Quaternion.LookRotation(currentDir);
			transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime);
			
			lerpSpeed = Mathf.Lerp(lerpSpeed, 5f, .01f);
			
			transform.position = transform.position + transform.TransformDirection(Vector3.forward) * lerpSpeed * Time.deltaTime;
		}
		else {
			// Within 10 units, the elk faces the attacker and backs off at backingOffSpeed. The
			// Walk clip plays reversed, except while kicking.
			boid.SuspendMovementAnimation(true);
			
			lerpSpeed = 0;

			// KEEP FACING AT THE WOLF
			Quaternion rot = Quaternion.LookRotation(targetDir);
			transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime);

			if (! kicking) {
				transform.position = transform.position + transform.TransformDirection(-Vector3.forward) * (backingOffSpeed) * Time.deltaTime;
				elk.Animate("Walk",-1f);
			}
		}
	}

	void RecoveredFromKick() { 
		kicking = false;
	}

	public void OnBitten(Transform attacker) { 
		// kicking suppresses the backing-off movement until RecoveredFromKick runs 2 s later.
		kicking = true;
		
		// See where the attacker is.
		Vector3 atkDir = attacker.position - transform.position;
		// If the attack is in the same direction as our forward,
		// kick backwards.
		if (Vector3.Dot(transform.TransformDirection(Vector3.forward), atkDir) > 0)
			gameObject.SendMessage("FrontKick", attacker);
		else
			gameObject.SendMessage("Kick", attacker);
		
		// Make him truly "kick back", by stopping out active movement
		// until the kick is complete.
		Invoke("RecoveredFromKick", 2);
	}
}
