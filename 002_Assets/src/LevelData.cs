/*
 * Gives static access to scene references through the LevelData instance whose Awake ran last. The
 * transform getters print a message and return null when no instance has woken, while the
 * grayscale accessors go straight to the instance.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class LevelData : MonoBehaviour {
	public static LevelData singleton = null;
	bool grayscaleCapable;
	
	public Transform playerWolf;
	public Transform[] aiColliders;
	public Transform[] preyHerds;

	public Transform cameras;
	public Transform mouseIndicator;
	
	public void Awake () {
		// A later instance's Awake replaces the earlier one, and other scripts can read the values
		// from their Start, because every Awake runs before any Start.
		singleton = this;
	}
	
	/// <summary>
	/// There is no singleton check here, so calling this with no instance throws
	/// NullReferenceException.
	/// </summary>
	public static bool getGrayscaleCapable () {
		return singleton.grayscaleCapable;
	}
	/// <summary>
	/// The flag is unboxed, so anything other than a boxed bool throws InvalidCastException.
	/// </summary>
	public static void setGrayscaleCapable ( object flag ) {
		singleton.grayscaleCapable = (bool)flag;
	}
	
	public static Transform getPlayerWolf () {
		if(!singleton) {
			print("No LevelData object in scene!");
			return null;
		}
		
		return singleton.playerWolf;
	}
	public static Transform[] getAIColliders () {
		if(!singleton) {
			print("No LevelData object in scene!");
			return null;
		}
		
		return singleton.aiColliders;
	}
	public static Transform[] getPreyHerds () {
		if(!singleton) {
			print("No LevelData object in scene!");
			return null;
		}
		
		return singleton.preyHerds;
	}
	public static Transform getCameras () {
		if(!singleton) {
			print("No LevelData object in scene!");
			return null;
		}
		
		return singleton.cameras;
	}
	public static Transform getMouseIndicator () {
		if(!singleton) {
			print("No LevelData object in scene!");
			return null;
		}
		
		return singleton.mouseIndicator;
	}
	
	public void Main () {
	}
}
