/*
 * Drives a companion wolf as a finite state machine built on CreatureFSM, switching among state
 * components attached to the same GameObject. Awake looks up those components, Start enters idle,
 * and each Update runs UpdateFSM and then applies transition rules based on distance to the player
 * wolf, the stored health percentage and the current mission state. Health and energy messages set
 * flags, and the health ones can send the mate to seek a carcass. PlayerHowl and ChangeDead are
 * coroutines that take over the state for a while. Most of Update is skipped until SetMate has
 * supplied a player.
 */
using UnityEngine;
using System.Collections;

public class MateFSM : CreatureFSM
{
	public bool destroyOnArrive = true;
	
	public TextMesh debugText;
	public AudioClip howlSound;
	/// <summary>
	/// Past this distance from the player, Update forces followPlayer outside the StrangerWolf
	/// mission state and drops eating; inside StrangerWolf, coming within it makes the mate idle.
	/// </summary>
	public float maxMateDistance = 50.0f;
	public float maxRunSpeed = 12.00f;
	/// <summary>
	/// Below this health fraction, Update searches for a carcass to guard, or starts eating one
	/// already guarded and reached.
	/// </summary>
	public float goodHealthThreshold = 0.75f;
	/// <summary>
	/// Radius for automatic hunting and carcass search; a grizzly must also be within half of it
	/// from the player.
	/// </summary>
	public float maxAutoHuntRange = 20.0f;

	private WolfFSM player;
	private BoidBase playerboid;
	private SeekState seek;
	private NullState nulls;
	private DeadState dead;
	private EatingState eating;
	private MateIdleState idle;
	private MateFollowPlayer followPlayer;
	private MateHunting hunting;
	private MateGuardCarcass guard;
	private MateElkHunting elkHunting;
	private MateGrizzlyAttack grizzly;
	private BoidBase boid;
	private AudioSource howler;

	private bool hungry;
	/// <summary>
	/// Set while there is no player, or when SetMate replaces a different player; the next Update
	/// that has a player switches to followPlayer and clears it.
	/// </summary>
	private bool previouslyNoPlayer;
	private bool tired;
	private bool veryTired;
	private float energyPercentage = 1.0f;
	private float healthPercentage = 1.0f;
	/// <summary>
	/// Set by PlayerHowl and cleared when followPlayer arrives; while set, carcass search and the
	/// health-triggered carcass seek are skipped.
	/// </summary>
	private bool forceReturnToPlayer;
	/// <summary>
	/// Seconds the death pose is held before resurrection is requested; ChangeDead subtracts from
	/// this field directly.
	/// </summary>
	public float deathRespawnTime = 3.0f;

	/// <summary>
	/// Awake runs before any Start, so these references exist when Start enters idle; a missing
	/// state only prints an error, while boid is used without a check.
	/// </summary>
	private void Awake ()
	{
		// debug text for state debugging
		if (debugText) {
			debugText.renderer.enabled = false;
		}
		
		// check for null variables
		if (seek == null) {
			seek = (SeekState)GetComponent (typeof(SeekState));
		}
		if (nulls == null) {
			nulls = (NullState)GetComponent (typeof(NullState));
		}
		if (dead == null) {
			dead = (DeadState)GetComponent (typeof(DeadState));
		}
		if (eating == null) {
			eating = (EatingState)GetComponent (typeof(EatingState));
		}
		if (idle == null) {
			idle = (MateIdleState)GetComponent (typeof(MateIdleState));
		}
		if (followPlayer == null) {
			followPlayer = (MateFollowPlayer)GetComponent (typeof(MateFollowPlayer));
		}
		if (hunting == null) {
			hunting = (MateHunting)GetComponent (typeof(MateHunting));
		}
		if (guard == null) {
			guard = (MateGuardCarcass)GetComponent (typeof(MateGuardCarcass));
		}
		if (elkHunting == null) {
			elkHunting = (MateElkHunting)GetComponent (typeof(MateElkHunting));
		}
		if (grizzly == null) {
			grizzly = (MateGrizzlyAttack)GetComponent (typeof(MateGrizzlyAttack));
		}

		// error checking
		if (!seek) {
			print ("ERROR: SeekState script is not attached to " + gameObject.name);
		}
		if (!nulls) {
			print ("ERROR: NullState script is not attached to " + gameObject.name);
		}
		if (!dead) {
			print ("ERROR: DeadState script is not attached to " + gameObject.name);
		}
		if (!eating) {
			print ("ERROR: EatingState script is not attached to " + gameObject.name);
		}
		if (!idle) {
			print ("ERROR: MateIdleState script is not attached to " + gameObject.name);
		}
		if (!followPlayer) {
			print ("ERROR: MateFollowPlayer script is not attached to " + gameObject.name);
		}
		if (!hunting) {
			print ("ERROR: MateHunting script is not attached to " + gameObject.name);
		}
		if (!guard) {
			print ("ERROR: MateGuardCarcass script is not attached to " + gameObject.name);
		}
		if (!elkHunting) {
			print ("ERROR: MateElkHunting script is not attached to " + gameObject.name);
		}
		if (!grizzly) {
			print ("ERROR: MateGrizzlyAttack script is not attached to " + gameObject.name);
		}

		boid = (BoidBase)GetComponent (typeof(BoidBase));
		boid.LockHeadOnIdle ();
	}

