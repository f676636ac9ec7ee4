/*
 * Spawns wolves for a pack, either from its configured members or from a random template, and
 * stamps each spawned Physiology with this pack's name so the wolf can be traced back to the pack.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NPCPackDefinition : MonoBehaviour
{
	public NPCWolfDefinition[] packMembers;
	
	public NPCRandomWolf randomWolfBase;

	public void Awake() {
		// Stripping the instantiation suffix keeps the pack name stamped on spawned wolves free of
		// "(Clone)".
		name = name.Replace("(Clone)", string.Empty);
	}
	
	public GameObject InstantiateRandomPackMember(Transform tr)
	{
		ArrayList livingMembers = new ArrayList();

		foreach(var member in packMembers) {
			// Unassigned and dead members are left out of the random draw.
			if( member && member.isDead == false)
				livingMembers.Add(member);
		}

        var wolf = ((NPCWolfDefinition) livingMembers[ Random.Range(0, livingMembers.Count)]).InstantiateNPC( tr );
        Physiology p = (Physiology) wolf.GetComponent(typeof(Physiology));
		p.packName = name;
        
		return wolf;
    }
    
    public GameObject InstantiateRandomWolf(Transform tr)
    {
        var wolf = randomWolfBase.InstantiateRandomNPC(tr);
        Physiology p = (Physiology) wolf.GetComponent(typeof(Physiology));
        
        p.packName = name;
        
        return wolf;
	}
	
	public NPCWolfDefinition GetMemberByName(string nm) {
		foreach(var member in packMembers) {
			if (member && member.name == nm)
				return member;
		}
		
		return null;
	}
}
