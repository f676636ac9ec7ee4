using UnityEngine;

/// <summary>
/// Wags its tail near the player and sniffs when the player stands still.
/// </summary>
public class MateIdleState : CreatureStateBase {
	public float maxIdleDistance = 5;
	
	private MateFSM mfsm;
	
	// Mate control.
	private float maxTailWagTime = 3;
	private float tailWagMinRange = 5;
	private float tailWagMaxRange = 10;
	private float continueTailWagTimer;
	private float nextTailWagTimer;
	
	private WolfFSM mate;
	
	// Sniff the player.
	private float playerIdleSniffTime = 10;
	private float playerIdleTime;
	private float continueSniffingTimer;
	
	private Vector3 lastPlayerPosition;
	
	public override string StateName() {
		return "MateIdle";
	}
	
	// Cache the MateFSM so it is known when to
	// switch to follow.
	public override void Enter(GameObject go) {
		base.Enter(go);
		
		mfsm = (MateFSM)GetComponent(typeof(MateFSM));
		
		// Set it to loopping. The MateFSM leaves the decision up to the state.
		mfsm.anim["Tail_motion"].wrapMode = WrapMode.Loop;
		
		// The mate comes from MateFSM here, replacing any mate given through SetMate before Enter.
		mate = mfsm.GetMate();
		
		// Set to ready tail-wag in the near future (or 0).
		nextTailWagTimer = 0.0f;

		// Let it wag a bit before it starting thinking on the next wag.
		continueTailWagTimer = 3;
		
		continueSniffingTimer = 3;
		
		// A mate is required here. Only Execute checks for null.
		lastPlayerPosition = mate.transform.position;
	}

	// Super.
	public override void Exit (GameObject go) {
		base.Exit(go);
		
		if (boid.MovementAnimationSuspended()) {
			boid.SuspendMovementAnimation(false);
		}
	}

	// Tail wag and check if mate is gettting too close.
	public override void Execute (GameObject go) {
		base.Execute(go);
		
		if (!mate) {
			return;
		}
		
		// Sniffing takes priority once the player has not moved for more than 10 s. Any movement
		// resets the idle time below.
		if (lastPlayerPosition == mate.transform.position && playerIdleTime > playerIdleSniffTime) {
			// Sniff the player.
			if (!boid.MovementAnimationSuspended()) {
				boid.SuspendMovementAnimation(true);
			}
			
			mfsm.Animate("Sniff_noses", 1.0f);
			
			continueSniffingTimer -= Time.deltaTime;
			
			// After 3 s of sniffing, the idle count restarts, so the next sniff needs another 10 s
			// of stillness.
			if (continueSniffingTimer <= 0f){
				continueSniffingTimer = 3;
				playerIdleTime = 0;
				boid.SuspendMovementAnimation(false);
			}
		}
		// Are we close, haven't started, and it isn't time to stop.
		else if ((transform.position - mate.transform.position).magnitude < 2f
			&& nextTailWagTimer <= 0f && continueTailWagTimer > 0f) {
			
			if (!boid.MovementAnimationSuspended()) {
				// Basically, only play once .
				boid.SuspendMovementAnimation(true);
			}
			
			mfsm.Animate("Tail_motion", 1.0f);
			
			continueTailWagTimer -= Time.deltaTime;
		}
		// The mate is close and has enough wag in its timer.
		else if (nextTailWagTimer <= 0.0f && continueTailWagTimer <= 0f) {
			// This schedules the next wag 5–10 s away, with a duration of 1–3 s.
			nextTailWagTimer = Random.Range(tailWagMinRange,tailWagMaxRange);
			continueTailWagTimer = Random.Range(1.0f,maxTailWagTime);
			
			if (boid.MovementAnimationSuspended()) {
				boid.SuspendMovementAnimation(false);
			}
		}
		else if (nextTailWagTimer > 0.0f) {
			// Keep advancing in time.
			nextTailWagTimer -= Time.deltaTime;
		}
		else if (boid.MovementAnimationSuspended()) {
			// If we're not close, then we're not animating,
			// and this animation should be allowed to go off.
			boid.SuspendMovementAnimation(false);
		}
		
		// Stillness uses exact Vector3 equality, so any change in position resets it.
		if (lastPlayerPosition == mate.transform.position) {
			playerIdleTime += Time.deltaTime;
		}
		else {
			playerIdleTime = 0;
		}
		lastPlayerPosition = mate.transform.position;
	}
	
	// Set mate to this and cache the WolfFSM.
	public void SetMate(Transform mt) {
		mate = (WolfFSM)mt.GetComponent(typeof(WolfFSM));
	}
}