	private void Start ()
	{
		// Outside the editor any child camera is switched off.
		if (!Application.isEditor) {
			Camera cam = (Camera)GetComponentInChildren (typeof(Camera));
			if (cam) {
				cam.enabled = false;
			}
		}

		// initially in idle state
		Initialize ();
		// Initialize runs before the first state is set, and Enter is called explicitly for this
		// initial state.
		SetCurrentState (idle);
		idle.Enter (gameObject);
	}

	public void OnSuspend ()
	{
	}

	public void OnResume ()
	{
	}

	public void ExitScene ()
	{
		ChangeState (seek);
	}

	public void NullState ()
	{
		ChangeState (nulls);
	}

	/// <summary>
	/// Checks the target's components in order grizzly, elk, then coyote or hare; any other target
	/// leaves the current state unchanged.
	/// </summary>
	public void HelpWith (Transform target)
	{
		CreatureFSM cfsm = (CreatureFSM)target.GetComponent (typeof(CreatureFSM));
	
		if (cfsm.GetComponent (typeof(GrizzlyFSM))) {
			grizzly.SetGrizzlyTarget (target);
			ChangeState (grizzly);
		} else if (cfsm.GetComponent (typeof(ElkFSM))) {
			elkHunting.SetHuntingTarget (target);
			ChangeState (elkHunting);
		} else if (cfsm.GetComponent (typeof(CoyoteFSM)) || cfsm.GetComponent (typeof(HareFSM))) {
			hunting.SetHuntingTarget (target);
			ChangeState (hunting);
		}
	}

	/// <summary>
	/// Replacing an existing, different player marks previouslyNoPlayer so the next Update moves to
	/// followPlayer. A WolfFSM on this same object is disabled, leaving this FSM to run it.
	/// </summary>
	public void SetMate (Transform mate)
	{
		if (player && mate != player.transform) {
			previouslyNoPlayer = true;
		}
		
		WolfFSM wfsm = (WolfFSM)GetComponent (typeof(WolfFSM));
		player = (WolfFSM)mate.GetComponent (typeof(WolfFSM));
		playerboid = (BoidBase)mate.GetComponent (typeof(BoidBase));
		followPlayer.SetMate (mate);

		if (wfsm) {
			wfsm.enabled = false;
		}
	}

	public void SeekMate ()
	{
		followPlayer.SetMate (player.transform);
		ChangeState (followPlayer);
	}

	public WolfFSM GetMate ()
	{
		return player;
	}

	private void ToggleDebugText ()
	{
		if (debugText && Application.isEditor) {
			debugText.renderer.enabled = (debugText.renderer.enabled == true) ? false : true;
		}
	}

	/// <summary>
	/// Engages the closest grizzly only if it is within maxAutoHuntRange of the mate and within
	/// half of it from the player; e.g. with range 20, a grizzly 15 from the mate but 12 from the
	/// player is ignored because 12 is not below 10.
	/// </summary>
	private void CheckForGrizzly ()
	{
		Transform g;
		float d = 999.0f;
		
		g = ClosestCritterOfType (typeof(GrizzlyFSM), out d);
		
		if (d < maxAutoHuntRange) {
			if ((player.transform.position - g.position).magnitude < maxAutoHuntRange / 2) {
				grizzly.SetGrizzlyTarget (g);
				ChangeState (grizzly);
				return;
			}
		}
	}

	/// <summary>
	/// Elk take priority over hares; coyotes are hunted only when HelpWith names one.
	/// </summary>
	private void CheckForEdibleCritters ()
	{
		Transform critter;
		float dist = 999.0f;
		
		// look for elk first
		critter = ClosestCritterOfType (typeof(ElkFSM), out dist);
		
		if (dist < maxAutoHuntRange) {
			elkHunting.SetHuntingTarget (critter);
			ChangeState (elkHunting);
			return;
		}
		
		// look for smaller critters
		critter = ClosestCritterOfType (typeof(HareFSM), out dist);
		if (dist < maxAutoHuntRange) {
			hunting.SetHuntingTarget (critter);
			ChangeState (hunting);
			return;
		}
	}

