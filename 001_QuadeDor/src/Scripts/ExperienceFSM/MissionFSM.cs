/*
 * Runs the wolf game's mission flow as a state machine that moves between walkabout, elk hunting,
 * carcass defence, stranger wolf, option menu and network-client states, all found as components
 * on this GameObject in Start. Area triggers call the On...AreaTrigger methods and get a
 * DoInstantiate true or false reply that depends on the current state, while the Register... and
 * Cancel... methods move the machine back to walkabout or into carcass defence. RegisterEvent
 * takes gameplay events: it counts them in the saved WolfStats, awards experience and asks the
 * child MusicFSM to change tracks. Init must run after Start has found the walkabout state, and
 * the child MusicFSM broadcasts Init once its tracks are ready.
 */
using UnityEngine;
using System.Collections;

public class MissionFSM : StateMachine
{
    /// <summary>
    /// Set through SetPlayerTransform, which also hands it to the walkabout state; spawned flocks
    /// get it as their enemy in SetCoyoteParameters.
    /// </summary>
    public Transform playerTransform;
    /// <summary>
    /// True from SocialWolfStarted until an event ends the social encounter (ran, submitted, ended,
    /// died, stranger wolf ended or player death); read through GetSocialActive.
    /// </summary>
    private bool socialActive = false;
    /// <summary>
    /// Raised on PlayerWolfDied and lowered on PlayerRespawned.
    /// </summary>
    private bool respawn = false;
    /// <summary>
    /// Set by InstantiateMate or the SocialMateAdded event; nothing in this class clears it.
    /// </summary>
    private bool hasMate = false;
    /// <summary>
    /// The six state fields below are filled in Start from components on this same GameObject.
    /// </summary>
    private ElkHuntingState elkHunting;
    private DefendCarcassState defendCarcass;
    private StrangerWolfState strangerWolf;
    private WalkaboutState walkabout;
    private OptionMenuState optionMenu;
    private NetworkClientState clientState;
    /// <summary>
    /// Many music calls below check this for null before using it.
    /// </summary>
    private MusicFSM music;

    public GameObject coyoteFlockPrefab;
    public GameObject grizzlyFlockPrefab;
    public GameObject carcassPrefab;
    public MateFSM matePrefab;
    /// <summary>
    /// Holds the first MissionFSM whose Start runs; later instances leave it unchanged.
    /// </summary>
    public static MissionFSM main;
    /// <summary>
    /// Grows through RegisterElkDeath and RegisterEvent, and can be overwritten by SetExperience.
    /// </summary>
    private int experience = 0; 
    /// <summary>
    /// RegisterPlayer appends to this list without checking for duplicates.
    /// </summary>
    public ArrayList playerTransforms = new ArrayList();
    public string mateFoundMusic = "Family Theme";
    /// <summary>
    /// Decides whether SuspendMission pauses time or enters the option menu state.
    /// </summary>
    private bool singlePlayer = true;
    private bool canLoadSave = true;
    private SaveGameFacade.WolfStats stats = new SaveGameFacade.WolfStats();
    /// <summary>
    /// Limit used by TooManyCoyotesInTheWorld; grizzly spawns do not check it.
    /// </summary>
    public int maxCoyotesInTheWorld = 10;
    /// <summary>
    /// The track that missions return to when they end; the wooded area events switch it between
    /// the open and woods versions.
    /// </summary>
    private string currentExplorationMusic = "Exploration-Open";
    /// <summary>
    /// After a single-player death, creatures closer than this to the death position are spared by
    /// ResetAllMissions.
    /// </summary>
    private float resetSafeDistance = 20.0f;
    private Vector3 savedDeathPosition = Vector3.zero;
    /// <summary>
    /// Seconds after leaving the elk bite zone before the music drops to "Low Hunt", if the hunt is
    /// still running then.
    /// </summary>
    private float timerFromLastBiteHead = 60.0f;

