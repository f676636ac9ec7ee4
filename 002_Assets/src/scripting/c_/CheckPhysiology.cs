/*
 * Checks one physiology condition of the creature on a repeating timer and, when the result
 * (optionally inverted) is true, asks the owning FSM to switch to targetState. Start finds the
 * State on this object and a Physiology up the parent chain, and AIUpdate uses both.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CheckPhysiology : MonoBehaviour
{
	#region Instance variables
	
    private Physiology phys;

    public PhysiologyCheckType checkType;
    public bool invert = false;

    public State targetState;
    private State state;
    public float updateInterval = 1.0f;
	
	#endregion
	
	#region API methods
	
    public void Start()
    {
        // The first call comes at a random moment within one interval, then repeats each interval;
        // with 1.0, a first call at 0.37 s is followed by 1.37 s, 2.37 s and so on.
        InvokeRepeating("AIUpdate", UnityEngine.Random.Range(0.0F, updateInterval), updateInterval);
        state = (State)GetComponent(typeof(State));

        if (!state)
        {
            print("No state script attached!");
            enabled = false;
            return;
        }

        Transform phys_t = transform.parent;

        // Stops at the first ancestor holding either a Physiology or a CrowdAgent; an agent
        // without Physiology has its children searched below.
        while (phys_t && !phys_t.GetComponent(typeof(Physiology)) && !phys_t.GetComponent(typeof(CrowdAgent))) 
        {
            phys_t = phys_t.parent;
        }
        
        if (phys_t)
        {
            phys = (Physiology)phys_t.GetComponent(typeof(Physiology));

            if (!phys)
                phys = (Physiology)phys_t.GetComponentInChildren(typeof(Physiology));
        }
        else
        {
            print("couldn't find a Physiology script!");
            enabled = false;
        }
    
    }

    public void AIUpdate()
    {
        // This also covers a failed Start, since phys then stays unset.
        if (!gameObject || !phys || !gameObject.active)
            return;

        bool thingToCheck = false;

        switch (checkType)
        {
            case PhysiologyCheckType.IsGoodHealth: thingToCheck = phys.isGoodHealth(); break;
            case PhysiologyCheckType.IsLowHealth: thingToCheck = phys.isLowHealth(); break;
            case PhysiologyCheckType.IsLowEnergy: thingToCheck = phys.isLowEnergy(); break;
            case PhysiologyCheckType.IsPanicked: thingToCheck = phys.isPanicked(); break;
            case PhysiologyCheckType.IsAggressive: thingToCheck = phys.isAggressive(); break;
            case PhysiologyCheckType.IsAfraid: thingToCheck = phys.isAfraid(); break;
            default:
                return;
        }

        if (invert)
            thingToCheck = !thingToCheck;

        // ActivateState ignores a target that is already active, so repeated true checks cause no
        // further switch.
        if (thingToCheck) 
            this.state.fsm.StartCoroutine (this.state.fsm.ActivateState (targetState));
        
    }
	#endregion
}
