/*
 * Runs a grizzly bear's behaviour as a state machine on the server or in an offline game; clients
 * sit in the null state and return early from Update. Each Update first advances the current state
 * through UpdateFSM, then chooses the next one: seeking and eating the nearest carcass, wandering
 * when sated or when no carcass exists, defending against enemies in range, briefly noticing
 * intruders near a guarded carcass, and fleeing. Message handlers such as OnEnemyDetected,
 * OnBitten, the health signals and Death feed this loop through shared fields like lastAttacker,
 * lastHealthFraction, hungry and the rage and back-bite timers. A bear below healthFractionToFlee
 * runs toward a distant point and is destroyed after runawayDisappearInSecs.
 */
using UnityEngine;
using System.Collections;

public class GrizzlyFSM : CreatureFSM {
	
	public TextMesh debugText;

	private WanderState wander;
	private EatingState eating;
	private DeadState dead;
	private EscapeState escape;
	private SeekState seek;
	private NullState nulls;
	private NoticeState notice;
	private GrizzlyDefense defense;
	
	/// <summary>
	/// Compared against lastHealthFraction. Below it, enemy detection or the escape state make the
	/// bear run off and disappear instead of guarding.
	/// </summary>
	public float healthFractionToFlee = 0.2f;
	/// <summary>
	/// A seek target closer than this counts as a guarded carcass. OnEnemyDetected also uses it to
	/// choose between noticing and escaping.
	/// </summary>
	public float carcassGuardDistance = 20.0f;
	/// <summary>
	/// Defense reach when not guarding a carcass. While guarding, TargetInDefenseRange uses the
	/// larger carcass range instead.
	/// </summary>
	public float standingDefenseRange = 5.0f;
	public float standingCarcassDefenseRange = 10.0f;
	
	public float runawayDisappearInSecs = 20.0f;
	public float disappearEscapeSpeed = 25.0f;
	
	private Transform lastAttacker;
	
	/// <summary>
	/// Once true, Update skips its normal branches and only steers the flight toward
	/// disappearTarget.
	/// </summary>
	private bool willDisappear;
	private Transform disappearTarget;
	
	/// <summary>
	/// Counts down only while the bear is not enraged. A surprise attack on an enemy behind the
	/// bear needs it at or below zero.
	/// </summary>
	private float backBiteTime;
	private float enragedTime;
	private bool enraged;
	
	/// <summary>
	/// Time after which OnEnemyDetected may enter the notice state again.
	/// </summary>
	private float canNoticeAgainTime;
	
	private Transform previouslyNoticedTarget;
	
	//============================================
	//	Hunger controls
	// =============================================
	private bool hungry = true;
	
	//=============================================
	//	Turning speeds
	private float standingTurnDegreesPerSecond = 85.0f;
	private float madTurnDegreesPerSecond = 140.0f;
	
	//============================================
	//	Health utils
	//============================================

	private float lastHealthFraction = 1.0f;
	
