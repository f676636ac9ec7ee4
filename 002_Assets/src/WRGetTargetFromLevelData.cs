/*
 * In Start, sets the targets of a WithinRange on this object from LevelData, using the player wolf
 * as a one-element array or the prey herds array.
 */
using Boo.Lang;
using System;
using UnityEngine;

[System.Serializable]
public class WRGetTargetFromLevelData : MonoBehaviour {
	public CreatureClass GetTargetOfType = CreatureClass.PlayerWolf;
	
	public void Start () {
		var wr = GetComponent(typeof(WithinRange)) as WithinRange;
		
		if( wr ) {
			Transform[] coll = null;
			var type = GetTargetOfType;
			
			if( type == CreatureClass.PlayerWolf )
				coll = new Transform[] { LevelData.getPlayerWolf() };
			else if( type == CreatureClass.Prey)
				coll = LevelData.getPreyHerds();
			// The wolf branch always builds an array, so it is assigned even when its one element
			// is null.
			if(coll != null)
				wr.targets = coll;
			else
				print("Error getting the target!");
		
		}
	}
	public void Main () {
	}
}