       //Messages---------------------------------------------------------------    
    public enum Event
    {
        ChasingElk,         //For music switching
        ElkBiteZoneEntered, //  ""
        ElkBiteZoneExited,  //  ""
        CarcassBiteZoneEntered, //For animation switching distinction
        CarcassBiteZoneExited,  //  ""
        SuspendMission,     //Multiplayer option selection
        ResumeMission,      // ""
        WoodedAreaEntered,  //For music switching
        WoodedAreaExited,   //  ""
        ElkHuntStarted,     //For music switching and stat recording
        ElkHuntEnded,       //For music switching 
        WalkaboutStarted,   //For music switching
        PickupChaseStarted, //For music switching
        PickupFinished,     //For music switching
        StrangerWolfStarted,    //For music switching
        StrangerWolfEnded,      //For music switching
        SocialWolfStarted,      //For music switching
        SocialWolfEnded,        //For music switching
        SocialWolfDied,         //For music switching
        SocialWolfDanger,       //For music switching
        SocialWolfRan,          //For experience
        SocialWolfSubmitted,    //For experience
        SocialMateAdded,        //For music switching
        PlayerWolfDied,         //For music switching
        DisableLoadSave,        //Save module compatibility
        EnableLoadSave,         //Save module compatibility
        CowElkKilled,           //For save data
        BullElkKilled,          //For save data
        CoyoteKilled,           //For save data
        HareKilled,             //For save data
        CarcassFed,             //For save data
        GrizzlyChased,          //For save data
        GrizzlyKilled,          //For save data
        DispersalMateEncountered, //For save data
        PlayerRespawned,        //Begin handling of pickup objects
        LoneWolfDeath,          //Another player's wolf died
        AutoMissCritterDead,    //The auto-lock lost a critter that died
        WindowOpen,             //Keyboard legend opened
        WindowClose,            //Keyboard legend closed
        AlertDisplayed,         //A quest dialog was shown
        AlertDismissed          //A quest dialog was dismissed
    };
    
    /// <summary>
    /// A pause from SuspendMission sets timeScale to 0, so resetting it here keeps a newly loaded
    /// level from starting frozen.
    /// </summary>
    void OnLevelWasLoaded( int lvl )
    {
		Time.timeScale = 1;
    }
    // Use this for initialization
    void Start () 
    {
		if( !main ) main = this;
		
        // Each lookup runs only if the field is still empty, and it searches only this GameObject,
        // not its children.
        if( elkHunting == null )
            elkHunting = (ElkHuntingState)gameObject.GetComponent( typeof(ElkHuntingState) );
        if( defendCarcass == null )
            defendCarcass = (DefendCarcassState)gameObject.GetComponent( typeof(DefendCarcassState) );
        if( walkabout == null )
            walkabout = (WalkaboutState)gameObject.GetComponent( typeof(WalkaboutState) );
		if( strangerWolf == null )
			strangerWolf = (StrangerWolfState)gameObject.GetComponent( typeof(StrangerWolfState) );
        if( optionMenu == null )
            optionMenu = (OptionMenuState)gameObject.GetComponent( typeof(OptionMenuState) );
        if( clientState == null )
            clientState = (NetworkClientState)gameObject.GetComponent( typeof(NetworkClientState) );
        
        // A missing state is only logged and Start carries on; later calls that use that field
        // will then fail.
        if( !elkHunting )
            print("ERROR: ElkHuntingState script is not attached to " + gameObject.name);
        if( !defendCarcass )
            print("ERROR: DefendCarcassState script is not attached to " + gameObject.name);
        if( !walkabout )
            print("ERROR: WalkaboutState script is not attached to " + gameObject.name);
        if( !optionMenu )
            print("ERROR: OptionMenuState script is not attached to " + gameObject.name);
        if( !clientState )
            print("ERROR: NetworkClientState script is not attached to " + gameObject.name);

		// Finds the first MusicFSM on this object or its children; it stays null if there is none.
		music = (MusicFSM)GetComponentInChildren( typeof(MusicFSM) );
    }
    
    /// <summary>
    /// SetCurrentState is used instead of ChangeState because ChangeState calls Exit on the current
    /// state, and no state is set before this point.
    /// </summary>
    public void Init()
    {
        SetCurrentState( walkabout );
        CurrentState().Enter( gameObject );
    }
    
