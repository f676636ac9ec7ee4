/*
 * In Start, copies LevelData targets into a WithinRangeWeighted on this object: the player wolf
 * wrapped in an array, or the prey herds array.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class WRWGetTargetFromLevelData : MonoBehaviour {
	public CreatureClass GetTargetOfType = CreatureClass.PlayerWolf;
	
	public void Start () {
		var wrw = GetComponent(typeof(WithinRangeWeighted)) as WithinRangeWeighted;
		
		if( wrw ) {
			Transform[] coll = null;
			var type = GetTargetOfType;
			
			if( type == CreatureClass.PlayerWolf )
				coll = new Transform[] { LevelData.getPlayerWolf() };
			else if( type == CreatureClass.Prey)
				coll = LevelData.getPreyHerds();
			// Only the prey lookup can return null; any other class leaves coll unset and prints
			// the error.
			if(coll != null)
				wrw.targets = coll;
			else
				print("Error getting the target!");
		
		}
	}
	public void Main () {
	}
}
