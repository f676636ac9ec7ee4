/*
 * Tracks the lowest height this object reaches relative to a root object; any instance with root
 * set publishes it to all instances through the static sRoot.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class Footfalls : MonoBehaviour {
	
	public float lowestX;
	public GameObject root = null;
	public static GameObject sRoot = null;
	public void Start () {
		if( root )
			sRoot = root;
	}
	public void Update () {
		if( ! sRoot )
			return;
		
		var subtractionResult = transform.position.y - sRoot.transform.position.y;
		// lowestX starts at its serialized value, so only heights at or below that value are ever
		// recorded.
		if( subtractionResult <= lowestX)
			lowestX = subtractionResult;
	}
	public void Main () {
	}
}