	/// <summary>
	/// Linear scan of all objects tagged Carcass for the one nearest the mate; returns null when
	/// there are none or the nearest is not within maxAutoHuntRange.
	/// </summary>
	private Transform FindNearestCarcass ()
	{
		GameObject[] carcasses = GameObject.FindGameObjectsWithTag ("Carcass");
		float dist = 999.0f;
		float nDist = 999.0f;
		GameObject nextCarcass = null;
		for (int i = 0; i < carcasses.Length; i++) {
			GameObject c = carcasses [i];
			dist = (transform.position - c.transform.position).magnitude;
			if (dist < nDist) {
				nDist = dist;
				nextCarcass = c;
			}
		}
		if (nextCarcass != null && nDist < maxAutoHuntRange) {
			return nextCarcass.transform;
		}
		return null;
	}

	/// <summary>
	/// Later blocks in this method can override a state chosen earlier in the same frame: the
	/// distance rule, the carcass search and the eating checks all run after the per-state branch.
	/// </summary>
	private void Update ()
	{
		if (Input.GetKeyDown ("[*]")) {
			ToggleDebugText ();
		}
		
		//for debug allow mate death
		if (Application.isEditor) {
			if (Input.GetKeyDown ("[6]")) {
				BroadcastMessage ("Death");
			}
		}
		
		UpdateFSM ();
		
		// waiting for player
		if (!player) {
			previouslyNoPlayer = true;
			return;
		} else if (previouslyNoPlayer) {
			ChangeState (followPlayer);
			previouslyNoPlayer = false;
		}
		
		float d = (player.transform.position - transform.position).magnitude;
		
		if (IsInState (dead)) {
			return;
		}
		
		// deal with special cases for state changes
		if (MissionFSM.main.CurrentState ().StateName () == "StrangerWolf") {
			if (!IsInState (idle)) {
				// idle when close enough to the player
				if (d < maxMateDistance) {
					ChangeState (idle);
				}
			}
		} else {
			if (IsInState (idle)) {
				// look for and eat critters
				CheckForGrizzly ();
				if (!IsInState (grizzly)) {
					// Hunting starts below 90% health. SeekMate runs after it, so a mate farther
					// than idle.maxIdleDistance ends the frame following the player even if a hunt
					// was just chosen.
					if (healthPercentage < 0.9f) {
						CheckForEdibleCritters ();
					}
					if (d > idle.maxIdleDistance) {
						SeekMate ();
					}
				}
			} else if (IsInState (followPlayer)) {
				if (followPlayer.HasArrived ()) { 
					forceReturnToPlayer = false;
					ChangeState (idle);
				} else {
					// Within 5 units the mate copies the player's boid speed when it is positive;
					// otherwise both the boid and the state use maxRunSpeed, e.g. a player at 4
					// units moving at 6 sets the mate's speed to 6.
					if (d < 5.0F) {
						// if there is a player...
						if (playerboid.maxSpeed > 0) {
							// ...match the player's speed when close
							float newSpeed = playerboid.maxSpeed;
							boid.maxSpeed = newSpeed;
							followPlayer.maxSpeedForState = newSpeed;
						}
					} else {
						boid.maxSpeed = maxRunSpeed;
						followPlayer.maxSpeedForState = maxRunSpeed;
					}
				}
			} else if (IsInState (hunting)) {
				Transform hcritter = hunting.GetHuntingTarget ();
				
				// if our target Transform is nulled and we're in the Hunt state, leave Hunt state
				if (hunting.HuntFinished ()) {
					if (!hcritter) {
						ChangeState (followPlayer);
					} else {
						guard.SetCarcassTarget (hcritter);
						ChangeState (guard);
						hunting.SetHuntingTarget (null);
					}
				}
			} else if (IsInState (elkHunting)) {
				Transform elk = elkHunting.GetHuntingTarget ();
				
				if (elkHunting.HuntFinished ()) {
					if (!elk) {
						ChangeState (followPlayer);
					} else {
						// guard the carcass
						guard.SetCarcassTarget (elk);
						ChangeState (guard);
						elkHunting.SetHuntingTarget (null);
					}
				}
			} else if (IsInState (guard)) {
				// While hurt and not finished guarding, the mate starts eating once it has arrived
				// and an eating target other than itself is set; otherwise it leaves when the
				// carcass is gone or guarding is done.
				if (GetHealthPercentage () < 1.0f && !guard.IsFinishedGuarding ()) {
					if (guard.GetCarcassTarget ()) {
						Debug.DrawLine (transform.position + transform.TransformDirection (Vector3.forward) + transform.TransformDirection (Vector3.up), guard.GetCarcassTarget ().position, Color.yellow);
					}
					// when arrived start eating
					if (guard.HasArrived () && eating.GetEatingTarget () != transform && eating.GetEatingTarget () != null) {
						ChangeState (eating);
					}
				} else {
					if (!guard.GetCarcassTarget () || guard.IsFinishedGuarding ()) {
						ChangeState (followPlayer);
					}
				}
			} else if (IsInState (grizzly)) {
				if (!grizzly.GetGrizzlyTarget ()) {
					ChangeState (idle);
				}
			}
			
			// always follow player if too far away
			if (!IsInState (followPlayer)) {
				// Applies after the per-state branch, so distance overrides hunting, guarding or
				// eating in the same frame.
				if (d > maxMateDistance) {
					ChangeState (followPlayer);
				}
			}
			
			// find a carcass to either just guard or eat
			if (!forceReturnToPlayer) {
				// look for carcasses
				if ((healthPercentage < goodHealthThreshold && !IsInState (guard)
					&& !IsInState (eating) && !IsInState (hunting) && !IsInState (elkHunting) && !IsInState (grizzly))) {
					guard.SetCarcassTarget (FindNearestCarcass ());
					if (guard.GetCarcassTarget () != null) {
						ChangeState (guard);
					}
				} else if (healthPercentage < goodHealthThreshold && IsInState (guard) && guard.HasArrived ()) {
					// Dig in and eat when guarded (like now)
					eating.SetEatingTarget (guard.GetCarcassTarget ());
					ChangeState (eating);
				}
			}

			// if we're eating ...
			if (IsInState (eating)) {
				// if we're not the ones eating ...
				if (eating.GetEatingTarget () != transform) {
					// and if we're not hungry or there's no food ...
					if ((GetHealthPercentage () > 0.99f || eating.GetEatingTarget () == null || d > maxMateDistance)) {
						ChangeState (followPlayer);
					} else {
						eating.Eat ();
						
					}
				} else {
					// we are eating ...
					ChangeState (followPlayer);
				}
			}
		}
	}
	
