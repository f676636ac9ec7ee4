/*
 * Each frame sets the x position to the sine of elapsed time, swinging between -1 and 1.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class MoveCube : MonoBehaviour {
	public void Update () {
		float a = Mathf.Sin(Time.time);
		Vector3 pos = transform.position;
		pos.x = a;
		transform.position = pos;
	}
	public void Main () {
	}
}
