using UnityEngine;

/// <summary>
/// Hands control to targetState as soon as Activate is called.
/// </summary>
[System.Serializable]
public class DefaultStateChange : MonoBehaviour
{
	public State targetState;
	private State state;
	
	//look for the attached state component
	public void Start ()
	{
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
		}
	}
	
	//do whatever the state provider to this script does
	public System.Collections.IEnumerator Activate ()
	{
		//if this game object is active we can activate a coroutine
		if( gameObject.active )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
		// The switch runs on the fsm's coroutine, so Activate finishes at once and a later
		// Deactivate here cannot stop it.
		yield break;
	}
	
	//turn the mechanism off and remove all pending actions
	public void Deactivate ()
	{
		//just turn off the running behaviours, this likely won't be used outside of running a script, but this is like
		//the clean up method
		StopAllCoroutines();
	}
	
	public void Main ()
	{
	
	}//Main()

}//class DefaultStateChange