	/// <summary>
	/// Points both the guard and the eating state at a replacement carcass object.
	/// </summary>
	public void RefreshCarcassObject (GameObject c)
	{
		guard.SetCarcassTarget (c.transform);
		eating.SetEatingTarget (c.transform);
	}

	/// <summary>
	/// Runs after Update's transitions, so the debug text shows the current state and the previous
	/// one for this frame.
	/// </summary>
	private void LateUpdate ()
	{
		if (!debugText)
			return;
		debugText.text = CurrentState ().StateName ();
		if (PreviousState ()) {
			debugText.text += ", " + PreviousState ().StateName ();
		}
	}

	// device methods

	public bool IsTired ()
	{
		return tired;
	}

	public bool IsVeryTired ()
	{
		return veryTired;
	}

	/// <summary>
	/// The tired and very tired flags are kept mutually exclusive; the energy fraction argument is
	/// not used.
	/// </summary>
	void OnVeryLowEnergy (float energyFraction)
	{
		veryTired = true;
		tired = false;
	}

	void OnLowEnergy (float energyFraction)
	{
		tired = true;
		veryTired = false;
	}

	void OnRecoveredEnergy (float energyFraction)
	{
		tired = false;
		veryTired = false;
	}

	/// <summary>
	/// Picks any Carcass-tagged object found, with no distance check, unlike FindNearestCarcass;
	/// Update's distance rule and carcass search can still replace the seek state later.
	/// </summary>
	void OnVeryLowHealth (float healthFraction)
	{
		if (!hungry) {
			hungry = true;
		}

		// auto-seek carcass if found when in low health state
		if (!forceReturnToPlayer) {
			GameObject c;
			c = GameObject.FindWithTag ("Carcass");
			if (c) {
				seek.SetSeekTarget (c.transform, true);
				ChangeState (seek);
			}
		}
	}

	void OnLowHealth (float healthFraction)
	{
		if (!hungry) {
			hungry = true;
		}
		if (!forceReturnToPlayer) {
			GameObject c;
			c = GameObject.FindWithTag ("Carcass");
			if (c) {
				seek.SetSeekTarget (c.transform, true);
				ChangeState (seek);
			}
		}
	}

