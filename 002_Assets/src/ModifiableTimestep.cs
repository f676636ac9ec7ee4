/*
 * Adjusts the physics timestep to the framerate: each frame, a rate below the target lengthens
 * fixedDeltaTime by one step up to the maximum, and a rate above it shortens it down to the
 * minimum. The timestep starts at the maximum. Every updateInterval seconds the GUIText shows the
 * average rate and the current timestep.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
[RequireComponent (typeof(GUIText))]
public class ModifiableTimestep : MonoBehaviour {
	public static ModifiableTimestep singleton = null;
	
	public float targetFramerate = 40;
	
	public float minimumFixedTimestep = 0.02f;
	public float maximumFixedTimestep = 0.08f;
	public float timestepChangeInterval = 0.0001f;
	
	public float updateInterval = 0.5f;
	
	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	
	public void Start () {
		// In the OSX editor the target is capped at 49.
		if(Application.platform == RuntimePlatform.OSXEditor)
			targetFramerate = Mathf.Min(targetFramerate, 49);
		
		Time.fixedDeltaTime = maximumFixedTimestep;
		singleton = this;
		timeleft = updateInterval;
	}
	
	public void Update () {
		// The cast truncates the rate, so a deltaTime of 0.03 gives 33, which is below 40 and adds
		// 0.0001 to the timestep.
		int framerate = (int)(1.0f / Time.deltaTime);
		
		if(framerate < targetFramerate)
				Time.fixedDeltaTime = Mathf.Min(Time.fixedDeltaTime+timestepChangeInterval,  maximumFixedTimestep);
		if(framerate > targetFramerate)
				Time.fixedDeltaTime = Mathf.Max(Time.fixedDeltaTime-timestepChangeInterval, minimumFixedTimestep);

	
		timeleft -= Time.deltaTime;
		// accum sums rates scaled by timeScale, so accum/frames is the mean per-frame rate over
		// the interval.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 ) {
			// display two fractional digits (f2 format)
			guiText.text = string.Empty + (accum/frames).ToString("f2") + " / " + Time.fixedDeltaTime.ToString(".000");
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
	
	/// <summary>
	/// singleton is set in Start, so calling this earlier throws; the current timestep is not
	/// clamped here and only moves toward the new range one step per frame.
	/// </summary>
	public static void SetTimestepRange(float min, float max) {
		singleton.minimumFixedTimestep = min;
		singleton.maximumFixedTimestep = max;
	}
	public void Main () {
	}
}
