/*
 * Holds a grizzly rooted at a fixed defense spot, facing a defense target and swiping at it until
 * the target leaves maintainDefenseRange, at which point gfsm.DefenseFinished is called. Enter
 * registers with the mission, roots the boid, finds the front and rear action zones and starts a
 * self-rescheduling Posturing timer that may trigger StepBack. Each Execute frame either plays the
 * active animation until its timed length ends, auto-attacks while guarding a carcass, or turns
 * toward the target and pins the position. AttackTarget, Posturing, StepBack and Execute share
 * activeAnim, animStarted, animLength and defenseSpot.
 */
using UnityEngine;
using System.Collections;

public class GrizzlyDefense : CreatureStateBase {
	public string southPawAnimation;
	public string rightAttackAnimation;
	
	public AudioClip attackSound;
	public float attackVolume = 1.0f;
	
	public float maintainDefenseRange = 10.0f;
	public float stepBackRange = 3.0f;
	public float autoAttackDistance = 5.0f;
	public float carcassAutoAttackDistance = 10.0f;
	
	public bool freezeForDebugging;
	
	private string activeAnim = "";
	private float activeAnimSpeed = 1.0f;
	
	private float autoAttackTimer = 5.0f;
	
	private Transform defenseTarget;
	private Vector3 defenseSpot;
	
	private GrizzlyFSM gfsm;
	private MissionFSM mission;
	
	private Transform rearZone;
	private Transform frontZone;
	private float animStarted;
	private float animLength;
	
	private Transform rearTarget; // if we should turn to face something behind us, this will not be null.
	
	private bool steppingBack = false;
	
	
	private float lastAngle = 0.0f;
	
	private float defenseTargetDistance = 0.0f;
	
	public override string StateName()
	{
		return "Grizzly Defense"; // Normal state
	}
	
	private void TurnToFace(Transform t)
	{
		rearTarget = t;
	}
	
	public void AttackTarget(Transform t)
	{
		// Resets the countdown that Execute runs down, so a carcass auto-attack waits at least 5
		// seconds after any attack.
		autoAttackTimer = 5.0f;
		
		steppingBack = false;
		
		Vector3 toRear = rearZone.position - t.position;
		
		Vector3 toFront = frontZone.position - t.position;
		
		// A target nearer the rear zone is behind the bear, so it is only stored as rearTarget.
		// Execute attacks it once it is within 30 degrees ahead.
		if (toRear.magnitude < toFront.magnitude)
		{			
			freezeForDebugging = false;
			TurnToFace(t);
		}
		else
		{

			// With Random.value in [0, 1], about three swipes in four use the southpaw animation.
			if (Random.value < 0.75f)
			{
				activeAnim = southPawAnimation;
			}
			else
			{
				activeAnim = rightAttackAnimation;
			}				
			
			gfsm.AnimationResetTime(activeAnim);
			activeAnimSpeed = 1.0f;
			
			gfsm.Animate(activeAnim, activeAnimSpeed);
			// Execute compares animStarted plus animLength with Time.time to decide when the swipe
			// is over.
			animStarted = Time.time;
			animLength = gfsm.AnimationLength(activeAnim);
			
			if (attackSound)
			{
				audio.volume = attackVolume;
				audio.PlayOneShot(attackSound);
			}
			
			SendMessage("Attack", t);
			
			rearTarget = null;
		}
	}
	
	public void SetEnemy(Transform t)
	{
		defenseTarget = t;
	}
	
	public Transform GetEnemy()
	{
		return defenseTarget;
	}
	
	public override void Enter(GameObject go)
	{
		base.Enter (go);
		
		gfsm = (GrizzlyFSM)GetComponent(typeof(GrizzlyFSM));
		mission = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		
		mission.RegisterGrizzlyDefense(transform);
		
		defenseSpot = transform.position;
	
		boid.GrowRoots();
		
		rearZone = transform.Find ("ActionZoneRear");
		frontZone = transform.Find ("ActionZoneFront");
		
		// so turning doesn't end prematurely/animate strangely
		gfsm.anim["turn_left_from_standing"].wrapMode = WrapMode.Loop;
		gfsm.anim["turn_right_from_standing"].wrapMode = WrapMode.Loop;
		
		// Posturing reschedules itself every time it runs, and Exit cancels it.
		Invoke ("Posturing", Random.Range(1.0f, 2.0f));
	}
	
