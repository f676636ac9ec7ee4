using UnityEngine;

// One music track: sits with its AudioSource on a child of "MusicManager" and is named after the object.
// MusicFSM plays one track at a time; a change of track fades the current one out first.
public class MusicStateBase : StateBase
{
    public float fadeTime = 2.0f;       // seconds to fade out before the next track starts

    private float volume = 1.0f;
    private float fade = 1.0f;
    private MusicStateBase nextState = null;
    private bool isBlip = false;        // played once by BlipTrack: track requests wait until it ends

    public override string StateName()
    {
        return gameObject.name;
    }

    public override void Enter( GameObject go )
    {
        nextState = null;
        fade = 1.0f;
        SetVolume( ((MusicFSM)fsm).GetVolume() );
        if( !audio.isPlaying ) audio.Play();    // the theme may still be playing from the menu
    }

    public override void Execute( GameObject go )
    {
        if( !nextState || isBlip ) return;

        fade -= Time.deltaTime / fadeTime;
        audio.volume = volume * Mathf.Max( fade, 0.0f );
        if( fade <= 0.0f )
            fsm.ChangeState( nextState );
    }

    public override void Exit( GameObject go )
    {
        audio.Stop();
        isBlip = false;
    }

    public void SetVolume( float newVolume )
    {
        volume = newVolume;
        audio.volume = volume * fade;
    }

    public void RequestNextState( MusicStateBase next )
    {
        nextState = (next == this) ? null : next;
        if( !nextState )
        {
            fade = 1.0f;
            SetVolume( volume );
        }
    }

    public void BlipTrack( MusicStateBase blip )
    {
        blip.isBlip = true;
        fsm.ChangeState( blip );
    }

    //Back to the interrupted track, or to the one asked for while the blip played
    public void CancelBlip( MusicStateBase interrupted )
    {
        isBlip = false;
        RequestNextState( nextState ? nextState : interrupted );
    }

    public float TrackLength()
    {
        return audio.clip.length;
    }
}
