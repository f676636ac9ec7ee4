using UnityEngine;

/// <summary>
/// Base state machine. The global state runs every update alongside the current state.
/// </summary>
public class StateMachine : MonoBehaviour
{
    // The reference to the state that the state machine is currently in.
    private StateBase currentState;
    private StateBase previousState;
    private StateBase globalState;
    
    public void SetCurrentState( StateBase s ) { currentState = s; }
    public void SetGlobalState( StateBase s ) { globalState = s; }
    public void SetPreviousState( StateBase s ) { previousState = s; }

    // Update is called once per frame
    public void UpdateFSM()
    {
        if( globalState ) globalState.Execute( gameObject );
        if( currentState ) currentState.Execute( gameObject );
    }
    
    //Ah, but to invoke this is up to the inheriting script !
    public void ChangeState( StateBase newState )
    {
        // A null target or the current state is ignored, so Exit and Enter never run for a no-op
        // change.
        if( !newState || (newState == currentState) ) return;

        previousState = currentState;
        // Requires a current state. The first state has to be set with SetCurrentState and entered
        // by hand.
        currentState.Exit( gameObject );

        currentState = newState;
        currentState.Enter( gameObject );
    }

    // Change the state back to the previous state.
    public void RevertToPreviousState()
    {
        // ChangeState overwrites previousState, so reverting twice toggles between the same two
        // states.
        ChangeState( previousState );
    }

    //Accessor methods
    public StateBase CurrentState()
    {
        return currentState;
    }

    public StateBase GlobalState()
    {
        return globalState;
    }

    public StateBase PreviousState()
    {
        return previousState;
    }

    // Returns true if the current state's reference is equal to the parameter that is passed through
    public bool IsInState( StateBase s )
    {
        if( s == currentState )
        {
            return true;
        }
        return false;
    }
}