	void OnRecoveredHealth (float healthFraction)
	{
		hungry = false;
	}

	// getters and setters

	public void SetMaxSpeed (float speed)
	{
		maxRunSpeed = speed;
		followPlayer.maxSpeedForState = speed;
		elkHunting.maxSpeedForState = speed;
		hunting.maxSpeedForState = speed;
		seek.maxSpeedForState = speed;
	}

	public void SetEnergyPercentage (float energyPercentage)
	{
		this.energyPercentage = energyPercentage;
	}

	public float GetEnergyPercentage ()
	{
		return energyPercentage;
	}

	public void SetHealthPercentage (float healthPercentage)
	{
		this.healthPercentage = healthPercentage;
	}

	public float GetHealthPercentage ()
	{
		return healthPercentage;
	}

	// called externally
	public void ResumeMovementAnimations ()
	{
		boid.SuspendMovementAnimation (false);
	}

	private void StopBitingMe (Transform sender)
	{
	}

	/// <summary>
	/// Holds the mate in the null state for a random 1.5 to 2.0 seconds, then roots it, plays the
	/// howl sound from a child AudioSource and repeats the Howl animation until 95% through.
	/// Movement is then restored and the mate follows the player, while the audio object is
	/// destroyed only after the clip stops playing.
	/// </summary>
	public IEnumerator PlayerHowl ()
	{
		forceReturnToPlayer = true;
		ChangeState (nulls);
		yield return new WaitForSeconds (Random.Range (0.0f, 0.5f) + 1.5f);

		// this surrounds activation of the Howl animation
		boid.SuspendMovementAnimation (true);
		boid.GrowRoots ();
		
		// instantiating... small GameObject for AudioSource
		howler = (AudioSource)new GameObject ().AddComponent (typeof(AudioSource)).GetComponent (typeof(AudioSource));

		// parent source to mate
		howler.transform.parent = transform;
		howler.transform.localPosition = Vector3.zero;

		// attach sound clip
		howler.clip = howlSound;
		// A low rolloff factor makes the howl fade slowly with distance.
		howler.rolloffFactor = 0.1f;
		
		// play that sound...
		howler.Play ();
		Animate ("Howl", 0.3f);      
		// WaitForSeconds(0) resumes on a later frame, so the animation is re-applied about once
		// per frame.
		while (anim ["Howl"].normalizedTime < 0.95f) {
			Animate ("Howl", 0.3f);
			yield return new WaitForSeconds (0);
		}
		boid.SuspendMovementAnimation (false);
		boid.UpRoot ();
		ChangeState (followPlayer);
		while (howler.isPlaying) {
			yield return new WaitForSeconds (0.0f);
		}

		Destroy (howler.gameObject);
	}

	/// <summary>
	/// Notifies the target through OnBitten, which HareFSM handles, then suspends movement
	/// animation for exactly the lunge clip's length before ResumeMovementAnimations runs.
	/// </summary>
	public void AttackTarget (Transform target)
	{
		SendMessage ("Attack", target);	// animation
		target.SendMessage ("OnBitten", transform, SendMessageOptions.DontRequireReceiver);

		// this surrounds activation of the Attack animation
		boid.SuspendMovementAnimation (true);
		Animate ("Lunge_forward_leap_on_gallop", 1.0f);
		Invoke ("ResumeMovementAnimations", anim ["Lunge_forward_leap_on_gallop"].length);
	}

	// death

	private IEnumerator ChangeDead ()
	{
		boid.SuspendMovementAnimation (true);
		boid.GrowRoots ();
		anim ["Fall_down_die"].normalizedTime = 0.0f;
		Animate ("Fall_down_die", 1.0f);
		while (anim ["Fall_down_die"].normalizedTime < 0.95f) {
			Animate ("Fall_down_die", 1.0f);
			yield return new WaitForSeconds (0);
		}
		ChangeState (dead);
	
		// respawn
		while (deathRespawnTime > 0.0f) {
			// wait at the end of Die animation
			anim ["Fall_down_die"].normalizedTime = 0.99f;
			Animate ("Fall_down_die", 1.0f);
			deathRespawnTime -= Time.deltaTime;
			yield return new WaitForSeconds (0);
		}
		
		player.SendMessage ("ResurrectMate", transform);
	}

	/// <summary>
	/// Reached through BroadcastMessage, including the editor's debug key; a disabled component
	/// ignores it, and CancelInvoke drops a pending ResumeMovementAnimations.
	/// </summary>
	private void Death ()
	{
		if (!enabled) {
			return;
		}

		CancelInvoke ();
		StartCoroutine (ChangeDead ());
	}
}
