/*
 * Runs a hare as a finite state machine that alternates between wandering and eating on a random
 * timer, flees when enemies are reported and dies on a Death message. Start resolves its state
 * components, and Update toggles states only while not escaping or dead.
 */
using UnityEngine;

public class HareFSM : CreatureFSM
{
	public TextMesh debugText;

	private WanderState wander;
	private EatingState eating;
	private DeadState dead;
	private EscapeState escape;
	private NullState nulls;

	/// <summary>
	/// Time.time after which Update toggles between wandering and eating.
	/// </summary>
	private float nextChangeTime;

	// Use this for initialization
	private void Start ()
	{
		Initialize ();

		// debug text for state debugging
		if (debugText) {
			debugText.renderer.enabled = false;
		}
		
		// check for null variables
		if (wander == null) {
			wander = (WanderState)GetComponent ("WanderState");
		}
		if (eating == null) {
			eating = (EatingState)GetComponent ("EatingState");
		}
		if (dead == null) {
			dead = (DeadState)GetComponent ("DeadState");
		}
		if (escape == null) {
			escape = (EscapeState)GetComponent ("EscapeState");
		}
		if (nulls == null) {
			nulls = (NullState)GetComponent (typeof(NullState));
		}

		// error checking
		if (!wander) {
			print ("ERROR: WanderState script is not attached to " + gameObject.name);
		}
		if (!eating) {
			print ("ERROR: EatingState script is not attached to " + gameObject.name);
		}
		if (!dead) {
			print ("ERROR: DeadState script is not attached to " + gameObject.name);
		}
		if (!escape) {
			print ("ERROR: EscapeState script is not attached to " + gameObject.name);
		}
		if (!nulls) {
			print ("ERROR: NullState script is not attached to " + gameObject.name);
		}

		SetCurrentState (wander);
		wander.Enter (gameObject);

		// automatic eating behavior
		nextChangeTime = Time.time + Random.Range (3, 8);
	}

	/// <summary>
	/// While alive the attacker is only recorded on the dead state; after death the bite goes to
	/// that state.
	/// </summary>
	private void OnBitten (Transform attacker)
	{
		if (IsInState (dead)) {
			dead.Bite (attacker);
		} else {
			dead.SetLastAttacker (attacker);
		}
	}

	private void ToggleDebugText ()
	{
		if (debugText && Application.isEditor) {
			debugText.renderer.enabled = (debugText.renderer.enabled == true) ? false : true;
		}
	}

	private void Update ()
	{
		if (Input.GetKeyDown ("[*]")) {
			ToggleDebugText ();
		}

		UpdateFSM ();

		// changes behavior every 3 to 8 seconds
		if (!IsInState (escape) && !IsInState (dead)) {
			if (Time.time > nextChangeTime) {
				if (IsInState (eating)) {
					ChangeState (wander);
				} else {
					ChangeState (eating);
				}
				nextChangeTime = Time.time + Random.Range (3, 8);
			}
		}
	}

	private void LateUpdate ()
	{
		if (!debugText)
			return;
		debugText.text = CurrentState ().StateName ();
		if (PreviousState ()) {
			debugText.text += ", " + PreviousState ().StateName ();
		}
	}

	private void OnEnemyDetected (Transform et)
	{
		escape.AddEnemy (et);
		CancelInvoke ();
	
		// Each detection adds the enemy, but an escape already in progress is not re-entered.
		if (!IsInState (escape)) {
			ChangeState (escape);
		}
	}

	private void Death ()
	{
		CancelInvoke ();
		// Each Death message registers a HareKilled event with the mission.
		MissionFSM.main.RegisterEvent (MissionFSM.Event.HareKilled);
		ChangeState (dead);
	}

}
