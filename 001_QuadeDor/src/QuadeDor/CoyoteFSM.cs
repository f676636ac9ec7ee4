/*
 * Runs a coyote's behaviour as a state machine built on CreatureFSM. Start looks up the wander,
 * eating, dead, escape, seek and null state components on the same GameObject, then starts network
 * clients in the null state and everyone else in seek. Each Update runs the inherited FSM step and
 * then picks at most one transition among seek, eating and wander, from the seek target and
 * arrival. No transition is picked while escaping or dead. Update also sets the boid's enemy panic
 * distance. Message callbacks move the machine into escape, dead or wander from outside events,
 * and LateUpdate writes the current and previous state names to an optional debug label.
 */
using UnityEngine;

public class CoyoteFSM : CreatureFSM {

	public TextMesh debugText;
		
	private WanderState wander = null;
	private EatingState eating = null;
	private DeadState dead = null;
	private EscapeState escape = null;
	private SeekState seek = null;	
	private NullState nulls = null;
	
	private BoidBase boid;
	
	/// <summary>
	/// Set by OnBitten and handed on to the dead state, so it stays set after the coyote dies.
	/// </summary>
	private Transform lastAttacker = null;
	/// <summary>
	/// Assigned to boid.enemyPanicDistance each Update, which SteeringFleeEnemies compares
	/// distances against. For example, an enemy 10 units away triggers fleeing only while the seek
	/// target is not a carcass (10 &lt; 15, but not 10 &lt; 5).
	/// </summary>
	private float carcassPanicDistance = 5f;
	private float otherPanicDistance = 15f;

	public Transform GetLastAttacker() {
		return lastAttacker;
	}

	private void Start()
	{
		Initialize();
		if(debugText) debugText.renderer.enabled = false;

		if(wander == null)
			wander = (WanderState)gameObject.GetComponent("WanderState");
		if(eating == null)
			eating = (EatingState)gameObject.GetComponent("EatingState");
		if(dead == null)
			dead = (DeadState)gameObject.GetComponent("DeadState");
		if(escape == null)
			escape =(EscapeState)gameObject.GetComponent("EscapeState");
		if(seek == null)
			seek =(SeekState)gameObject.GetComponent("SeekState");
		if(nulls == null)
			nulls =(NullState)gameObject.GetComponent(typeof(NullState));
		
		// A missing state component is only reported with print, and Start carries on.
		if(!wander)
			print("ERROR: WanderState script is not attached to " + gameObject.name);
		if(!eating)
			print("ERROR: EatingState script is not attached to " + gameObject.name);
		if(!dead)
			print("ERROR: DeadState script is not attached to " + gameObject.name);
		if(!escape)
			print("ERROR: EscapeState script is not attached to " + gameObject.name);
		if(!seek)
			print("ERROR: SeekState script is not attached to " + gameObject.name);
		if(!nulls)
			print("ERROR: NullState script is not attached to " + gameObject.name);

		boid = GetComponent(typeof(BoidBase)) as BoidBase;
		
		// Only the non-client side starts seeking; a network client sits in the null state.
		if(Network.isClient) {		
			SetCurrentState(nulls);
			nulls.Enter(gameObject);
		}
		else {
			SetCurrentState(seek);
			seek.Enter(gameObject);
		}
	}
	
	#region Message callbacks
	private void OnBitten(Transform attacker) {
		
		lastAttacker = attacker;
		dead.SetLastAttacker(lastAttacker);		
		
		// if OnDeath hasn't been called yet
		if(!IsInState(dead)) {
			// While the coyote is alive, a bite is passed on as an Attack message to the
			// components on this GameObject.
			gameObject.SendMessage("Attack", attacker);
		}
		// we're dead and they keep biting us
		else if(IsInState(dead)) {
			dead.Bite(attacker);
		}
	}
	
	// if we're currently eating a carcass
	private void StopBitingMe(Transform sender) {
		if(IsInState(eating)) {
			// The eating target is cleared before leaving the eating state.
			eating.SetEatingTarget(null);
			ChangeState(wander);
		}
	}
	#endregion

	// Private methods
	private void ToggleDebugText() {	
		if(debugText && Application.isEditor)
			debugText.renderer.enabled = !debugText.renderer.enabled;
	}

	private void Update()
	{
		if(Input.GetKeyDown("[*]")) {
			ToggleDebugText();
		}

		UpdateFSM();
		
		Transform seekTarget = seek.GetSeekTarget();
		
		// The else-if chain means only the first matching branch acts each frame. For example,
		// eating right after escape goes back to seek before the empty-target check is reached.
		if (!IsInState(escape) && !IsInState(dead)) {
			if (IsInState(seek) && seekTarget != null) {
				if (seek.HasArrived()) {
					eating.SetEatingTarget(seekTarget);
					ChangeState(eating);
				}
			}
			else if(IsInState(seek) && seekTarget == null) {
				ChangeState(wander);			
			}
			else if(IsInState(eating) && PreviousState() == escape) {
				ChangeState(seek);
			}
			else if(IsInState(eating) && eating.GetEatingTarget() == null) {
				ChangeState(wander);
			}
			else if (IsInState(eating)) {
				eating.Eat();
			}
			else if (IsInState(wander) && seekTarget != null) {
				ChangeState(seek);
			}
			else if(IsInState(wander) && seekTarget == null) {
				// This only sets a target. The state changes to seek on a later frame, through the
				// wander-with-target branch. If there is no carcass, the first ElkFSM found is
				// used instead.
				Transform closestCarcass = FindNearestCarcass();
				if(closestCarcass) {
					seek.SetSeekTarget(closestCarcass);
				}
				else {
					ElkFSM hack = FindObjectOfType(typeof(ElkFSM)) as ElkFSM;
					if(hack)
						seek.SetSeekTarget(hack.transform);
				}
			}			
		}
		
		if(seekTarget && seekTarget.tag == "Carcass" && !IsInState(escape)) {
			boid.enemyPanicDistance = carcassPanicDistance;
		}
		else {
			boid.enemyPanicDistance = otherPanicDistance;
		}
	}
	
	private void LateUpdate()
	{		
		if(!debugText)
			return;
		debugText.text = CurrentState().StateName();
		if(PreviousState()) {
			debugText.text += ", " + PreviousState().StateName();	
		}
	}

	private void OnEnemyDetected(Transform et) {
		escape.AddEnemy(et);
		// CancelInvoke with no arguments stops every pending Invoke on this component.
		CancelInvoke();
		
		if(!IsInState(escape))
			ChangeState(escape);
	}
	
	private void Death() {
		// The mission manager is found by GameObject name on each death, and the mission event is
		// registered before the state changes to dead.
		GameObject.Find("MissionManager").SendMessage("RegisterCoyoteDeath", gameObject);
		CancelInvoke();	
		
		// manage events correctly
		MissionFSM.main.RegisterEvent(MissionFSM.Event.CoyoteKilled);
		ChangeState(dead);
	}
}