	//=============================================================================
	//	Initializes the default state of the bear; on the server bears start out
	//  seeking a carcass, on clients they stay in the null state.
	// ============================================================================
	void Start() {
		
		Initialize();
		
		if( debugText ) {
			debugText.renderer.enabled = false;
		}
		
		if( wander == null )
		{
			wander = (WanderState) gameObject.GetComponent(typeof(WanderState));
		}
		if( eating == null )
		{
			eating = (EatingState) gameObject.GetComponent(typeof(EatingState));
		}
		if( dead == null )
		{
			dead = (DeadState) gameObject.GetComponent(typeof(DeadState));
		}
		if( escape == null )
		{
			escape = (EscapeState) gameObject.GetComponent(typeof(EscapeState));
		}
		if( seek == null)
		{
			seek = (SeekState) gameObject.GetComponent(typeof(SeekState));
		}
		if( nulls == null)
		{
			nulls = (NullState) gameObject.GetComponent(typeof(NullState));
		}
		if( notice == null)
		{
			notice = (NoticeState) gameObject.GetComponent(typeof(NoticeState));
		}
		if( defense == null)
		{
			defense = (GrizzlyDefense) gameObject.GetComponent(typeof(GrizzlyDefense));
		}
		
		if( !wander ) {
  		  	print("ERROR: WanderState script is not attached to "+gameObject.name);
		}
		if( !eating ) {
			print("ERROR: EatingState script is not attached to "+gameObject.name);
		}
		if( !dead ) {
			print("ERROR: DeadState script is not attached to "+gameObject.name);
		}
		if( !escape ) {
			print("ERROR: EscapeState script is not attached to "+gameObject.name);
		}
		if( !seek ) {
			print("ERROR: SeekState script is not attached to "+gameObject.name);
		}
		if( !nulls ) {
			print("ERROR: NullState script is not attached to "+gameObject.name);
		}
		if( !notice ) {
			print("ERROR: NoticeState script is not attached to "+gameObject.name);
		}
		if( !defense ) {
			print("ERROR: GrizzlyDefense script is not attached to "+gameObject.name);
		}
		
		// Only the server or an offline game runs the real behaviour; a client's bear is driven by
		// RPCs such as Animate.
		if( Network.isClient ) {
			SetCurrentState(nulls);
			nulls.Enter(gameObject);
		}
		else {
			SetCurrentState(seek);
			seek.Enter(gameObject);
		}
	}
	
	/// <summary>
	/// Gets the last creature who performed an attack on this bear.
	/// </summary>
	/// <returns>
	/// The last attacker, or null if not attacked.
	/// </returns>
	public Transform GetLastAttacker() {
		return lastAttacker;
	}
	
	//==============================
	/// Signals received
	//==============================
	
	void OnBitten( Transform attacker ) {
		lastAttacker = attacker;
		dead.SetLastAttacker(attacker);
		// A bite always enrages the bear and sends it to attack the biter. The enemy is set before
		// the change to defense, so the defense state already has it when it becomes current.
		if( !IsInState(dead) ) {
			if( IsInState(defense) ) {
				SetEnraged();
				defense.SetEnemy(attacker);
				defense.AttackTarget(attacker);
			}
			else {
				defense.SetEnemy(attacker);
				SetEnraged();
				ChangeState(defense);
				defense.AttackTarget(attacker);
			}
		}
		else if( IsInState(dead) ) {
			// After death, bites go to the dead state, and lastAttacker still records who bit
			// last.
			dead.Bite( attacker );
		}
	}
	
	void OnSated() {
		print ("Grizzly's hunger is sated at "+Time.time);
		// Leaving hunger off makes Update move eating to wander, and wander then stays put because
		// that branch needs hungry.
		hungry = false;
	}
	
	void OnHungry() {
		print("Grizzly is hungry again at "+Time.time);
		hungry = true;
	}
	
	/// <summary>
	/// Drops the current meal so the eating branch does not pick the same target again.
	/// </summary>
	void StopBitingMe(Transform sender) {
		if( IsInState(eating) ) {
			eating.SetEatingTarget(null);
			ChangeState( wander );
		}
	}
	
	/// <summary>
	/// Turns debug visualization off or on
	/// </summary>
	void ToggleDebugText() {
    	if( debugText && Application.isEditor ) {
        	debugText.renderer.enabled = !debugText.renderer.enabled;
    	}
	}
	
	/// <summary>
	/// Determines if grizzly is guarding a carcass.
	/// </summary>
	/// <returns>
	/// <c>true</c> if guarding a carcass; otherwise, <c>false</c>.
	/// </returns>
	public bool GuardingCarcass() {
		// Looks only at the seek state's current target, so a carcass counts as guarded only while
		// seek holds it.
		if( seek.GetSeekTarget() ) {
			if( (seek.GetSeekTarget().transform.position - transform.position).magnitude < carcassGuardDistance ) {
				return true;
			}
		}
		return false;
	}
	