    // Update is called once per frame
    void Update () 
    {
        // UpdateFSM runs the global and current states first; the network check then moves a
        // client into the client state, or moves a former client back to walkabout.
        UpdateFSM();
        
        //For client players, respect the mission state machine update method here
        if( Network.isClient && !IsInState(clientState) )
            ChangeState( clientState );
        else if( IsInState(clientState) && !Network.isClient )
            ChangeState( walkabout );
        
        // Editor-only debug keys: the key named "[/]" sets the cow elk kill count to 5, and F1
        // briefly plays the mate-found track.
        if( Application.isEditor )
        {
            if( Input.GetKeyDown("[/]") ) stats.cowElkKilled = 5;
            if( Input.GetKeyDown("f1") && music ) music.BlipTrack( mateFoundMusic );
        }
        // Uses scaled delta time, so the time in game stops growing while timeScale is 0.
        stats.timeInGame += Time.deltaTime;
    }
    
    /// <summary>
    /// Counts every live CoyoteFSM on each call; with a limit of 10, the tenth coyote already makes
    /// this true and blocks further spawns.
    /// </summary>
    public bool TooManyCoyotesInTheWorld()
    {
        return FindObjectsOfType(typeof(CoyoteFSM)).Length >= maxCoyotesInTheWorld;
    }
    
    public int GetExperience()
    {
        return experience;
    }
    
    public void SetExperience( int exp )
    {
        experience = exp;
    }
    
    public bool GetSocialActive()
    {
        return socialActive;
    }
    
    public bool GetRespawnStatus()
    {
        return respawn;
    }
    
    public bool GetMaritalStatus()
    {
        return hasMate;
    }
    
    public bool GetLoadSaveLock()
    {
        return canLoadSave;
    }
    
    public bool GetElkHuntStatus()
    {
        return IsInState( elkHunting );
    }
    
    /// <summary>
    /// The food value goes to the child object named "eat collider" of the new carcass, not to the
    /// carcass root.
    /// </summary>
    public void PlaceCarcass( Vector3 position, float foodPoints )
    {
        GameObject mainCarcass = (GameObject) Instantiate( carcassPrefab, position, Quaternion.identity );
        mainCarcass.transform.Find("eat collider").SendMessage( "SetFoodPoints", foodPoints );
    }
    
    public void SetPlayerTransform( Transform playerTransform )
    {
        this.playerTransform = playerTransform;
        walkabout.SetPlayerAvatar( this.playerTransform );
    }
    
    /// <summary>
    /// Spawns a mate next to the player, using the player's run speed as its top speed.
    /// </summary>
    public GameObject InstantiateMate( Transform sender, Vector3 pos )
    {
        Vector3 animalPosition;
        // If the requested point is more than 50 units from the sender, the mate appears 3 units
        // in front of the sender instead; a sender at the origin facing +z with pos at (60,0,0)
        // gets a mate at (0,0,3).
        if( (sender.position - pos).magnitude > 50.0f )
        {
            animalPosition = sender.position + sender.TransformDirection(Vector3.forward) * 3.0f;
        }else{
			animalPosition = pos;
		}
        MateFSM matePointer = (MateFSM)Instantiate( matePrefab, animalPosition, Quaternion.identity );
        matePointer.SetMate( sender );
        // Requires a PlayerControlState on the sender; the mate's top speed is copied from its
        // maxRunSpeed.
        PlayerControlState controlState = (PlayerControlState)sender.GetComponent(typeof(PlayerControlState));
        matePointer.SetMaxSpeed( controlState.maxRunSpeed );
        hasMate = true;
        return matePointer.gameObject;
    }
    
    public void RegisterPlayer( Transform player )
    {
        playerTransforms.Add( player );
    }
    
    public void SetSinglePlayer()
    {
        singlePlayer = true;
    }
    
    public void SetMultiPlayer()
    {
        singlePlayer = false;
    }
    
    bool IsSinglePlayer()
    {
        return singlePlayer;
    }
    
