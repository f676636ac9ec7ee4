/*
 * Keeps a static clock that Update advances by frame time, starting from overrideStartTime; keys
 * 1, 2 and 3 start coroutines that sweep the clock between fixed values.
 */
using Boo.Lang;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[System.Serializable]
public class GameTime : MonoBehaviour {
	
	public static float time;
	public static float deltaTime;
	
	public float overrideStartTime = 0;
	
	public void Start () {
		time = overrideStartTime;
	}
	
	public void Update () {
		time += Time.deltaTime;
		deltaTime = Time.deltaTime;
		
		if(Input.GetKeyDown("1"))
			StartCoroutine(LerpOverride(20000, 25000, 5));
		
		if(Input.GetKeyDown("2"))
			StartCoroutine(LerpOverride(20000, 70000, 15));
		
		if(Input.GetKeyDown("3"))
			StartCoroutine(LerpOverride(50000, 65000, 7));
	}
	
	/// <summary>
	/// Coroutines resume after Update, so while a sweep runs its value replaces Update's increment
	/// each frame; LerpOverride(20000, 25000, 5) gives 22500 at 2.5 seconds.
	/// </summary>
	public IEnumerator LerpOverride (float start, float end, float duration) {
	    float t = 0.0f;
        while(t < duration){
            time = Mathf.Lerp(start, end, t/duration);
            t += Time.deltaTime;         //Increase t by the time between the last frame
            yield return null;//Wait until the next frame
        }
        // The loop ends before t/duration reaches 1, so the end value is set exactly here.
        time = end;
	}
	public void Main () {
	}
}
