/*
 * Describes one gait, chosen when speed falls in [minSpeed, maxSpeed). The momentary subclass
 * records its last reset time, and GaitController treats it as ready again only after
 * interruptTime seconds have passed.
 */
using UnityEngine;

public class GaitDefinition : MonoBehaviour {
	public float minSpeed;
	public float maxSpeed;
	public bool stopMovement;
	public string animationName;
	public float animationScaleFactor;
	public AudioClip sound;
	public float soundVolume;
	public float energyLossPerSecond;
	
	public float minChangeTime = 1f;
}

public class MomentaryGaitDefinition : GaitDefinition {
	public int interruptTime = 10;
	float lastInterruptTime;
	
	public float GetLastInterruptTime()
	{
		return lastInterruptTime;
	}
	
	public void ResetInterrupt()
	{
		lastInterruptTime = Time.time;
	}
}