	//=============================================================================
	// A collection of bear finite state machine methods
	// =============================================================================
	
	//=============================================================================
	//	Sets the target carcass for seeking
	// =============================================================================
	
	void TargetCarcass( Transform t ) {
		seek.SetSeekTarget(t,true);
		eating.SetEatingTarget(t);
	}
	
	//=============================================================================
	//	Finds the nearest living enemy to the bear among the escape state's enemies
	// =============================================================================
	
	Transform FindNearestEnemy() {
		Transform closestEnemy = null;
		Transform enemy = null;
		// Enemies farther than 999 units are never returned.
		float distanceToEnemy = 999.0f;
		
		float d;
		
		ArrayList enemies = escape.GetEnemies();
		
		for (int i = 0; i < enemies.Count; i++) {
			enemy = (Transform) enemies[i];
			// Skips list entries whose objects have been destroyed. Dead creatures are skipped by
			// the state name check below.
			if( enemy ) {
				d = (enemy.position - transform.position).magnitude;
				CreatureFSM fsm = (CreatureFSM) enemy.GetComponent( typeof(CreatureFSM) );
				if( d < distanceToEnemy && fsm.CurrentState().StateName() != "Dead" ) {
					closestEnemy = enemy;
					distanceToEnemy = d;
				}		
			}			
		}
		
		return closestEnemy;
	}
	
	void Disappear() {
		BoidBase baseBoid = (BoidBase) GetComponent(typeof(BoidBase));
		// On a server the destroy goes out as a buffered RPC to every peer. Offline the whole root
		// object is destroyed here, and a client does nothing itself.
		if( Network.isServer )
		{
			baseBoid.networkView.RPC("NetworkDestroyBoid",RPCMode.AllBuffered,this.networkView.viewID);
		}
		else if(!Network.isClient){
			Destroy(transform.root.gameObject);
		}
	}
	