	public void Posturing()
	{
		if (!gfsm.GuardingCarcass() && activeAnim == "")
		{			
			// lastAngle comes from gfsm.Face, so under 20 means roughly facing the target. Exit
			// sets it to 500, which keeps this false until Execute calls Face again.
			if (lastAngle < 20.0f)
			{
				if (defenseTarget && (defenseTarget.position - transform.position).magnitude < stepBackRange)
				{
					StartCoroutine("StepBack");
				}
			}
		}
		// For example, with animLength 2 the next check comes 3 to 7 seconds later.
		Invoke ("Posturing", Random.Range(animLength + 1.0f, animLength + 5.0f));
	}
	
	public IEnumerator StepBack()
	{
		animStarted = Time.time;
		
		float timer = 2.0f;
		animLength = 2.0f;
	
		steppingBack = true;
		
		// AttackTarget or Exit clearing steppingBack ends the backward walk early. Otherwise it
		// moves about 1 unit per second for 2 seconds.
		while (timer > 0.0f && steppingBack)
		{			
			// The boid is uprooted only for the move and rerooted afterwards. defenseSpot follows
			// the bear so Execute's position pin does not snap it back.
			boid.UpRoot();
			transform.position += -transform.TransformDirection(Vector3.forward) * 1.0f * Time.deltaTime;
			defenseSpot = transform.position;
			
			activeAnim = "walk_all_fours";
			// A negative speed plays the walk backwards at half rate.
			activeAnimSpeed = -0.50f;
			
			timer -= Time.deltaTime;
			
			boid.GrowRoots();
			
			yield return 0;
		}
		
		activeAnimSpeed = 1.0f;
		steppingBack = false;
	}

	public override void Exit(GameObject go)
	{
		base.Exit (go);
		CancelInvoke ("Posturing");
		steppingBack = false;
		boid.UpRoot();
		lastAngle = 500.0f;
	}
	
	public override void Execute(GameObject go)
	{
		base.Execute (go);
		
		if (defenseTarget)
		{
			defenseTargetDistance = (transform.position-defenseTarget.position).magnitude;
			
			// if the target is out of range, stop defending
			if (defenseTargetDistance > maintainDefenseRange)
			{
				gfsm.DefenseFinished();
			}
			
			// if we're doing an animation, don't turn towards the target (uncomfortable for the
			// manipulator).
			else if (activeAnim != "")
			{
				
				// For example, a swipe started at 10.0 with length 1.5 is re-applied each frame
				// until 11.5, then activeAnim is cleared.
				if (animStarted + animLength > Time.time) // cannot use isPlaying because of PS3/SDK bug... if we get one, this check will be deprecated
				{
					gfsm.Animate(activeAnim, activeAnimSpeed);
				}
				else
				{
					activeAnim = "";
				}
				
			}
			else if (gfsm.GuardingCarcass() && (autoAttackTimer <= 0.0f) && (defenseTargetDistance < carcassAutoAttackDistance))
			{
				AttackTarget(defenseTarget);
			}
			else
			{
				if (!freezeForDebugging)
				{
					lastAngle = gfsm.Face(defenseTarget.position);				
				}
				
				// If we're not doing anything, stay in one place:
				transform.position = defenseSpot;
				rigidbody.velocity = Vector3.zero;
			}
		}
		
		// turn towards the rear target. only do this lock it cannot be locked onto directly in front/to the side
		if (rearTarget)
		{
			// A rear target farther than 5 units is dropped rather than chased.
			if ((rearTarget.position - transform.position).magnitude > 5.0f)
			{
				rearTarget = null;
			}
			else
			{				
				Vector3 toTarget = rearTarget.position - transform.position;
				if (Vector3.Angle(transform.TransformDirection(Vector3.forward), toTarget) < 30.0f && 
				    Vector3.Dot(transform.TransformDirection(Vector3.forward), toTarget) > 0.0f)
				{
					AttackTarget(rearTarget);
				}
			}
		}
		
		// The countdown stops once it passes zero, so it ends slightly negative rather than
		// running on.
		if (autoAttackTimer >=0)
		{
			autoAttackTimer -= Time.deltaTime;
		}
	}
}
