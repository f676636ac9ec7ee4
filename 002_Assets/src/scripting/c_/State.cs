using System;
using UnityEngine;

/// <summary>
/// The active flag of this state's GameObject marks whether it is the FSM's current state.
/// </summary>
[System.Serializable]
public class State : MonoBehaviour
{
    public bool isDefaultState = false;
    public bool isAlwaysActive = false;

    public GenericFSM fsm;

    public GameObject[] activateAgentBehaviors;
    public bool behaviorsAreExclusive = false;
    public GameObject[] deactivateAgentBehaviors;

    // register with the fsm, which activates the default state
    public void Start() { fsm.StartCoroutine(fsm.AddState(this)); }
}