	//=============================================================================
	// Default update loop: seeking, eating, wandering, defending, noticing
	// enemies and disappearing when fleeing with low health.
	// =============================================================================
	void Update () {
		
		if( Network.isClient ) {
			return;
		}
		
		//Toggle debug text.
		if( Input.GetKeyDown("[*]") ) {
			ToggleDebugText();
		}
		
		UpdateFSM();
		
		// Escape, death and notice are handled further down, and willDisappear overrides
		// everything while the bear is fleeing to vanish.
		if( !willDisappear && !IsInState(escape) && !IsInState(dead) && !IsInState(notice) ) {
			if( IsInState(seek) ) {
				if( seek.GetSeekTarget() != null ) { //When seeking a carcass
					// Face runs only after arrival, turning the bear a little each frame. Eating
					// starts once it faces the carcass within 10 degrees.
					if( seek.HasArrived() && Face ( eating.GetEatingTarget().position ) < 10.0f ) {
						ChangeState( eating );
					}
				}
				else {
					Transform carcass = FindNearestCarcass();
					if( carcass ) {
						TargetCarcass(carcass);
					}
					else {
						ChangeState( wander );
					}
				}
			}
			else if( IsInState(eating) ) {
				if( hungry ) {
					StateBase prevState = PreviousState();
					if( prevState == escape || prevState == defense ) {
						ChangeState( seek );
					}
					else if( eating.GetEatingTarget() == null ) {
						ChangeState( wander );
					}
					else if( defense.GetEnemy() && TargetInDefenseRange( defense.GetEnemy() ) ) {
						ChangeState(defense);
					}
					else
						eating.Eat();
				}
				else {
					ChangeState( wander );
				}
			}
			else if( IsInState(wander) && hungry ) {
				
				//Bear wants to seek a carcass
				if( seek.GetSeekTarget() != null ) {
					ChangeState( seek );
				}
				else { //Bear doesn't have a seek target; so try to get one.
					Transform carcass = FindNearestCarcass();
					if( carcass ) {
						// This only sets targets; the next frame's wander branch sees the seek
						// target and switches to seek.
						TargetCarcass ( carcass.transform );
					}
				}
			}
			else if( IsInState( defense ) ) {
				Transform enemy = defense.GetEnemy();
				if( enemy ) {
					CreatureFSM fsm = (CreatureFSM) enemy.GetComponent( typeof(CreatureFSM ) );
					if( fsm.CurrentState().StateName() == "Dead" ) {
						ChangeState( wander );
					}
				}
				else {
					ChangeState(wander);
				}
			}
			// Automatic defense happens only when the bear is not enraged. An enemy in range in
			// front is confronted, while one behind is attacked at once if the back-bite timer has
			// run out.
			if( !enraged ) {
					Transform nearestEnemy = FindNearestEnemy();
					if( nearestEnemy && TargetInDefenseRange(nearestEnemy) && TargetInFront( nearestEnemy) ) {
						defense.SetEnemy( nearestEnemy );
						if( !IsInState( defense ) ) {
							ChangeState( defense );
						}
					}
					else if( nearestEnemy && TargetInDefenseRange( nearestEnemy ) && !TargetInFront( nearestEnemy) && backBiteTime <= 0.0f ) {
						defense.SetEnemy( nearestEnemy );
						if( !IsInState(defense) ) {
							ChangeState( defense );
						}
						// SetEnraged also resets backBiteTime, and that timer counts down only
						// after the 10 second rage ends. So the next back attack comes at least
						// about 20 seconds later.
						SetEnraged();
						defense.AttackTarget(nearestEnemy);
						ResetBackBiter();
					}
			
			}
			
		}
		else if( willDisappear ) {
			Transform et = FindNearestEnemy();
			if( !IsInState(seek) ) {
				// Aims 1000 units straight ahead. The huge flock weight and zero priority make
				// seek follow this point, at a speed 3 above escape's.
				disappearTarget.position = (transform.position + transform.TransformDirection(Vector3.forward)*1000);
				seek.SetSeekTarget(disappearTarget);
				seek.flockTargetWeight = 10000.0f;
				seek.flockTargetPriority = 0;
				seek.maxSpeedForState = escape.maxSpeedForState + 3.0f;
				ChangeState(seek);
			}
			else if( et ) {
				// Once seeking, the point is moved 1000 units along the nearest enemy's own
				// facing, so the bear runs the way the enemy is looking.
				disappearTarget.position = (et.position + et.TransformDirection(Vector3.forward)*1000);
			}
			
		}
		else if( IsInState(notice) ) {
			// A noticed enemy that comes within defense range starts a defense. When guarding a
			// carcass and closer than carcassAutoAttackDistance, the bear attacks at once.
			if( TargetInDefenseRange(notice.GetEnemy() ) ) {
				defense.SetEnemy(notice.GetEnemy());
				ChangeState( defense );
				if( GuardingCarcass() ) {
					if( (notice.GetEnemy().position - transform.position).magnitude < defense.carcassAutoAttackDistance ) {
						defense.AttackTarget(defense.GetEnemy());
					}
				}
			}
			else if( notice.NoticeExpired() ) {
				ChangeState(wander);
			}
		}
		else if( IsInState(escape) && lastHealthFraction < healthFractionToFlee ) { // Grizzly should decide to flee
			SetWillDisappear();
		}
		
		// While enraged only the rage timer runs; the back-bite timer resumes when rage ends.
		if( enraged ) {
			enragedTime -= Time.deltaTime;
			if( enragedTime <= 0.0f ) {
				enraged = false;
			}
		}
		else
			backBiteTime -= Time.deltaTime;
	}
	