    /// <summary>
    /// Waits one frame so the new flock has run a frame before it receives its enemy and its
    /// target.
    /// </summary>
    IEnumerator SetCoyoteParameters( GameObject coyotes )
    {
        yield return 1;
        coyotes.SendMessage( "SetFlockEnemy", playerTransform );
        // Reads the carcass when the coroutine resumes, so a later RegisterStandaloneCarcass in
        // that frame would change the target.
        coyotes.SendMessage( "SetFlockTarget", defendCarcass.carcass );
    }
    
    //This is done to prevent the player spawn point being taken whilst we are sitting
    //in a social or stranger wolf section...
    public bool CanExecutePickupMission()
    {
        // Returns true in every case.
        return true;
    }
    
    //
    //Area triggers -----------------------------------------------------------
    //
    public void OnCarcassAreaTrigger( GameObject sender )
    {
        // Carcass triggers may spawn only while walking about or hunting elk.
        if( IsInState(walkabout) || IsInState(elkHunting) )
            sender.SendMessage( "DoInstantiate", true );
        else
            sender.SendMessage( "DoInstantiate", false );
    }
    
    public void OnHareAreaTrigger( GameObject sender )
    {
        // Only one pickup mission runs at a time: the flag is set before the trigger is told to
        // spawn, and a second trigger is refused until a Cancel... or Register...Death method
        // clears it.
        if( IsInState(walkabout) && !walkabout.IsInPickupMission() )
        {
            walkabout.SetPickupMissionStatus(true);
            sender.SendMessage( "DoInstantiate", true );
			music.ChangeMusic("Freeplay");
        }
        else
            sender.SendMessage( "DoInstantiate", false );
    }
    
    public void OnStrangerWolfAreaTrigger( GameObject sender )
    {
        // A stranger wolf can interrupt any state except itself and elk hunting; on success the
        // trigger is passed to the state and no DoInstantiate reply is sent from here.
        if( !IsInState(strangerWolf) && !IsInState(elkHunting) )
        {
            strangerWolf.SetTrigger( sender );
            ChangeState( strangerWolf );
        }
        else
            sender.SendMessage( "DoInstantiate", false );
    }
    
    /// <summary>
    /// Does nothing unless the stranger wolf mission is the current state.
    /// </summary>
    public void CancelStrangerWolfMission( GameObject sender )
    {
        if( IsInState(strangerWolf) )
        {
            ChangeState( walkabout );
        }
    }
    
    public void OnCoyoteAreaTrigger( GameObject sender )
    {
        // Same gate as the hare trigger, but the music is left unchanged.
        if( IsInState(walkabout) && !walkabout.IsInPickupMission() )
        {
            walkabout.SetPickupMissionStatus(true);
            sender.SendMessage( "DoInstantiate", true );
        }
        else
        {
            sender.SendMessage( "DoInstantiate", false );
        }
    }
    
    //
    //Maybe the most important state change function!
    //
    public void OnElkHuntAreaTrigger( GameObject sender )
    {
        // Elk hunting may start from any other state, including an active pickup mission or
        // carcass defence.
        if( !IsInState(elkHunting) )
        {
            elkHunting.SetTrigger( sender );
            ChangeState( elkHunting );
        }
        else
        {
            sender.SendMessage( "DoInstantiate", false ); //Something went wrong, likely elk hunter collider isn't set correctly.
        }
    }
    
    public void OnGrizzlyAreaTrigger( GameObject sender )
    {
        // Same gate as the hare and coyote triggers.
        if( IsInState(walkabout) && !walkabout.IsInPickupMission() )
        {
            walkabout.SetPickupMissionStatus(true);
            sender.SendMessage( "DoInstantiate", true );
        }
        else
            sender.SendMessage( "DoInstantiate", false );
    }
    
    //
    //Cancellation functions
    //
    public void CancelElkHunt()
    {
        // Each cancel returns to walkabout only when its own mission is the current state.
        if( IsInState(elkHunting) )
        {
            ChangeState( walkabout );
        }
    }
    
