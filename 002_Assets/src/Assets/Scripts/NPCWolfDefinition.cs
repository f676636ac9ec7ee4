/*
 * Describes one fixed pack member and spawns it: the prefab's Physiology takes this definition's
 * sex, aggressiveness, strength and GameObject name, and its pelt gets this color and texture
 * index.
 */
using UnityEngine;

[System.Serializable]
public class NPCWolfDefinition : MonoBehaviour
{
	public GameObject npcWolfPrefab;
	public Sex sex = Sex.Male;
	public int peltIndex = 0;
	public Color peltColor = Color.grey;
	public float aggressiveness = 0.5f;
	public float strength = 5;

	public bool isDead;

	public GameObject InstantiateNPC(Transform tr)
	{
		 var wolf = (GameObject) Instantiate(npcWolfPrefab, tr.position, tr.rotation);
		
		Physiology wolfPhys = (Physiology) wolf.GetComponent(typeof(Physiology));
		
		wolfPhys.sex = this.sex;
		wolfPhys.naturalAggressiveness = this.aggressiveness;
        wolfPhys.strength = this.strength;
		wolfPhys.creatureName = this.name;

		// The pelt is searched among children; without one the wolf keeps the prefab's default
		// look.
		WolfPelts pelt = (WolfPelts) wolf.GetComponentInChildren(typeof(WolfPelts));

		if(pelt)
		{
			pelt.SetPeltColor(peltColor, wolf.transform);
			pelt.SetPeltTexture(peltIndex, wolf.transform);
		}
		else
		print("NO WOLF PELT FOUND");

		return wolf;			
	}	
}