	void LateUpdate() {
		
		if(!debugText)
			return;
		// Shows the current state and, if any, the previous one; in the editor, ToggleDebugText
		// switches it on.
		debugText.text = CurrentState().StateName();
		if( PreviousState() ) {
			debugText.text += ", "+ PreviousState().StateName();
		}
		
		if( IsInState(seek) && seek.GetSeekTarget() ) {
			Debug.DrawLine(transform.position,seek.GetSeekTarget().position,Color.red);
		}
		
	}
	
	//=======================================================
	// 
	//		Defense Utilities
	//
	//=======================================================
	
	public void DefenseFinished() {
		// Going through wander first means the change to escape comes from wander, not from
		// defense.
		if( PreviousState() == escape ) {
			ChangeState(wander);
			ChangeState(escape);
		}
		else {
			RevertToPreviousState();
		}
	}
	
	public void ResetBackBiter () {
		backBiteTime = 10.0f;
	}
	
	public void SetEnraged() {
		enraged = true;
		enragedTime = 10.0f;
		ResetBackBiter();
	}
	
	/// <summary>
	/// Turns toward target by about turnSpeed degrees per second and returns the angle left in
	/// degrees.
	/// </summary>
	public float Face( Vector3 target ) {
			
		// Animate it based on how close we are.
		float turnSpeed;
		if( enraged ) {
			turnSpeed = madTurnDegreesPerSecond + Random.value*40;
		}
		else {
			turnSpeed = standingTurnDegreesPerSecond + Random.value*40;	
		}
		
		Vector3 toTarget = target - transform.position;
		Quaternion startRotation = transform.rotation;
		Quaternion targetRotation = Quaternion.LookRotation(toTarget);
		// Gives the fraction of the remaining angle to cover this frame. Example: 90 degrees left,
		// turnSpeed 90, deltaTime 0.02 gives step 0.02, a 1.8 degree turn. Near the end step
		// passes 1 and Slerp clamps it, so the turn finishes.
		float step = turnSpeed/(Quaternion.Angle(startRotation,targetRotation)) * Time.deltaTime;
		
		Debug.DrawRay(transform.position + Vector3.up*2,transform.rotation * Vector3.forward,Color.red);
		Debug.DrawRay(transform.position + Vector3.up*2,targetRotation*Vector3.forward,Color.red);
		
		transform.rotation = Quaternion.Slerp(startRotation,targetRotation,step);
		// Also drifts the bear backward at one unit per second while it turns.
		transform.position += transform.TransformDirection(-Vector3.forward) * Time.deltaTime;
		
		Debug.DrawRay(transform.position,toTarget,Color.red);
				
		// toTarget is not normalized, so the 0.1 dead zone is a world distance to the side. The
		// animation speed scales with turnSpeed, for example 90 degrees per second plays at double
		// speed.
		float turnDirection = Vector3.Dot(transform.TransformDirection(Vector3.right),toTarget);
		if( turnDirection < -0.1f ) {
			Animate("turn_left_from_standing",turnSpeed/45.0f);
		}
		else if( turnDirection > 0.1f ) {
			Animate("turn_right_from_standing",turnSpeed/45.0f);
		}
		else {
			Animate("idle_all_fours",1);
		}
		
		return Vector3.Angle(transform.TransformDirection(Vector3.forward),toTarget);
		
	}
	
	/// <summary>
	/// Dead targets are never in range, and the reach grows to standingCarcassDefenseRange while
	/// guarding a carcass.
	/// </summary>
	public bool TargetInDefenseRange (Transform t) {
		if( !t ) {
			return false;
		}
		CreatureFSM c = (CreatureFSM) t.GetComponent(typeof(CreatureFSM));
		if( c.CurrentState().StateName() == "Dead" ) {
			return false;
		}
		if( GuardingCarcass() ) {
			Vector3 toTarget = t.position - transform.position;
			return toTarget.magnitude < standingCarcassDefenseRange;
		}
		else return (t.position - transform.position).magnitude < standingDefenseRange;
	}
	
