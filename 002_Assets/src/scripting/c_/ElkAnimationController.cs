/*
 * Drives an elk model's animation and sound and deals kick damage to an attacker's Physiology. The
 * Kick and FrontKick coroutines take the attacker's transform, cache its Physiology, check the
 * kicker's distance to it and deal a one-off hit. They then play a delayed sound, suspend the
 * boid's movement animation and cross-fade to a kick clip. For kickTime seconds isKicking stays
 * true, and during that time Update drains the target every frame. Death waits for a running kick
 * to end before playing the fall sound. ChangeAnimation keeps networked clients in step by letting
 * the server push clip changes over RPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ElkAnimationController : MonoBehaviour
{
	#region Instance variables
	
	private ParticleEmitter emitter;
	public Transform model;
	
	public AudioClip kickSound;
	public float kickVolume = 1.0f;
	public float kickSoundDelay = 1.0f;
	public AudioClip fallSound;
	public float fallVolume = 1.0f;
	
	public string kickingName = "Kicking_with_front_legs";
	private AnimationState kicking;
	public float kickTime = 1.0f;
	public string kickingNameFront = "Kicking_with_front_legs";
	private AnimationState kickingFront;
	
	public string idleName = "Idle";
	public string deathName = "Stumble_Die";
	public string grazingName = "Graze";
	
	private CrowdAgent agent;
	private bool isDead = false;
	
	private BoidBase boid;
	private Physiology phys;
	
	public float maxKickRange = 2.0f; // maximum distance an attacker can be from the kicker
	
	public float frontKickInitialDamage = 3.0f;
	public float frontKickInstantDrain = 3.0f;
	
	public float rearKickInitialDamage = 2.0f;
	public float rearKickInstantDrain = 2.0f;
	
	public float kickDamagePerSecond = 1.5f;
	public float kickDrainPerSecond = 1.0f;
	private float smoothedSpeed = 0.0f;
	public bool isKicking = false;
	public Transform frontKicker;
	public Transform rearKicker;
	
	private Transform lastAttacker;
	private Physiology physTarget;
	private String currentAnimation;
	public bool printDebugs = false;
	
	#endregion

	#region API methods

	public void Start ()
	{
		emitter = (ParticleEmitter)GetComponentInChildren (typeof(ParticleEmitter));
		
		// The death clip plays once and stops, while idle and grazing loop until another clip is
		// cross-faded in.
		model.animation [deathName].wrapMode = WrapMode.Once;
		
		kicking = model.animation [kickingName];
		kickingFront = model.animation [kickingNameFront];
		
		model.animation [idleName].wrapMode = WrapMode.Loop;
		model.animation [grazingName].wrapMode = WrapMode.Loop;
		
		Transform agentT = transform.parent;
		
		// Walks up from the parent until an ancestor carries a CrowdAgent; agent stays null if
		// none does.
		while (agentT && !agentT.GetComponent (typeof(CrowdAgent))) {
			agentT = agentT.parent;
		}
			
		if (agentT)
			agent = (CrowdAgent)agentT.GetComponent (typeof(CrowdAgent));
		
		boid = (BoidBase)GetComponent (typeof(BoidBase));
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
		if (!GetComponent (typeof(Physiology)))
			return;
				
		if (!isKicking) {
			if (emitter != null)
				emitter.emit = true;
		} else {
			// Kicking emits damage
			if (physTarget)
				phys.DoAttack (kickDamagePerSecond * Time.deltaTime, kickDrainPerSecond * Time.deltaTime, physTarget);
		}
	}
	
	public IEnumerator KickSound ()
	{		
		yield return new WaitForSeconds (kickSoundDelay);
		
		audio.volume = this.kickVolume;
		audio.PlayOneShot (kickSound);
	
	}
	
	public IEnumerator Kick (Transform attacker)
	{
		// The target Physiology is looked up again only when the attacker changes; an attacker
		// without one ends the kick here.
		if (lastAttacker != attacker) {
			physTarget = (Physiology)attacker.GetComponent (typeof(Physiology));
			
			if (!physTarget)
				yield break;
		}
		
		lastAttacker = attacker;
			
		if (isDead) {
			isKicking = false;
			yield break;
		}
		
		// Rejects a second kick while one is running, so the initial damage and sound are not
		// doubled.
		if (isKicking)
			yield break;
		
		// Range is measured from the rear kicker; with maxKickRange 2.0, a target 2.5 units away
		// gets no hit.
		if (physTarget && (rearKicker.transform.position - physTarget.transform.position).magnitude > maxKickRange) {
			isKicking = false;
			yield break;
		}
		
		phys.DoAttack (rearKickInitialDamage, rearKickInstantDrain, physTarget);
				
		if (!isKicking) {
			StartCoroutine (KickSound ());
			boid.SuspendMovementAnimation (true);
			ChangeAnimation (kickingName);
		}
				
		isKicking = true;
				
		// isKicking stays true for the whole wait, which is what makes Update apply the per-second
		// damage.
		yield return new WaitForSeconds (kickTime);
						
		isKicking = false;
		boid.SuspendMovementAnimation (false);
		lastAttacker = attacker;
	}
	
	public IEnumerator FrontKick (Transform attacker)
	{
		if (isDead || isKicking)
			yield break;
		
		if (lastAttacker != attacker) {
			physTarget = (Physiology)attacker.GetComponent (typeof(Physiology));
			
			if (!physTarget)
				yield break;
		}
		
		// FrontKick measures from the front kicker and deals the larger front-kick values.
		if ((frontKicker.transform.position - physTarget.transform.position).magnitude > maxKickRange) {
			isKicking = false;
			yield break;
		}
		
		boid.SuspendMovementAnimation (true);
		phys.DoAttack (frontKickInitialDamage, frontKickInstantDrain, physTarget);
		
		lastAttacker = attacker;
		
		if (!isKicking) {
			StartCoroutine (KickSound ());
			ChangeAnimation (kickingNameFront);
		}
		
		isKicking = true;
		
		yield return new WaitForSeconds (kickTime);
		
		isKicking = false;
		boid.SuspendMovementAnimation (false);
		
	}
	
	public IEnumerator Death ()
	{
		isDead = true;
		
		// Polls once per frame until the current kick clears isKicking; since isDead is already
		// set, no new kick can start meanwhile.
		while (isKicking) {
			yield return null;
		}

		audio.Stop ();
		audio.volume = fallVolume;
		audio.PlayOneShot (fallSound);
	}
	
	[RPC]
	public void NetworkChangeAnimation (NetworkViewID vid, string newAnim)
	{
		// The RPC reaches every copy of this script, so only the one whose view ID matches changes
		// its clip.
		if (vid == networkView.viewID) {
			model.animation.CrossFade (newAnim);
			currentAnimation = newAnim;
		}
	}
	
	public void ChangeAnimation (string newAnim)
	{
		// On the server the change is sent to the other peers, buffered so that later joiners
		// receive it, and also applied locally. A client returns and waits for the RPC, while with
		// no network the change is applied locally only.
		if (Network.isServer)
			networkView.RPC ("NetworkChangeAnimation", RPCMode.OthersBuffered, networkView.viewID, newAnim);
		else if (Network.isClient) //client gets animation updates from server
			return;

		model.animation.CrossFade (newAnim);

		// Logs only real changes, not repeated requests for the current clip.
		if (printDebugs && newAnim != currentAnimation)
			Messenger.PostDebug (gameObject.name + " changed animation from " + currentAnimation + " to " + newAnim);

		currentAnimation = newAnim;
	}
	
	#endregion
}
