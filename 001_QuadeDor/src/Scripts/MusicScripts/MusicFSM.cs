/*
 * Plays background music as a state machine whose states are child MusicStateBase objects, keyed
 * by their GameObject names. Start collects them, enters "Theme-Music" if that object exists
 * (re-parented here first) or "Exploration-Open" otherwise, then broadcasts Init from its parent
 * so the mission machine can start. Track changes go through the current state's RequestNextState.
 * A blip plays a track and CancelBlip, scheduled for its length, returns to the interrupted track.
 */
using UnityEngine;
using System.Collections;

public class MusicFSM : StateMachine
{
    float musicVolume;
    Hashtable musicStates = new Hashtable();
    MusicStateBase blipTrack = null;
    MusicStateBase blipInterrupted = null;

    void Awake()
    {
        // Runs before any state is set, so the volume is only stored and saved; 0.8 is the
        // default.
        SetVolume( PlayerPrefs.GetFloat("Music Volume", 0.8f) );
    }
    
    // Use this for initialization
    void Start () 
    {
        GameObject themeMusic = GameObject.Find( "Theme-Music" );
        if( themeMusic )
        {
            // Re-parenting before the child search below lets the theme object be collected as a
            // music state.
            themeMusic.transform.parent = transform;
        }
        
        Component[] allMusicStates = GetComponentsInChildren( typeof(MusicStateBase) );
        //These scripts pair themselves as a name-value pair...
        foreach( MusicStateBase state in allMusicStates )
        {
            // Hashtable.Add throws on a duplicate key, so each music state object needs a unique
            // name.
            musicStates.Add( state.gameObject.name, state );
            state.SetVolume( PlayerPrefs.GetFloat("Music Volume", 0.8f) );
        }
        if( themeMusic )
        {
            SetCurrentState( GetMusicStateByName( "Theme-Music" ) );
        }else{
            SetCurrentState( GetMusicStateByName( "Exploration-Open" ) );
        }
        CurrentState().Enter( gameObject );
        
        //It's important to do this, because the MissionFSM relies
        //on music being set up to be told when to change music
        transform.parent.BroadcastMessage( "Init" );
    }
    
    // Update is called once per frame
    void Update () 
    {
        UpdateFSM();
    }
    
    public void SetVolume( float newVolume )
    {
        musicVolume = newVolume;
        if( CurrentState() )
        {
            ((MusicStateBase)CurrentState()).SetVolume( newVolume );
        }
        PlayerPrefs.SetFloat( "Music Volume", newVolume );
    }
    
    public void CancelBlip()
    {
        // Does nothing if another track has replaced the blip before its length ran out.
        if( (MusicStateBase)CurrentState() == blipTrack )
        {
            ((MusicStateBase)CurrentState()).CancelBlip( blipInterrupted );
        }
    }
    
    public void BlipTrack( string nm )
    {
        blipTrack = GetMusicStateByName( nm );
        // The interrupted track is kept so CancelBlip can return to it.
        blipInterrupted = (MusicStateBase)CurrentState();
        ((MusicStateBase)CurrentState()).BlipTrack( blipTrack );
        Invoke( "CancelBlip", blipTrack.TrackLength() );
    }
    
    public float GetVolume()
    {
        return musicVolume;
    }
    
    public string GetCurrentTrack()
    {
        return ((MusicStateBase)CurrentState()).StateName();
    }
    
    protected MusicStateBase GetMusicStateByName( string mn )
    {
        try
        {
            // An unknown name logs, pauses the editor and rethrows, so the caller does not
            // continue.
            if( !musicStates.ContainsKey( mn ) ) throw new System.Collections.Generic.KeyNotFoundException( mn );
            return (MusicStateBase)musicStates[mn];
        }catch(System.Exception){
            print ("Request for non-existant music state: " + mn);
            Debug.Break();
            throw;
        }
    }
    
    //Methods used to change the current track or music theme...
    public void ChangeMusic( string musicName )
    {
        MusicStateBase currState = (MusicStateBase)CurrentState();
        // With no current state, music requests are ignored.
        if( !currState ) return; //For the websites
        currState.RequestNextState( GetMusicStateByName(musicName) );
    }
    
    public void PlayDefaultMusic()
    {
        // Sets the state directly without calling Exit on the current one.
        SetCurrentState( GetMusicStateByName("Exploration-Open") );
        CurrentState().Enter( gameObject );
    }
}