	public bool TargetInFront( Transform t ) {
		Vector3 toTarget = t.position - transform.position;
		// True within 90 degrees of the bear's forward; a target exactly to the side counts as
		// behind.
		if( Vector3.Dot(transform.TransformDirection(Vector3.forward),toTarget) > 0 ) {
			return true;
		}
		return false;
	}
	
	private void SetWillDisappear() {
		// Pushes every escape threshold to 9999 so the escape state keeps fleeing instead of
		// deciding it is safe.
		escape.safeDistance = 9999.0f;
		escape.criticalPanicDistance = 9999.0f;
		escape.fleeEnemiesWeight = 1000.0f;
		escape.maxSpeedForState = disappearEscapeSpeed;
		willDisappear = true;
		if( !disappearTarget ) {
			disappearTarget = new GameObject().transform;
		}
		
		// Death cancels this pending destroy, and OnEnemyDetected leaves it alone once
		// willDisappear is set.
		Invoke("Disappear", runawayDisappearInSecs);
	}
	
	//=======================================================================
	//
	// Signal receivers
	//
	//=======================================================================
	
	void OnEnemyDetected( Transform et ) {
		escape.AddEnemy( et );
		notice.AddEnemy( et );
		if( !willDisappear ) {
			// CancelInvoke stops every pending Invoke on this component.
			CancelInvoke(); //Cancels Disappear.
		}
		Transform carcass = FindNearestCarcass();
		//First determine distance from carcass.
		float closestCarcassDistance;
		if( carcass ) {
			closestCarcassDistance = (transform.position - carcass.position).magnitude;
		}
		else {
			closestCarcassDistance = 9999;
		}
		// Called even when no carcass exists, which sets both the seek and the eating target to
		// null.
		TargetCarcass( carcass );
		// A healthy bear within carcassGuardDistance of a carcass notices or confronts the
		// intruder; any other bear escapes. Example: at 15 units from a carcass with health 0.5 it
		// notices, and at 25 units it escapes.
		if( lastHealthFraction >= healthFractionToFlee && carcass &&  closestCarcassDistance <= carcassGuardDistance ) {
			if( !IsInState(notice) ) {
				if( canNoticeAgainTime < Time.time ) {
					bool noticechange = false;
					//If we haven't noticed it before or aren't guarding a carcass...
					if( (previouslyNoticedTarget != et || !GuardingCarcass() ) ) {
						noticechange = true;
					}
					if( noticechange ) {
						canNoticeAgainTime = Time.time + notice.noticeTimeInSeconds + 2.0f; 
						ChangeState(notice);
						previouslyNoticedTarget = et;
					}
					else if( TargetInDefenseRange(et) && !enraged ) {
						defense.SetEnemy(et);
						ChangeState( defense );
					}
				}
			}
		}
		else {
			if( lastHealthFraction < healthFractionToFlee ) {
				SetWillDisappear();
			}
			if( !IsInState( escape ) ) {
				ChangeState( escape );
			}
		}
	}
	
	/// <summary>
	/// Every health signal only records the fraction; Update and OnEnemyDetected read it when they
	/// decide whether to flee.
	/// </summary>
	void OnLowHealth( float healthFraction ) {
		lastHealthFraction = healthFraction;
	}
	
	void OnVeryLowHealth( float healthFraction ) {
		lastHealthFraction = healthFraction;
	}
	
	void OnRecoveredHealth( float healthFraction ) {
		lastHealthFraction = healthFraction;
	}
	
	void SetHealthPercentage( float healthFraction ) {
		lastHealthFraction = healthFraction;
	}
	
	void Death() {
		MissionFSM.main.RegisterGrizzlyDeath(gameObject);
		// Stops a pending Disappear so a dead bear is not destroyed by its earlier flight.
		CancelInvoke();
		MissionFSM.main.RegisterEvent(MissionFSM.Event.GrizzlyKilled);
		ChangeState(dead);
	}
	
	
}
