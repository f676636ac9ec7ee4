using UnityEngine;

/// <summary>
/// Faces an enemy, then plays a look animation for a fixed time or once.
/// </summary>
public class NoticeState : CreatureStateBase {
	public string noticeAnimationName = "idle_stand_look_around";
	
	// Default time to run/face/look at attacker.
	public float noticeTimeInSeconds = 10;
	
	// When did we first enter. To test for how long we should 
	// stay in this state.
	float timeOfNotice;
	
	// Who do we notice?
	Transform noticeTarget;
	
	// We'll need this.
	GrizzlyFSM gfsm;
	
	// Let someone else know not to ask for a Notice as long as we 
	// are one here.
	private bool noticeExpired;
	
	// When first entering the state, we'll face towards the 
	// enemy (fast). Once we finish, we're look at them for the
	// noticeTimeInSeconds.
	private bool facingTarget;
	
	public override string StateName() {
		return "Notice";
	}
	
	public void AddEnemy(Transform t) {
		noticeTarget = t;
	}
	
	public Transform GetEnemy() {
		return noticeTarget;
	}
	
	public bool NoticeExpired() {
		return noticeExpired;
	}

	public override void Enter(GameObject go) {
		base.Enter(go);

		gfsm = (GrizzlyFSM)GetComponent(typeof(GrizzlyFSM));
		// GrowRoots holds the creature in place, and Exit calls UpRoot to release it.
		boid.GrowRoots();

		timeOfNotice = Time.time;
		noticeExpired = false;
		
		// A zero duration means the animation plays once and the notice ends at 95% of the clip.
		// Otherwise it loops for noticeTimeInSeconds.
		if (noticeTimeInSeconds == 0)
			gfsm.anim[noticeAnimationName].wrapMode = WrapMode.Once;
		else 
			gfsm.anim[noticeAnimationName].wrapMode = WrapMode.Loop;
		
		facingTarget = false;
	}

	public override void Exit (GameObject go) {
		base.Exit(go);
		boid.UpRoot();
	}

	public override void Execute (GameObject go) {
		base.Execute (go);

		// If the target is lost, the notice ends.
		if (!noticeTarget) {
			noticeExpired = true;
			return;
		}

		if (!facingTarget) {
			// The look phase starts only after Face reports a value below 20.
			if (gfsm.Face(noticeTarget.position) < 20) {
				facingTarget = true;
			}
		}
		else {
			if (noticeTimeInSeconds == 0) {
				gfsm.Animate(noticeAnimationName, 1f);

				// Keep facing the attacker.
				transform.localRotation = Quaternion.LookRotation(noticeTarget.position - transform.position);

				if (gfsm.anim[noticeAnimationName].normalizedTime >= 0.95) {
					noticeExpired = true;
				}
			}
			else {
				// Time counts from Enter, so the turning phase uses up part of the notice time.
				if (noticeTimeInSeconds != 0 && timeOfNotice + noticeTimeInSeconds < Time.time) {
					noticeExpired = true;
				}
				else {
					gfsm.Animate(noticeAnimationName, 1f);

					// Keep facing the attacker.
					transform.localRotation = Quaternion.LookRotation(noticeTarget.position - transform.position);
				}
			}
		}
	}
}
