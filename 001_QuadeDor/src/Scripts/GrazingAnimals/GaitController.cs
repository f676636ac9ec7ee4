using UnityEngine;

/// <summary>
/// Chooses the animation, playback speed, dust and sound for a movement speed. A ready momentary
/// interrupt takes precedence over the regular gait.
/// </summary>
public class GaitController : MonoBehaviour 
{
	public GaitDefinition[] gaits;
	public MomentaryGaitDefinition[] interruptPrefabs;
	MomentaryGaitDefinition[] interrupts;
	private float lastInterruptSpeed = 0f;
	bool interruptHappened = false;
	private Animation anim;
	private ParticleEmitter emitter;
	private float lastChangeTime = 0;
	GaitDefinition lastGait;

	bool resetInterrupts;

	string currentAnimation;

	void Start()
	{
		interrupts = new MomentaryGaitDefinition[interruptPrefabs.Length];
		for (int i=0; i<interruptPrefabs.Length; i++)
		{
			// Instances are used so each controller keeps its own interrupt timer rather than
			// sharing one on the prefab.
			interrupts[i] = (MomentaryGaitDefinition) Instantiate(interruptPrefabs[i]);
			// Stamping the start time means no interrupt fires until interruptTime seconds have
			// passed.
			interrupts[i].ResetInterrupt();
		}
		
		anim = (Animation)GetComponentInChildren(typeof(Animation));
		emitter = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
	}
	
	public void ResetInterrupts()
	{
		resetInterrupts = true;
	}
	
	public MomentaryGaitDefinition InterruptForSpeed(float speed)
	{
		for (int i = 0; i < interrupts.Length; i++)
		{
			MomentaryGaitDefinition myInterrupt = interrupts[i];
			// Restarts every timer once the speed differs from the one that last fired an
			// interrupt, or when a reset was requested.
			if ((lastInterruptSpeed != speed && interruptHappened) || resetInterrupts)
				myInterrupt.ResetInterrupt();
			if (speed >= myInterrupt.minSpeed && speed < myInterrupt.maxSpeed)
			{
				if (myInterrupt.GetLastInterruptTime() < Time.time - myInterrupt.interruptTime)
				{
					lastInterruptSpeed = speed;
					interruptHappened = true;
					return myInterrupt;
				}
			}
		}
		return null;
	}

	public void Update()
	{
		lastChangeTime += Time.deltaTime;
	}
	
	public GaitDefinition GaitForSpeed(float speed, bool queryOnly)
	{
		// The && operators bind before ||. The last gait is held until minChangeTime has elapsed
		// when not querying. A moving gait is also held against a near-zero speed during that
		// window, even for a query.
		if (!queryOnly && lastGait && !(lastChangeTime > lastGait.minChangeTime) || (lastGait && speed < 0.1f && lastGait.minSpeed > 0.1f && lastChangeTime <= lastGait.minChangeTime))
			return lastGait;
		Debug.DrawRay(transform.position, Vector3.up * 10, Color.red);

		for (int i = 0; i < gaits.Length; i++)
		{
			GaitDefinition g = gaits[i];
			// Ranges are half-open: minSpeed is included and maxSpeed is not. A speed outside
			// every range yields null.
			if (speed >= g.minSpeed && speed < g.maxSpeed)
			{
				if (!queryOnly)
				{
					lastGait = g;
					lastChangeTime = 0;
				}
				return g;
			}
		}
		return null;
	}
	
	public void PlayGaitForSpeed(float speed)
	{
		if (!anim)
			return;
		
		GaitDefinition newGait = null;

		MomentaryGaitDefinition memChange = null;

		//see if we must change into an interrupt first
		memChange = InterruptForSpeed(speed);

		resetInterrupts = false;
	
		//ok we didn't need to change to an interrupt
		//just select a regular gait
		if (memChange)
			newGait = memChange;
		else
			newGait = GaitForSpeed(speed, false);
		
		
		if (!newGait)
		{
			print("No gait found for speed: " + speed + " on " + gameObject.name);
			// Pauses the editor so the gap in the speed ranges is noticed.
			Debug.Break();
			return;
		}
		
		currentAnimation = newGait.animationName;
		anim.CrossFade(currentAnimation, 0.0f);
		
		if (speed != 0)
		{
			if (emitter)
			{
				emitter.emit = true;
			}
			// The clip rate follows movement speed. At zero the scale factor alone is used so the
			// clip still plays.
			anim[currentAnimation].speed = speed * newGait.animationScaleFactor;
		}
		else
		{
			anim[currentAnimation].speed = newGait.animationScaleFactor;
			if (emitter)
			{
				emitter.emit = false;
			}
		}
		
		//check if new gait has sound
		if (newGait.sound)
		{
			//if so, also check if old sound is the same as the new sound-- if not, change the sound
			if (audio.clip != newGait.sound || !audio.isPlaying)
			{
				audio.clip = newGait.sound;
				audio.Play();
				audio.volume = newGait.soundVolume;
			}
			
		}
		else if (!newGait.sound && audio.isPlaying)
		{
			audio.Stop();
		}
		
		//if we are playing an interrupt-- check if it should be killed, signal it to reset the next time we check!
		//interrupt gaits are looping clips so the only way to reset is to kill them
		if (memChange && anim[currentAnimation].normalizedTime >= 0.95f) 
			memChange.ResetInterrupt();
	}
}
