/*
 * Chooses idle, trot or gallop for a model from its smoothed rigidbody speed when no
 * GaitController is present, scaling clip playback speed and looping a matching gait sound. It
 * also plays a yelp when bitten and a fall sound on death. Attack deals a one-off hit to the
 * attacker's Physiology unless this creature is dead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GenericAnimationController : MonoBehaviour
{
	#region Configurable instance variables
	
	// public properties
	public float minimumTrotSpeed = 2.0f;
	public float trotSpeedMultiplier = 0.1f;
	public float minimumGallopSpeed = 5.0f;
	public float gallopSpeedMultiplier = 0.1f;
	
	public Transform model;
	
	public String trotName = "Trot";
	public String gallopName = "Gallop";
	public String idleName = "Idle";
	
	public String leftWhileRunningName = "Turn_left";
	public String rightWhileRunningName = "Turn_right";
	
	public AudioClip trotSound;
	public float trotVolume = 1.0f;
	public AudioClip gallopSound;
	public float gallopVolume = 1.0f;
	
	public AudioClip yelpSound;
	public float yelpVolume = 1.0f;
	public float yelpDelay = 0.5f;
	
	public AudioClip fallSound;
	public float fallVolume = 1.0f;

	public AttackZone attackSpot;
	public float attackTime = 1.0f;
	
	#endregion
	
	#region Instance variables
	
	// private properties
	private AnimationState trot;
	private AnimationState gallop;
	private AnimationState idle;
	private AnimationState turnLeft;
	private AnimationState turnRight;
	
	private ParticleEmitter emitter;
	private GaitController gaitController;
	
	private Physiology phys;
	
	private float smoothedSpeed = 0.0f;
	
	private bool isAttacking = false;
	
	private Vector3 previousVelocity = Vector3.zero;
	private float smoothedAngular = 0.0f;
	public float leanWeight = 0.5f;
	public float angularThreshold = 0.5f;
	
	public float attackInitialDamage = 3.0f;
	public float attackInstantDrain = 3.0f;
	public float attackDamagePerSecond = 1.5f;
	public float attackDrainPerSecond = 1.0f;
	private bool isDead = false;
	
	private Transform lastAttacker;
	private Physiology physTarget;

	
	#endregion
	
	
	#region API methods
	
	public void Start ()
	{		
		gallop = model.animation [gallopName];
		trot = model.animation [trotName];
		
		// An empty clip name is skipped here, so that gait is simply left unconfigured.
		if (trotName != String.Empty)
			model.animation [trotName].wrapMode = WrapMode.Loop;
		
		if (idleName != String.Empty)
			model.animation [idleName].wrapMode = WrapMode.Loop;
	
		if (gallopName != String.Empty)
			model.animation [gallopName].wrapMode = WrapMode.Loop;
					
		gaitController = (GaitController)GetComponent (typeof(GaitController));
		
		
		phys = (Physiology)GetComponent (typeof(Physiology));
	}
	
	public void OnSuspend ()
	{
		model.animation.Stop ();
	}
	
	public void OnResume ()
	{
		model.animation.Play ();
	}
	
	public void Update ()
	{
		if (!phys || !rigidbody)
			return;
		
		if (emitter != null)
			emitter.emit = true;
		
		// Lerping by frame time smooths the speed: from 0 toward a velocity of 6 with a 0.02 s
		// frame gives 0.12, and the value closes in over a few seconds.
		smoothedSpeed = Mathf.Lerp (smoothedSpeed, rigidbody.velocity.magnitude, Time.deltaTime);
		
		// crude replacement if the animation controller can't find a gait controller, just for testing
		if (!gaitController) {	
			// Gallop wins above 5 and trot above 2 by default; the clip speed grows with velocity,
			// so a smoothed 6 plays the gallop at 0.6.
			if (smoothedSpeed > minimumGallopSpeed) {
				if (gallop)
					gallop.speed = gallopSpeedMultiplier * smoothedSpeed;
				ChangeAnimation (gallopName);
				audio.clip = gallopSound;
				// Play starts only when the source is silent, so the loop is not restarted every
				// frame.
				if (!audio.isPlaying) {
					audio.volume = gallopVolume;
					audio.Play ();
				}
			} else if (smoothedSpeed > minimumTrotSpeed) {
				if (trot)
					trot.speed = trotSpeedMultiplier * smoothedSpeed;
				ChangeAnimation (trotName);
				audio.clip = trotSound;
				if (!audio.isPlaying) {
					audio.volume = trotVolume;
					audio.Play ();
				}
			} else {
				if (emitter != null)
					emitter.emit = false;
				ChangeAnimation (idleName);
				// this makes sure the running audio stops
				if (audio.clip == trotSound || audio.clip == gallopSound) {
					audio.clip = null;
					audio.Stop ();
				}
			}
		}
	}
	
	public IEnumerator OnBitten (Transform bite)
	{
		// With no yelp clip the coroutine ends at once, without waiting yelpDelay.
		if (yelpSound) {
			yield return new WaitForSeconds (yelpDelay);
			audio.volume = yelpVolume;
			audio.PlayOneShot (yelpSound);
		}
	}
	
	public IEnumerator Attack (Transform attacker)
	{
		// The target Physiology is refreshed only when the attacker changes; otherwise the cached
		// one from the last attack is reused.
		if (lastAttacker != attacker)
			physTarget = (Physiology)attacker.GetComponent (typeof(Physiology));
		
		if (isDead) // no phys damage after death
			yield break;
	
		phys.DoAttack (attackInitialDamage, attackInstantDrain, physTarget);
		// lastAttacker is recorded only after attackTime has passed.
		yield return new WaitForSeconds (attackTime);
		lastAttacker = attacker;
	}
	
	public void Death ()
	{
		// Setting isDead makes later Attack calls end before dealing damage.
		isDead = true;
		audio.Stop ();
		audio.volume = fallVolume;
		audio.PlayOneShot (fallSound);
	}
	
	public void ChangeAnimation (string newAnim)
	{
		model.animation.CrossFade (newAnim);
	}
	#endregion
}
