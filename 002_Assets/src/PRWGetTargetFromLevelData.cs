/*
 * In Start, fills the targets of a PredatorRangeWeighted on this object from LevelData, using
 * either the player wolf alone or the prey herds.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class PRWGetTargetFromLevelData : MonoBehaviour {
	public CreatureClass GetTargetOfType = CreatureClass.PlayerWolf;
	
	public void Start () {
		var prw = GetComponent(typeof(PredatorRangeWeighted)) as PredatorRangeWeighted;
		
		if( prw ) {
			Transform[] coll = null;
			var type = GetTargetOfType;
			
			if( type == CreatureClass.PlayerWolf )
				coll = new Transform[] { LevelData.getPlayerWolf() };
			else if( type == CreatureClass.Prey)
				coll = LevelData.getPreyHerds();
			// Other classes leave coll null and print an error; the wolf case always gives an
			// array, holding null if LevelData is absent.
			if(coll != null)
				prw.targets = coll;
			else
				print("Error getting the target!");
		
		}
	}
	public void Main () {
	}
}