    /// <summary>
    /// Of the three pickup cancels, only the hare cancel restores the exploration track.
    /// </summary>
    public void CancelHarePickup()
    {
        walkabout.SetPickupMissionStatus(false);
        music.ChangeMusic( currentExplorationMusic );
    }
    
    public void CancelCoyotePickup()
    {
        walkabout.SetPickupMissionStatus(false);
    }
    
    public void CancelGrizzlyPickup()
    {
        walkabout.SetPickupMissionStatus(false);
    }
    
    void OnGUI()
    {                      
        // Editor-only label in the lower left showing the current and previous state names, with a
        // note when a walkabout pickup is active.
        if( Application.isEditor )
        {
            string currentStateName = CurrentState().StateName();
            if( IsInState(walkabout) )
                currentStateName = currentStateName + (walkabout.IsInPickupMission() ? ": pickup active" : "" );
            string prevStateName = PreviousState() ? PreviousState().StateName() : "None";
            Rect rect = new Rect( 10, Screen.height-100, 300, 32 );
            GUI.Label( rect, "Mission: " + currentStateName + "\nPrevious: " + prevStateName );
        }
    }
    
    /// <summary>
    /// Turns a carcass into a defend mission by spawning one hostile flock next to it.
    /// </summary>
    public void RegisterStandaloneCarcass( Transform sender, float destroyOnDistance, GameObject triggerObject, CreatureType creatureType )
    {
        //Setup the defend carcass mission state
        defendCarcass.carcass = sender;
        
        // Any creature type other than coyote or grizzly, or a coyote request over the limit,
        // spawns nothing and leaves the state unchanged.
        bool foundHostiles = false;
        if( creatureType == CreatureType.Coyote && !TooManyCoyotesInTheWorld() )
        {
            // Random.Range with ints leaves out its maximum, so the offset is 3 to 19 units on x
            // and z and 5 units up.
            GameObject coyote = (GameObject) Instantiate( coyoteFlockPrefab, 
                                defendCarcass.carcass.position + new Vector3(Random.Range(3,20), 5, Random.Range(3,20)), 
                                Quaternion.identity );
            triggerObject.SendMessage( "RegisterCoyotes", coyote );
            StartCoroutine( "SetCoyoteParameters", coyote );
            foundHostiles = true;
        }else if( creatureType == CreatureType.Grizzly ){
            GameObject grizzly = (GameObject) Instantiate( grizzlyFlockPrefab,
                                defendCarcass.carcass.position + new Vector3(Random.Range(3,20), 5, Random.Range(3,20)),
                                Quaternion.identity );
            // Grizzlies are registered through the same RegisterCoyotes message and
            // SetCoyoteParameters coroutine as coyotes.
            triggerObject.SendMessage( "RegisterCoyotes", grizzly );
            StartCoroutine( "SetCoyoteParameters", grizzly );
            foundHostiles = true;
        }
        
        if( foundHostiles )
        {
            // An elk hunt in progress is not interrupted; the flock still spawns.
            if( !IsInState( elkHunting ) )
                ChangeState( defendCarcass );
        }
    }
    
    public void CancelDefendCarcass()
    {
        if( IsInState(defendCarcass) )
        {
            ChangeState( walkabout );
        }
    }
    
    //We had lost the carcass in a prior elk hunt instance, how do we inform the defend carcass state machine
    //about it?
    public void RegisterElkCarcass( Transform sender )
    {
        // Spawns a carcass pickup through walkabout, then sends messages to it by hand for the
        // first Player-tagged object whose position lies inside its collider bounds.
        if( !TooManyCoyotesInTheWorld() )
        {
            GameObject carcassObj = walkabout.SpawnMission( WalkaboutState.PickupType.Carcass );
            foreach( GameObject player in GameObject.FindGameObjectsWithTag("Player") )
            {
                // If no player is inside the bounds, no messages are sent and the state does not
                // change.
                if( carcassObj.collider.bounds.Contains( player.transform.position ) )
                {
                    // Runs the pickup's own setup, swaps in the given carcass, fakes the player's
                    // trigger entry and approves spawning, in that order, before defence begins.
                    carcassObj.SendMessage( "Start" );
                    carcassObj.SendMessage( "ReplaceCarcassObject", sender.gameObject );
                    carcassObj.SendMessage( "OnTriggerEnter", player.collider );
                    carcassObj.SendMessage( "DoInstantiate", true );

                    defendCarcass.carcass = sender;
                    ChangeState( defendCarcass );
                    break;
                }
            }
        }
    }
    //---------------------NEW MESSAGE METHODS--------------------------
    public void RegisterElkDeath( Transform sender, float bonusPoints )
    {
        // The cast drops the fraction, so 12.9 bonus points add 12.
        experience += (int)bonusPoints;
        if( IsInState(elkHunting) )
            ChangeState( walkabout );
    }
    
