/*
 * Spawns a wolf from a prefab and randomizes its sex, maximum health, aggressiveness and name
 * around the prefab's own Physiology values.
 */
using UnityEngine;

[System.Serializable]
public class NPCRandomWolf : MonoBehaviour
{
	public GameObject npcWolfPrefab;
	public string[] randomNames = new string[] { };
	
	public GameObject InstantiateRandomNPC(Transform tr) {
		 var wolf = (GameObject) Instantiate(npcWolfPrefab, tr.position, tr.rotation);
		
		Physiology wolfPhys = (Physiology) wolf.GetComponent(typeof(Physiology));
		
		if( Random.value < 0.5f )
			wolfPhys.sex = Sex.Male;
		else
			wolfPhys.sex = Sex.Female;

		// Draws a whole-number maximum within about 30 of the prefab value, e.g. prefab 100 gives
		// Random.Range(70, 130) rounded up; health then starts full.
		wolfPhys.maxHealth = Mathf.Ceil(Random.Range(
						Mathf.Max(0, wolfPhys.maxHealth - 30),
						Mathf.Max(wolfPhys.maxHealth + 30, 100)));
		wolfPhys.health = wolfPhys.maxHealth;
		
		wolfPhys.naturalAggressiveness = Random.Range(
							Mathf.Max(0, wolfPhys.naturalAggressiveness - 0.3f),
							Mathf.Min(wolfPhys.naturalAggressiveness + 0.3f, 1));

		wolfPhys.aggressiveness = wolfPhys.naturalAggressiveness;
		
		if( randomNames.Length > 0 )
		    wolfPhys.creatureName = randomNames[ Random.Range(0, randomNames.Length) ];
		else
			wolfPhys.creatureName = "Wolf";

		return wolf;			
	}
}
