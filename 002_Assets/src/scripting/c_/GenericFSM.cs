/*
 * Finite-state machine in which each State registers itself through AddState, and at most one
 * state's GameObject is switched on at a time. ActivateState turns off the previous state's object
 * a frame later and turns on the new one. It then sends it "Activate", which components such as
 * SendMessageOnActivate pick up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class GenericFSM : MonoBehaviour
{
	#region Configurable instance variables
    // array of states
    public UnityScript.Lang.Array states;

    // backlink to physiological attributes of the FSM'ed individual
    public Physiology phys;
    public State activeState;

    public bool echoDebugs = false;
    private UnityScript.Lang.Array debugLines;

    #endregion

    
    #region API methods
    public void Awake()
    {
        states = new UnityScript.Lang.Array();
        debugLines = new UnityScript.Lang.Array();
    }

    public IEnumerator AddState(State state)
    {
        if (states != null && state)
        {
            states.Add(state);
            if (state.isDefaultState)
            {
                // The default state is activated one frame after it registers, in its own
                // coroutine.
                yield return null;
                StartCoroutine(ActivateState(state));
            }
        }
    }

    public IEnumerator ActivateState(State state)
    {
        if (!state)
        {
            printDebug("The trigger does not have a valid target state!");
            yield break;
        }
        if (state == activeState)
            yield break;

        // The old state stays active for one more frame before its object is switched off.
        if (activeState && activeState.gameObject.active)
        {
            yield return null;
            activeState.gameObject.active = false;
        }

        state.gameObject.active = true;
        activeState = state;
        // SendMessage reaches every component on the state's GameObject that has an Activate
        // method.
        state.SendMessage("Activate");
    }

    // Physiology broadcasts it: a dead individual's states switch no more
    public void Death()
    {
        gameObject.SetActiveRecursively(false);
    }

	public void printDebug(String str)
	{		
		if (echoDebugs)
            print(str + " " + Time.time);
		
		// Lines are kept even when echoing is off.
		debugLines.Add(str);
	}
    #endregion
}