    public void RegisterCoyoteDeath( GameObject sender )
    {
        walkabout.SetPickupMissionStatus(false);
    }
    
    public void RegisterGrizzlyDeath( GameObject sender )
    {
        walkabout.SetPickupMissionStatus(false);
    }
    
    public void RegisterGrizzlyDefense( Transform sender )
    {
        music.ChangeMusic( "Major Danger" );
    }
    
    public void RegisterHareDeath( Transform sender )
    {
        walkabout.SetPickupMissionStatus(false);
    }
    
    public string GetCurrentExplorationMusic()
    {
        return currentExplorationMusic;
    }
    
    /// <summary>
    /// Called after a delay scheduled by ElkBiteZoneExited; it does nothing if the hunt has ended
    /// in the meantime.
    /// </summary>
    void LowHuntMusic()
    {
        if( IsInState( elkHunting ) )
            music.ChangeMusic( "Low Hunt" );
    }
    
    public SaveGameFacade.WolfStats GetPlayerStats()
    {
        return stats;
    }
    
    public void SetPlayerStats( SaveGameFacade.WolfStats stats )
    {
        this.stats = stats;
    }
    
    /// <summary>
    /// Scheduled 12 seconds after a single-player death.
    /// </summary>
    void ResetAllMissions()
    {
        CreatureFSM[] creatureList = (CreatureFSM[]) FindObjectsOfType(typeof(CreatureFSM));
        
        for( int i = 0; i < creatureList.Length; i++ )
        {
            WolfFSM potentialPlayer = (WolfFSM)creatureList[i].GetComponent( typeof(WolfFSM) );
            if( potentialPlayer == null )
            {
                // Removes creatures without a WolfFSM farther than resetSafeDistance from the
                // death spot; with 20, one at 25 units is destroyed and one at 15 is kept.
                if( (savedDeathPosition - creatureList[i].transform.position).magnitude > resetSafeDistance )
                {
                    Destroy( creatureList[i].gameObject );
                }
            }
        }
        
        ChangeState( walkabout );
    }
    
    /// <summary>
    /// Events either update counters and experience, change flags, or request music.
    /// </summary>
    public void RegisterEvent( Event et )
    {
        switch( et )
        {
        case Event.CowElkKilled:
            ++stats.cowElkKilled;
            break;
        case Event.BullElkKilled:
            ++stats.bullElkKilled;
            break;
        case Event.CoyoteKilled:
            ++stats.coyotesKilled;
            // Experience per kill: coyote 25, grizzly 500, hare 10; elk kills give experience only
            // through RegisterElkDeath.
            experience += 25;
            break;
        case Event.GrizzlyKilled:
            ++stats.grizzliesKilled;
            experience += 500;
            break;
        case Event.HareKilled:
            ++stats.haresKilled;
            experience += 10;
            break;
        case Event.CarcassFed:
            ++stats.carcassesFed;
            break;
        case Event.GrizzlyChased:
            ++stats.grizzliesChasedAway;
            break;
        case Event.DispersalMateEncountered:
            ++stats.dispersalMateEncounters;
            break;
        case Event.ChasingElk:
            if( music ) music.ChangeMusic( "Low Hunt" );
            break;
        case Event.PlayerWolfDied:
            // The reset runs only offline; Invoke is delayed, so the death position stored on the
            // next line is set before ResetAllMissions reads it.
            if( !Network.isClient && !Network.isServer )
            {
                Invoke( "ResetAllMissions", 12.0f );
                savedDeathPosition = ((PlayerControlState)FindObjectOfType(typeof(PlayerControlState))).transform.position;
            }
            socialActive = false;
            respawn = true;
            ++stats.deaths;
            if( music ) music.ChangeMusic( "Death" );
            break;
        case Event.SocialMateAdded:
            if( music ) music.BlipTrack( mateFoundMusic );
            hasMate = true;
            break;
        case Event.SocialWolfRan:
            socialActive = false;
            experience += 25;
            break;
        case Event.SocialWolfSubmitted:
            socialActive = false;
            experience += 50;
            break;
        case Event.SocialWolfStarted:
            socialActive = true;
            if( music ) music.ChangeMusic( "Wary" );
            break;
        case Event.SocialWolfEnded:
            socialActive = false;
            ++stats.strangerWolfSurvivals;
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.SocialWolfDied:
            socialActive = false;
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.SocialWolfDanger:
            // The danger track is requested only when it is not already the current track.
            if( music )
                if( music.GetCurrentTrack() != "Major Danger" )
                    music.ChangeMusic( "Major Danger" );
            break;
        case Event.StrangerWolfStarted:
            if( music ) music.ChangeMusic( "Forboding" );
            break;
        case Event.StrangerWolfEnded:
            socialActive = false;
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.PickupChaseStarted:
            if( music ) music.ChangeMusic( "Chase" );
            break;
        case Event.PickupFinished:
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.WalkaboutStarted:
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.ElkHuntStarted:
            ++stats.elkHunts;
            if( music ) music.ChangeMusic( "Chase" );
            break;
        case Event.ElkHuntEnded:
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.ElkBiteZoneEntered:
            if( music ) music.ChangeMusic( "High Hunt" );
            break;
        case Event.ElkBiteZoneExited:
            // Leaving the bite zone during a hunt restarts the countdown; CancelInvoke drops any
            // earlier timer so only the latest exit schedules LowHuntMusic.
            if( IsInState( elkHunting ) )
            {
                CancelInvoke( "LowHuntMusic" );
                Invoke( "LowHuntMusic", timerFromLastBiteHead );
            }else{
                music.ChangeMusic( currentExplorationMusic );
            }
            break;
        case Event.CarcassBiteZoneEntered:
            break;
        case Event.CarcassBiteZoneExited:
            break;
        // Single player freezes time; in multiplayer the option menu state is entered, and
        // ResumeMission reverts to the state it replaced.
        case Event.SuspendMission:
            if( singlePlayer ) 
                Time.timeScale = 0.0f;
            else
                ChangeState( optionMenu );
            break;
        case Event.ResumeMission:
            if( singlePlayer )
                Time.timeScale = 1.0f;
            else
                RevertToPreviousState();
            break;
        case Event.WoodedAreaEntered:
            // The remembered exploration track always changes, but the playing track swaps only if
            // open exploration music is playing, so mission music keeps going.
            currentExplorationMusic = "Exploration-Woods";
            if( music.GetCurrentTrack() == "Exploration-Open" )
                music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.WoodedAreaExited:
            currentExplorationMusic = "Exploration-Open";
            if( music.GetCurrentTrack() == "Exploration-Woods" )
                music.ChangeMusic( currentExplorationMusic );
            break;
        case Event.DisableLoadSave:
            canLoadSave = false;
            break;
        case Event.EnableLoadSave:
            canLoadSave = true;
            break;
        case Event.PlayerRespawned:
            respawn = false;
            currentExplorationMusic = "Exploration-Open";
            if( music ) music.ChangeMusic( currentExplorationMusic );
            break;
        // Accepted without any action.
        case Event.LoneWolfDeath:
        case Event.AutoMissCritterDead:
        case Event.WindowOpen:
        case Event.WindowClose:
        case Event.AlertDisplayed:
        case Event.AlertDismissed:
            break;
        default:
            // An unlisted value is logged and pauses the editor.
            print("UNKNOWN EVENT REGISTERED: " + et);
            Debug.Break();
            break;
        }
    }
}
