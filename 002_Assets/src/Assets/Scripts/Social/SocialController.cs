/*
 * Runs a turn-based social encounter between the player's wolf and one NPC wolf, either as a
 * territorial contest or as a courtship (affiliative) exchange, and then hands the player back to
 * the world. Init caches the player, NPC and mission objects, picks the mode and configures the
 * animation clips. StartSocialEncounter roots the player and opens the GUI, and Enter resets the
 * per-encounter state. Update then drives a state machine: a button in WindowFunction sets
 * playerAction, each side's move plays out through UpdateAnimation, and CheckStatus either ends
 * the encounter or passes the turn until ReturnToWorld tears everything down. npcBehaviorLevel is
 * the shared pivot: it indexes behaviorStates for all button and reply texts and decides damage,
 * clip sets and the heart count.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Expects to sit on an arena object with child transforms named PlayerPos and CamTarget, which
/// StartSocialEncounter and ToggleGUI look up by name. RegisterCollider and Init(npc) must both run
/// before StartSocialEncounter, which dereferences the trigger and the cached player, NPC and
/// mission objects without checks.
/// </summary>
[System.Serializable]
public class SocialController : MonoBehaviour
{
    /// <summary>
    /// Public, but Init overwrites all three from its npc argument and Shutdown clears them, so
    /// values set in the inspector do not survive an encounter.
    /// </summary>
    public GameObject npcGo;
    public Transform npcModel;
    public Physiology npcWolf;
    public bool isPlayerRandom = false;
    /// <summary>
    /// Enter copies this to the player's isHome and gives the NPC the opposite value. The NPC's
    /// flag feeds homeChance in CalculateNpcAggressiveness, and the player's flag picks the closing
    /// text when the NPC runs or the player runs.
    /// </summary>
    public bool isPlayerHome = true;
    /// <summary>
    /// Multipliers on AttackForce. NpcAttack uses Lv3 at NPC level 3 and Lv4 at level 4, with a
    /// multiplier of 0 at any other level, and the player's territorial attack uses Lv4. With the
    /// defaults, AttackForce 10 against DefenseForce 5 deals 10*1-5 = 5 at level 3 and 10*2-5 = 15
    /// at level 4.
    /// </summary>
    public float damageModifierLv3 = 1.0f;
    public float damageModifierLv4 = 2.0f;
    public GUISkin guiSkin;
    /// <summary>
    /// Pixel layout: the left action panel starts guiXPosition in from the left, the right reply
    /// panel is mirrored from the right edge, and both are windowWidth by windowHeight inside the
    /// window Init builds. buttonHeight is written into the skin's fixed button height.
    /// </summary>
    public int guiXPosition = 64;
    public int guiYPosition = 64;
    public int guiWidth = 256;
    public int guiHeight = 26;
    public int windowWidth = 225;
    public int windowHeight = 140;
    public int buttonHeight = 26;
    public int buttonVSpace = 7;
    public AudioClip fallSound;
    public float fallVolume = 1.0f;
    public AudioClip growlSound;
    public float growlVolume = 1.0f;
    public AudioClip biteSound;
    public float biteVolume = 1.0f;
    public AudioClip whineSound;
    public float whineVolume = 1.0f;
    public AudioClip grinSound;
    public float grinVolume = 1.0f;
    public AudioClip sniffNosesSound;
    public float sniffNosesVolume = 1.0f;
    public AudioClip foodBegSound;
    public float foodBegVolume = 1.0f;
    public AudioClip startSound;
    public float startVolume = 1.0f;
    /// <summary>
    /// Both heart clips play through the NPC object's AudioSource at heartVolume: heartSound when
    /// the NPC's affiliative level rises, and loseHeartSound when it falls or the NPC rejects the
    /// player.
    /// </summary>
    public AudioClip heartSound;
    public AudioClip loseHeartSound;
    public float heartVolume = 1.0f;
    public AudioClip mateSound;
    public float mateVolume = 1.0f;
    /// <summary>
    /// Shows the player's result text, the aggressiveness breakdown and both wolves' social stats
    /// above the panels.
    /// </summary>
    public bool isDebug = false;
    /// <summary>
    /// When false, UpdateAnimation moves straight to the Check state and FinishingAnimation always
    /// reports false, so turns advance without waiting for any clip.
    /// </summary>
    public bool doFullAnim = true;
    /// <summary>
    /// Minimum length in seconds of each Animate phase. Update loads it into animationLength, which
    /// UpdateAnimation counts down, so with full animation a turn lasts at least this long even
    /// when no clip counts as playing.
    /// </summary>
    public float actionTime = 2.0f;
    /// <summary>
    /// Cross-fade time to Idle when the NPC runs, in the courtship aggression response, and when
    /// the player returns to the world.
    /// </summary>
    public float fadeTime = 1.0f;
    /// <summary>
    /// Upper bound that AffiliativeLevelChange uses to size how many wrong affiliative choices are
    /// tolerated at a level. Higher levels leave fewer attempts; see the worked example there.
    /// </summary>
    public float attemptCap = 4.5f;
    /// <summary>
    /// Set by CheckAffiliativeStatus once the NPC accepts. It swaps the left panel for the name
    /// field and makes ReturnToWorld hand the NPC to WolfWalker as mate.
    /// </summary>
    public bool hasMate = false;
    /// <summary>
    /// Init resets this to "MyMate". The GUI caps it at 8 characters, and Leave Arena writes its
    /// filtered form to the NPC's creatureName.
    /// </summary>
    public string mateName;
    private GameObject playerGo;
    private Transform playerModel;
    private Physiology playerWolf;
    private AudioSource playerAudio;
    private AudioSource npcAudio;
    private GameObject compass;
    /// <summary>
    /// Chosen once in Init. The buttons, the player and NPC actions and the status check all read
    /// it to tell contest from courtship.
    /// </summary>
    private SocialMissionType missionType;
    /// <summary>
    /// The player's pending choice. WindowFunction sets it from a button and Update consumes it and
    /// sets it back to None; None in the Player state means the encounter is waiting for input.
    /// </summary>
    private SocialAction playerAction;
    /// <summary>
    /// Boxed SocialAction values in order of play, created fresh in Enter. The NPC logic counts
    /// entries in them and the text getters scan them from the end, so they must exist before any
    /// getter runs.
    /// </summary>
    private ArrayList playerActionHistory;
    private ArrayList npcActionHistory;
    /// <summary>
    /// Affiliative bookkeeping reset by AffiliativeLevelChange: the number of wrong choices allowed
    /// at the current level, the number of affiliative choices made since the last change, and
    /// which of the two buttons is drawn first.
    /// </summary>
    private int maxAffiliativeAttempts;
    private int affiliativeAttempts;
    private int affiliativeOrder;
    /// <summary>
    /// state is the phase of the turn loop that Update runs, and turn says whose model is animated
    /// and who acts next. The status coroutines flip both together.
    /// </summary>
    private SocialState state;
    private SocialTurn turn;
    /// <summary>
    /// Seconds left in the current Animate phase. Update sets it to actionTime and UpdateAnimation
    /// decreases it each frame.
    /// </summary>
    private float animationLength = 0.0f;
    /// <summary>
    /// True while UpdateAnimation holds the bow pause. The coroutines Update starts on every frame
    /// during the pause return without doing anything.
    /// </summary>
    private bool isAnimationWaiting = false;
    /// <summary>
    /// isBowFirstTime limits the 2-second bow pause in UpdateAnimation to one per bow. While
    /// isBowPlaying is true, Crouch_only is not frozen at half its length.
    /// </summary>
    private bool isBowPlaying = false;
    private bool isBowFirstTime = true;
    private float bowLastTime = 0;
    /// <summary>
    /// Each approach move (food beg, sniff, bite) keeps three values: a playing flag, a reverse
    /// flag for the walk back, and a position that is advanced from frame to frame and written back
    /// to the moving boid.
    /// </summary>
    private bool isFoodBegPlaying = false;
    private bool isFoodBegReverse = false;
    private Vector3 foodBegPosition;
    private bool isSniffPlaying = false;
    private bool isSniffReverse = false;
    private Vector3 sniffPosition;
    /// <summary>
    /// Distance to the other wolf at which the trot-in stops and Sniff_noses starts. Food begging
    /// uses a fixed 1.5 and the bite gallop uses 1.8.
    /// </summary>
    private float sniffDistance = 1.5f;
    private bool isBitePlaying = false;
    private bool isBiteReverse = false;
    private Vector3 bitePosition;
    /// <summary>
    /// playerResults holds the text of the button last pressed, and SetNpcBehavior compares it
    /// against GetAffiliativeLevelText to tell which affiliative button was used. npcResults is the
    /// NPC's reply shown in the right panel.
    /// </summary>
    private string playerResults;
    private string npcResults;
    /// <summary>
    /// Text sets per NPC behavior level, indexed directly by npcBehaviorLevel from 0 to 4.
    /// Affiliative levels above 4 reuse entry 4.
    /// </summary>
    public SocialWolfBehavior[] behaviorStates = new SocialWolfBehavior[5];
    private SocialWolfBehavior npcBehavior;
    /// <summary>
    /// npcHeartLevel is the copy of the level that the heart row draws and CheckAffiliativeStatus
    /// tests; Update refreshes it after each NPC reply. npcPreviousBehaviorLevel is the level
    /// before the last change and chooses incline or decline wording. The wild-card level is the
    /// decoy offered beside the real affiliative choice.
    /// </summary>
    private int npcBehaviorLevel;
    private int npcHeartLevel;
    private int npcPreviousBehaviorLevel;
    private int npcBehaviorWildCardLevel;
    /// <summary>
    /// Debug text built by CalculateNpcAggressiveness.
    /// </summary>
    private string npcChance;
    private MissionFSM mission;
    private BoidBase npcBoid;
    private BoidBase playerBoid;
    private Rect windowRect;
    /// <summary>
    /// Trigger object handed over by RegisterCollider. It is switched off while the encounter runs
    /// and back on by the next Init.
    /// </summary>
    private GameObject startColl;
    /// <summary>
    /// Boid positions recorded in Enter, after the player has been snapped into the arena. The
    /// lunge offset and the player's bite distance are measured from them.
    /// </summary>
    public Vector3 playerStart;
    public Vector3 npcStart;
    /// <summary>
    /// Gates Update and OnGUI and blocks a second StartSocialEncounter. ReturnToWorld clears it
    /// first.
    /// </summary>
    public bool isActive = false;
    private bool focus = false;
    /// <summary>
    /// Set while a status coroutine waits for a wolf to leave, so the Check state does not start
    /// another status coroutine every frame.
    /// </summary>
    private bool statusWaiting = false;
    /// <summary>
    /// Set when the player kills the NPC, so ReturnToWorld does not wait on the NPC's animations.
    /// </summary>
    private bool strangerIsDead = false;
    /// <summary>
    /// Keeps RunAction from running twice while its 3-second wait is pending.
    /// </summary>
    public bool isRunning = false;


    /// <summary>
    /// Drops only the NPC references. Almost every other method dereferences them, so Init must run
    /// again before the next encounter.
    /// </summary>
    public void Shutdown()
    {
        npcGo = null;
        npcModel = null;
        npcWolf = null;
    }

    /// <summary>
    /// Prepares an encounter with the given NPC, which must be a GameObject carrying Physiology and
    /// AudioSource plus a child named Wolf with an Animation component. It caches the player from
    /// WolfWalker.singleton, resets the turn state, picks the mission type and configures the clips
    /// on both models.
    /// </summary>
    public void Init(object npc)
    {
        // Re-arms the trigger that StartSocialEncounter switched off.
        if (startColl)
            startColl.active = true;
        statusWaiting = false;
        mateName = "MyMate";
        // Found by name. If the MissionManager or CompassUnit object is missing, the later calls
        // on these fields throw.
        mission = ((MissionFSM)GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM)));
        hasMate = false;
        compass = GameObject.Find("CompassUnit");
        // A band along the bottom of the screen. With a 768-pixel screen and the defaults of 64
        // and 140, its top is at 768-(64+140) = 564, it is 140 tall, and it spans the screen width
        // less guiXPosition.
        windowRect = new Rect(0, Screen.height - (guiYPosition + windowHeight), Screen.width - guiXPosition, windowHeight);
        playerGo = WolfWalker.singleton.gameObject;
        playerModel = playerGo.transform.Find("Wolf");
        playerWolf = ((Physiology)playerGo.GetComponent(typeof(Physiology)));
        playerAudio = ((AudioSource)playerGo.GetComponent(typeof(AudioSource)));
        playerBoid = ((BoidBase)playerGo.GetComponent(typeof(BoidBase)));
        // npc arrives untyped, so it is coerced and its components are fetched through the
        // UnityScript runtime's dynamic invocation.
        npcGo = (GameObject)RuntimeServices.Coerce(npc, typeof(GameObject));
        npcWolf = (Physiology)(RuntimeServices.Coerce(UnityRuntimeServices.Invoke(npc, "GetComponent", new object[]
        {
            typeof(Physiology)
        }, typeof(MonoBehaviour)), typeof(Physiology)));
        npcAudio = (AudioSource)(RuntimeServices.Coerce(UnityRuntimeServices.Invoke(npc, "GetComponent", new object[]
        {
            typeof(AudioSource)
        }, typeof(MonoBehaviour)), typeof(AudioSource)));
        npcModel = (Transform)(RuntimeServices.Coerce(UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(npc, "transform"), "Find", new object[]
        {
            "Wolf"
        }, typeof(MonoBehaviour)), typeof(Transform)));
        npcBoid = (BoidBase)(npcGo.GetComponent(typeof(BoidBase)));
        state = SocialState.None;
        turn = SocialTurn.Player;
        maxAffiliativeAttempts = 0;
        affiliativeAttempts = 0;
        affiliativeOrder = 0;
        // Affiliative only for a Dispersal wolf of the other sex while mission.GetMaritalStatus()
        // returns false. Any other pack name, a same-sex dispersal wolf, or a true marital status
        // gives the territorial contest.
        if ((npcWolf.packName != "Dispersal") || ((npcWolf.packName == "Dispersal") && (npcWolf.sex == playerWolf.sex) || (mission.GetMaritalStatus())))
        {
            missionType = SocialMissionType.Territorial;
        }
        else
        {
            missionType = SocialMissionType.Affiliative;
        }

        guiSkin.button.fixedHeight = buttonHeight;
        // Unity's legacy CrossFade by default stops only clips in the same layer, so these layers
        // decide which clips can stack. An action cross-fades one clip per layer (for example
        // Ears_pricked, Snarl_only, Bite_only and T1), and higher layers take precedence over
        // lower ones. ClampForever holds each gesture on its last frame, which UpdateAnimation and
        // IsAnimating rely on.
        playerModel.animation["Idle"].wrapMode = WrapMode.Loop;
        playerModel.animation["Gallop"].time = 0.0f;
        playerModel.animation["Gallop"].wrapMode = WrapMode.Loop;
        playerModel.animation["Ears_pricked"].time = 0.0f;
        playerModel.animation["Ears_pricked"].layer = 1;
        playerModel.animation["Ears_pricked"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Ears_pricked"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Ears_back"].time = 0.0f;
        playerModel.animation["Ears_back"].layer = 1;
        playerModel.animation["Ears_back"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Ears_back"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Tail_motion"].time = 0.0f;
        playerModel.animation["Tail_motion"].layer = 1;
        playerModel.animation["Tail_motion"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Tail_motion"].wrapMode = WrapMode.Loop;
        playerModel.animation["Sniff_noses"].time = 0.0f;
        playerModel.animation["Sniff_noses"].layer = 1;
        playerModel.animation["Sniff_noses"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Sniff_noses"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Food_beg"].time = 0.0f;
        playerModel.animation["Food_beg"].layer = 1;
        playerModel.animation["Food_beg"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Food_beg"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Trot"].time = 0.0f;
        playerModel.animation["Trot"].layer = 1;
        playerModel.animation["Trot"].wrapMode = WrapMode.Loop;
        playerModel.animation["Snarl_only"].time = 0.0f;
        playerModel.animation["Snarl_only"].layer = 2;
        playerModel.animation["Snarl_only"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Snarl_only"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Idle_head_down"].time = 0.0f;
        playerModel.animation["Idle_head_down"].layer = 2;
        playerModel.animation["Idle_head_down"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Idle_head_down"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Grin"].time = 0.0f;
        playerModel.animation["Grin"].layer = 2;
        playerModel.animation["Grin"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Grin"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Avert_Gaze"].time = 0.0f;
        playerModel.animation["Avert_Gaze"].layer = 3;
        playerModel.animation["Avert_Gaze"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Avert_Gaze"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Bite_only"].time = 0.0f;
        playerModel.animation["Bite_only"].layer = 3;
        playerModel.animation["Bite_only"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Bite_only"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Crouch_only"].time = 0.0f;
        playerModel.animation["Crouch_only"].layer = 3;
        playerModel.animation["Crouch_only"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Crouch_only"].wrapMode = WrapMode.ClampForever;
        // Crouch plays at three-quarter speed. UpdateAnimation restores 0.75 after the bow pause,
        // so the two values must match.
        playerModel.animation["Crouch_only"].speed = 0.75f;
        playerModel.animation["Lunge_forward_bite"].time = 0.0f;
        playerModel.animation["Lunge_forward_bite"].layer = 3;
        playerModel.animation["Lunge_forward_bite"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Lunge_forward_bite"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["Roll"].time = 0.0f;
        playerModel.animation["Roll"].layer = 3;
        playerModel.animation["Roll"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["Roll"].wrapMode = WrapMode.ClampForever;
        // T1 to T4 share the top layer, so cross-fading one replaces another.
        playerModel.animation["T1"].time = 0.0f;
        playerModel.animation["T1"].layer = 4;
        playerModel.animation["T1"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["T1"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["T2"].time = 0.0f;
        playerModel.animation["T2"].layer = 4;
        playerModel.animation["T2"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["T2"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["T3"].time = 0.0f;
        playerModel.animation["T3"].layer = 4;
        playerModel.animation["T3"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["T3"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["T3.5"].time = 0.0f;
        playerModel.animation["T3.5"].layer = 4;
        playerModel.animation["T3.5"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["T3.5"].wrapMode = WrapMode.ClampForever;
        playerModel.animation["T4"].time = 0.0f;
        playerModel.animation["T4"].layer = 4;
        playerModel.animation["T4"].blendMode = AnimationBlendMode.Blend;
        playerModel.animation["T4"].wrapMode = WrapMode.ClampForever;
        // Mirrors the player setup, except that the NPC's Gallop goes on layer 1 instead of the
        // default layer.
        npcModel.animation["Idle"].wrapMode = WrapMode.Loop;
        npcModel.animation["Gallop"].time = 0.0f;
        npcModel.animation["Gallop"].wrapMode = WrapMode.Loop;
        npcModel.animation["Gallop"].layer = 1;
        npcModel.animation["Ears_pricked"].time = 0.0f;
        npcModel.animation["Ears_pricked"].layer = 1;
        npcModel.animation["Ears_pricked"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Ears_pricked"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Ears_back"].time = 0.0f;
        npcModel.animation["Ears_back"].layer = 1;
        npcModel.animation["Ears_back"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Ears_back"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Tail_motion"].time = 0.0f;
        npcModel.animation["Tail_motion"].layer = 1;
        npcModel.animation["Tail_motion"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Tail_motion"].wrapMode = WrapMode.Loop;
        npcModel.animation["Sniff_noses"].time = 0.0f;
        npcModel.animation["Sniff_noses"].layer = 1;
        npcModel.animation["Sniff_noses"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Sniff_noses"].wrapMode = WrapMode.ClampForever;
        // Crouch_only is configured twice on the NPC. The later block's layer 3 is the value that
        // holds, while the 0.75 speed set here stays.
        npcModel.animation["Crouch_only"].time = 0.0f;
        npcModel.animation["Crouch_only"].layer = 1;
        npcModel.animation["Crouch_only"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Crouch_only"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Crouch_only"].speed = 0.75f;
        npcModel.animation["Food_beg"].time = 0.0f;
        npcModel.animation["Food_beg"].layer = 1;
        npcModel.animation["Food_beg"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Food_beg"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Trot"].time = 0.0f;
        npcModel.animation["Trot"].layer = 1;
        npcModel.animation["Trot"].wrapMode = WrapMode.Loop;
        npcModel.animation["Snarl_only"].time = 0.0f;
        npcModel.animation["Snarl_only"].layer = 2;
        npcModel.animation["Snarl_only"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Snarl_only"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Idle_head_down"].time = 0.0f;
        npcModel.animation["Idle_head_down"].layer = 2;
        npcModel.animation["Idle_head_down"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Idle_head_down"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Grin"].time = 0.0f;
        npcModel.animation["Grin"].layer = 2;
        npcModel.animation["Grin"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Grin"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Avert_Gaze"].time = 0.0f;
        npcModel.animation["Avert_Gaze"].layer = 3;
        npcModel.animation["Avert_Gaze"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Avert_Gaze"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Bite_only"].time = 0.0f;
        npcModel.animation["Bite_only"].layer = 3;
        npcModel.animation["Bite_only"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Bite_only"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Crouch_only"].time = 0.0f;
        npcModel.animation["Crouch_only"].layer = 3;
        npcModel.animation["Crouch_only"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Crouch_only"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Lunge_forward_bite"].time = 0.0f;
        npcModel.animation["Lunge_forward_bite"].layer = 3;
        npcModel.animation["Lunge_forward_bite"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Lunge_forward_bite"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["Roll"].time = 0.0f;
        npcModel.animation["Roll"].layer = 3;
        npcModel.animation["Roll"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["Roll"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["T1"].time = 0.0f;
        npcModel.animation["T1"].layer = 4;
        npcModel.animation["T1"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["T1"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["T2"].time = 0.0f;
        npcModel.animation["T2"].layer = 4;
        npcModel.animation["T2"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["T2"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["T3"].time = 0.0f;
        npcModel.animation["T3"].layer = 4;
        npcModel.animation["T3"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["T3"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["T3.5"].time = 0.0f;
        npcModel.animation["T3.5"].layer = 4;
        npcModel.animation["T3.5"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["T3.5"].wrapMode = WrapMode.ClampForever;
        npcModel.animation["T4"].time = 0.0f;
        npcModel.animation["T4"].layer = 4;
        npcModel.animation["T4"].blendMode = AnimationBlendMode.Blend;
        npcModel.animation["T4"].wrapMode = WrapMode.ClampForever;
    }

    /// <summary>
    /// Rewinds every gesture clip so the next CrossFade starts from the first frame instead of the
    /// held last frame. Each action calls it right after snapping to Idle with StopAll. Idle is not
    /// rewound.
    /// </summary>
    public void ResetPlayerAnimations()
    {
        playerModel.animation["Gallop"].time = 0.0f;
        playerModel.animation["Ears_pricked"].time = 0.0f;
        playerModel.animation["Ears_back"].time = 0.0f;
        playerModel.animation["Tail_motion"].time = 0.0f;
        playerModel.animation["Sniff_noses"].time = 0.0f;
        playerModel.animation["Crouch_only"].time = 0.0f;
        playerModel.animation["Food_beg"].time = 0.0f;
        playerModel.animation["Trot"].time = 0.0f;
        playerModel.animation["Snarl_only"].time = 0.0f;
        playerModel.animation["Idle_head_down"].time = 0.0f;
        playerModel.animation["Grin"].time = 0.0f;
        playerModel.animation["Avert_Gaze"].time = 0.0f;
        playerModel.animation["Bite_only"].time = 0.0f;
        playerModel.animation["Crouch_only"].time = 0.0f;
        playerModel.animation["Lunge_forward_bite"].time = 0.0f;
        playerModel.animation["Roll"].time = 0.0f;
        playerModel.animation["T1"].time = 0.0f;
        playerModel.animation["T2"].time = 0.0f;
        playerModel.animation["T3"].time = 0.0f;
        playerModel.animation["T3.5"].time = 0.0f;
        playerModel.animation["T4"].time = 0.0f;
    }

    /// <summary>
    /// NPC counterpart of ResetPlayerAnimations, with the same clip list.
    /// </summary>
    public void ResetNpcAnimations()
    {
        npcModel.animation["Gallop"].time = 0.0f;
        npcModel.animation["Ears_pricked"].time = 0.0f;
        npcModel.animation["Ears_back"].time = 0.0f;
        npcModel.animation["Tail_motion"].time = 0.0f;
        npcModel.animation["Sniff_noses"].time = 0.0f;
        npcModel.animation["Crouch_only"].time = 0.0f;
        npcModel.animation["Food_beg"].time = 0.0f;
        npcModel.animation["Trot"].time = 0.0f;
        npcModel.animation["Snarl_only"].time = 0.0f;
        npcModel.animation["Idle_head_down"].time = 0.0f;
        npcModel.animation["Grin"].time = 0.0f;
        npcModel.animation["Avert_Gaze"].time = 0.0f;
        npcModel.animation["Bite_only"].time = 0.0f;
        npcModel.animation["Crouch_only"].time = 0.0f;
        npcModel.animation["Lunge_forward_bite"].time = 0.0f;
        npcModel.animation["Roll"].time = 0.0f;
        npcModel.animation["T1"].time = 0.0f;
        npcModel.animation["T2"].time = 0.0f;
        npcModel.animation["T3"].time = 0.0f;
        npcModel.animation["T3.5"].time = 0.0f;
        npcModel.animation["T4"].time = 0.0f;
    }

    /// <summary>
    /// Returns None when the NPC has not acted yet.
    /// </summary>
    public SocialAction GetLastNpcAction()
    {
        SocialAction action = SocialAction.None;
        if (npcActionHistory.Count > 0)
            action = ((SocialAction)(npcActionHistory[checked(npcActionHistory.Count - 1)]));
        return action;
    }

    /// <summary>
    /// Walks back from the newest entry, skipping Neutral, Run, Affiliative and None, and returns
    /// the latest Submissive or Aggressive. It returns None when there is none; on an empty list
    /// the start index is -1 and the loop does not run.
    /// </summary>
    public SocialAction GetLastNpcBehaviorAction()
    {
        SocialAction action = SocialAction.None;
        for (int i = checked(npcActionHistory.Count - 1); i >= 0; i = checked(i - 1))
        {
            action = ((SocialAction)(npcActionHistory[i]));
            if ((action == SocialAction.Submissive) || (action == SocialAction.Aggressive))
                return action;
        }
        return SocialAction.None;
    }

    /// <summary>
    /// Player counterpart of GetLastNpcAction; returns None before the first move.
    /// </summary>
    public SocialAction GetLastPlayerAction()
    {
        SocialAction action = SocialAction.None;
        if (playerActionHistory.Count > 0)
            action = ((SocialAction)(playerActionHistory[checked(playerActionHistory.Count - 1)]));
        return action;
    }

    /// <summary>
    /// Same scan as GetLastNpcBehaviorAction, over the player's history.
    /// </summary>
    public SocialAction GetLastPlayerBehaviorAction()
    {
        SocialAction action = SocialAction.None;
        for (int i = checked(playerActionHistory.Count - 1); i >= 0; i = checked(i - 1))
        {
            action = ((SocialAction)(playerActionHistory[i]));
            if ((action == SocialAction.Submissive) || (action == SocialAction.Aggressive))
                return action;
        }
        return SocialAction.None;
    }

    /// <summary>
    /// Picks wording from npcBehavior, the entry for the current level. While state is Player the
    /// buttons are being drawn, so the NPC's last Submissive or Aggressive move decides; in any
    /// other state the NPC is replying, so the player's last such move decides. A Submissive move
    /// selects the Decline text; anything else, including no such move, selects Incline. Example:
    /// if the player's latest behavior move was a submission and the NPC now attacks, the reply
    /// reads aggressiveOnDecline.
    /// </summary>
    public string GetAggressiveText()
    {
        SocialAction lastNpcBehaviorAction;
        if (state == SocialState.Player)
        {
            lastNpcBehaviorAction = GetLastNpcBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.aggressiveOnDecline;
            }
            else
            {
                return npcBehavior.aggressiveOnIncline;
            }

        }
        else
        {
            lastNpcBehaviorAction = GetLastPlayerBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.aggressiveOnDecline;
            }
            else
            {
                return npcBehavior.aggressiveOnIncline;
            }
        }
    }

    /// <summary>
    /// Same selection rule as GetAggressiveText, for the neutral wording.
    /// </summary>
    public string GetNeutralText()
    {
        SocialAction lastNpcBehaviorAction;
        if (state == SocialState.Player)
        {
            lastNpcBehaviorAction = GetLastNpcBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.neutralOnDecline;
            }
            else
            {
                return npcBehavior.neutralOnIncline;
            }

        }
        else
        {
            lastNpcBehaviorAction = GetLastPlayerBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.neutralOnDecline;
            }
            else
            {
                return npcBehavior.neutralOnIncline;
            }
        }
    }

    /// <summary>
    /// Same selection rule as GetAggressiveText, for the submissive wording.
    /// </summary>
    public string GetSubmissiveText()
    {
        SocialAction lastNpcBehaviorAction;
        if (state == SocialState.Player)
        {
            lastNpcBehaviorAction = GetLastNpcBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.submissiveOnDecline;
            }
            else
            {
                return npcBehavior.submissiveOnIncline;
            }
        }
        else
        {
            lastNpcBehaviorAction = GetLastPlayerBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.submissiveOnDecline;
            }
            else
            {
                return npcBehavior.submissiveOnIncline;
            }
        }
    }

    /// <summary>
    /// Same selection rule as GetAggressiveText, for the run wording. It labels the Run button and
    /// is also the NPC's reply when it runs.
    /// </summary>
    public string GetRunText()
    {
        SocialAction lastNpcBehaviorAction;
        if (state == SocialState.Player)
        {
            lastNpcBehaviorAction = GetLastNpcBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.runOnDecline;
            }
            else
            {
                return npcBehavior.runOnIncline;
            }
        }
        else
        {
            lastNpcBehaviorAction = GetLastPlayerBehaviorAction();
            if (lastNpcBehaviorAction == SocialAction.Submissive)
            {
                return npcBehavior.runOnDecline;
            }
            else
            {
                return npcBehavior.runOnIncline;
            }
        }
    }

    /// <summary>
    /// Text of the real affiliative choice: Incline when the level held or rose at the last change,
    /// Decline when it fell, and entry 4 once the level passes 4. Example: level 5 after 4 gives
    /// behaviorStates[4].affiliativeOnIncline. Besides labelling a button, it is the key
    /// SetNpcBehavior matches playerResults against, so both calls must see the same two levels.
    /// </summary>
    public string GetAffiliativeLevelText()
    {
        if (!(npcBehaviorLevel < npcPreviousBehaviorLevel))
        {
            if (npcBehaviorLevel > 4)
                return behaviorStates[4].affiliativeOnIncline;
            else
                return npcBehavior.affiliativeOnIncline;
        }
        else
        {
            if (npcBehaviorLevel > 4)
                return behaviorStates[4].affiliativeOnDecline;
            else
                return npcBehavior.affiliativeOnDecline;
        }
    }

    /// <summary>
    /// The NPC's affiliative reply, taken from the entry one below the current level, with the same
    /// incline/decline rule and the same cap. Example: after a rise from 2 to 3 it reads
    /// behaviorStates[2].affiliativeOnIncline.
    /// </summary>
    public string GetAffiliativePreviousLevelText()
    {
        if (!(npcBehaviorLevel < npcPreviousBehaviorLevel))
        {
            if (npcBehaviorLevel > 4)
                return behaviorStates[4].affiliativeOnIncline;
            else
                return behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, checked(npcBehaviorLevel - 1))].affiliativeOnIncline;
        }
        else
        {
            if (npcBehaviorLevel > 4)
                return behaviorStates[4].affiliativeOnDecline;
            else
                return behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, checked(npcBehaviorLevel - 1))].affiliativeOnDecline;
        }
    }

    /// <summary>
    /// Decoy text from the wild-card level's entry, with the same incline/decline rule. Its index
    /// is always 1 to 4, as AffiliativeLevelChange draws it.
    /// </summary>
    public string GetAffiliativeWildCardText()
    {
        if (!(npcBehaviorLevel < npcPreviousBehaviorLevel))
        {
            return behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorWildCardLevel)].affiliativeOnIncline;
        }
        else
        {
            return behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorWildCardLevel)].affiliativeOnDecline;
        }
    }

    /// <summary>
    /// Scores how ready the NPC is to fight. deathChance scales from 0.5 at zero health to 1 at
    /// full health; the NPC is less keen away from home (0.75) and keener against the same sex
    /// (1.2). Example: half health (0.75), natural aggressiveness 0.8, away from home (0.75) and
    /// same sex (1.2) give 0.75*0.8*0.75*1.2 = 0.54. The result is stored on npcWolf, where
    /// SetInitialNpcBehavior reads it.
    /// </summary>
    public void CalculateNpcAggressiveness()
    {
        float winChance = npcWolf.health / (playerWolf.health + npcWolf.health);
        float deathChance = Mathf.Lerp(0.5f, 1.0f, npcWolf.health / npcWolf.maxHealth);
        float homeChance = npcWolf.isHome ? 1.0f : 0.75f;
        float sexChance = (npcWolf.sex != playerWolf.sex) ? 1.0f : 1.2f;
        float aggressiveness = deathChance * npcWolf.naturalAggressiveness * homeChance * sexChance;
        // The debug line shows winChance, which takes no part in the product, and leaves out
        // sexChance. Its factors therefore multiply to the shown total only when the sexes differ.
        npcChance = "Win: " + winChance.ToString("0.0#") + " Death: " + deathChance.ToString("0.0#") + " Home: " + homeChance.ToString("0.0#") + " NatAgg: " + npcWolf.naturalAggressiveness.ToString("0.0#") + " = " + aggressiveness.ToString("0.0#") + " chance";
        npcWolf.aggressiveness = aggressiveness;
    }

    /// <summary>
    /// Starts a fresh affiliative level. Allowed wrong choices shrink as the level climbs and as
    /// natural aggressiveness rises: attemptCap 4.5, level 1 and aggressiveness 0.4 give
    /// ceil(3.5*0.6) = ceil(2.1) = 3, while level 4 for the same wolf gives ceil(0.3) = 1. It also
    /// resets the attempt count, reshuffles which button comes first and draws a new wild card.
    /// </summary>
    public void AffiliativeLevelChange()
    {
        maxAffiliativeAttempts = Mathf.CeilToInt((attemptCap - npcBehaviorLevel) * (1 - npcWolf.naturalAggressiveness));
        affiliativeAttempts = 0;
        // Random.value lies in [0,1]. Values up to about 0.5025 give 1, so the real choice is
        // drawn first; values above that give 2. Exactly 0 gives 0, which the GUI treats like 2,
        // with the wild card first.
        affiliativeOrder = Mathf.CeilToInt(UnityEngine.Random.value * 1.99f);
        npcBehaviorWildCardLevel = npcBehaviorLevel;
        // Seeding with the current level forces at least one draw, and the loop redraws until the
        // decoy differs from the level. ceil(value*3)+1 gives 2 to 4, or 1 when the value is
        // exactly 0. Once the level is above 4, the first draw always passes.
        while (npcBehaviorWildCardLevel == npcBehaviorLevel)
            npcBehaviorWildCardLevel = checked(Mathf.CeilToInt(UnityEngine.Random.value * 3.0f) + 1);
        Debug.Log("BehaviorLevel = " + npcBehaviorLevel.ToString());
        Debug.Log("WildCardLevel = " + npcBehaviorWildCardLevel.ToString());
    }

    /// <summary>
    /// Sets the opening level. In the territorial contest, aggressiveness above 0.9 gives level 4,
    /// above 0.65 level 3, from 0.3 level 2, and below that level 1, so the 0.54 example from
    /// CalculateNpcAggressiveness opens at level 2. Courtship always opens at level 1 with fresh
    /// attempt counters.
    /// </summary>
    public void SetInitialNpcBehavior()
    {
        CalculateNpcAggressiveness();
        npcBehaviorLevel = 1;
        npcBehaviorWildCardLevel = 1;
        if (missionType == SocialMissionType.Territorial)
        {
            if (npcWolf.aggressiveness > 0.9f)
            {
                npcBehaviorLevel = 4;
            }
            else if (npcWolf.aggressiveness > 0.65f)
            {
                npcBehaviorLevel = 3;
            }
            else if (npcWolf.aggressiveness >= 0.3f)
            {
                npcBehaviorLevel = 2;
            }
            else
            {
                npcBehaviorLevel = 1;
            }
        }
        else
        {
            AffiliativeLevelChange();
        }
        // Because the previous level equals the current one, the first texts read as Incline and
        // the NPC's first affiliative reply is Neutral.
        npcHeartLevel = npcBehaviorLevel;
        npcPreviousBehaviorLevel = npcBehaviorLevel;
        npcBehavior = behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorLevel)];
    }

    /// <summary>
    /// Passing true hands the mouse to the GUI: it unlocks the cursor, disables the WolfWalker,
    /// hides the compass, moves the camera to CamTarget and hides the 2D cursor. Passing false
    /// reverses the first three steps and re-enables Cursor2D.
    /// </summary>
    public void ToggleGUI(bool flag)
    {
        Screen.lockCursor = !flag;
        RuntimeServices.SetProperty(playerGo.GetComponent(typeof(WolfWalker)), "enabled", !flag);
        compass.SetActiveRecursively(!flag);
        if (flag)
        {
            // Started by name through the camera component, so the string-based StopCoroutine
            // below can stop it; Unity's name-based StopCoroutine reaches only coroutines started
            // by name.
            UnityRuntimeServices.Invoke(playerGo.GetComponent(typeof(WolfCamera)), "StartCoroutine", new object[]
            {
                "MoveCameraToObserver",
                transform.Find("CamTarget").transform
            }, typeof(MonoBehaviour));
            Cursor2D.singleton.enabled = false;
            Cursor2D.singleton.cursor.enabled = false;
        }
        else
        {
            // After the player dies, the camera is left where the observer coroutine put it.
            if (state != SocialState.Dead)
            {
                UnityRuntimeServices.Invoke(playerGo.GetComponent(typeof(WolfCamera)), "StopCoroutine", new object[]
                {
                    "MoveCameraToObserver"
                }, typeof(MonoBehaviour));
                UnityRuntimeServices.Invoke(playerGo.GetComponent(typeof(WolfCamera)), "ResetCamera", new object[0], typeof(MonoBehaviour));
            }
            Cursor2D.singleton.enabled = true;
        }
    }

    /// <summary>
    /// Must be called before StartSocialEncounter, which switches this object off without a null
    /// check.
    /// </summary>
    public void RegisterCollider(GameObject go)
    {
        startColl = go;
    }

    /// <summary>
    /// Puts the player into the arena and begins the encounter; the call is ignored while an
    /// encounter is already running. The player is moved to PlayerPos and rooted before Enter, so
    /// the start position Enter records is the arena one.
    /// </summary>
    public void StartSocialEncounter()
    {
        if (isActive)
            return;
        startColl.active = false;
        playerAudio.Stop();
        UnityRuntimeServices.Invoke(playerGo.GetComponent(typeof(WolfCamera)), "ToggleScentView", new object[]
        {
            false
        }, typeof(MonoBehaviour));
        playerGo.transform.position = transform.Find("PlayerPos").position;
        playerGo.transform.rotation = transform.Find("PlayerPos").rotation;
        playerBoid.GrowRoots();
        ToggleGUI(true);
        mission.RegisterEvent(MissionFSM.Event.SocialWolfStarted);
        Enter();
    }

    /// <summary>
    /// Clears what a previous encounter could have left: the pending choice, both histories and
    /// texts, the home flags and the NPC's opening level. It then starts both models idling and
    /// gives the first turn to the player.
    /// </summary>
    public void Enter()
    {
        UnityRuntimeServices.Invoke(playerGo.GetComponent(typeof(WolfWalker)), "UseHighQualityModel", new object[0], typeof(MonoBehaviour));
        playerBoid.SuspendMovementAnimation(true);
        playerAction = SocialAction.None;
        playerActionHistory = new ArrayList();
        npcActionHistory = new ArrayList();
        playerResults = string.Empty;
        npcChance = string.Empty;
        // Must come before SetInitialNpcBehavior, whose homeChance reads the NPC's flag.
        playerWolf.isHome = isPlayerHome;
        npcWolf.isHome = !isPlayerHome;
        npcBehaviorLevel = 1;
        // Provisional; SetInitialNpcBehavior overwrites both the level and the entry.
        npcBehavior = behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorLevel)];
        SetInitialNpcBehavior();
        // Text shown on the NPC's panel before anyone acts.
        npcResults = npcBehavior.neutralLabel;
        state = SocialState.Player;
        turn = SocialTurn.Player;
        animationLength = 0.0f;
        playerModel.animation.Play("Idle", PlayMode.StopAll);
        npcModel.animation.Play("Idle", PlayMode.StopAll);
        playerStart = playerBoid.transform.position;
        npcStart = npcBoid.transform.position;
        // Tells other windows this one is open; ReturnToWorld clears it.
        WindowManager.otherIsOpen = true;
        isActive = true;
    }

    /// <summary>
    /// Advances the encounter by one frame. A player round runs Player (waiting for input),
    /// FinishAnimate, PlayerAction, Animate, then Check. An NPC round runs Npc, FinishAnimate,
    /// NpcAction, Animate, then Check. The Check coroutines either switch to the other round or
    /// move to Finish or Dead, and both of those start the teardown.
    /// </summary>
    public void Update()
    {
        if (!isActive)
            return;
        if (state == SocialState.Player)
        {
            // Once a choice is made, the poses held from the previous round are released so they
            // can play to their end before the new action starts; FinishAnimate waits for that.
            if (playerAction != SocialAction.None)
            {
                ContinueAnimation();
                state = SocialState.FinishAnimate;
            }
        }
        else if (state == SocialState.PlayerAction)
        {
            // Each action logs itself, moves the NPC level where that applies and starts the
            // player's clips. Run is a coroutine because it waits before finishing.
            switch (playerAction)
            {
                case SocialAction.Run:
                    StartCoroutine(RunAction());
                    break;
                case SocialAction.Aggressive:
                    AggressiveAction();
                    break;
                case SocialAction.Neutral:
                    NeutralAction();
                    break;
                case SocialAction.Submissive:
                    SubmissiveAction();
                    break;
                case SocialAction.Affiliative:
                    AffiliativeAction();
                    break;
            }
            // Clears the choice so it is not replayed and blanks the NPC's line for the new round.
            playerAction = SocialAction.None;
            npcResults = string.Empty;
            animationLength = actionTime;
            state = SocialState.Animate;
        }
        else if (state == SocialState.Npc)
        {
            ContinueAnimation();
            state = SocialState.FinishAnimate;
        }
        else if (state == SocialState.NpcAction)
        {
            NpcAction();
            npcHeartLevel = npcBehaviorLevel;
            animationLength = actionTime;
            state = SocialState.Animate;
        }
        else if (state == SocialState.Animate)
        {
            StartCoroutine(UpdateAnimation());
        }
        else if (state == SocialState.FinishAnimate)
        {
            Debug.DrawRay(npcBoid.transform.position, Vector3.up, Color.red);
            // Stays in this state while any gesture on the acting side's model is still playing.
            if (FinishingAnimation())
            {
                return;
            }
            // Both boids are rooted again before the next action starts.
            npcBoid.GrowRoots();
            playerBoid.GrowRoots();
            if (turn == SocialTurn.Player)
                state = SocialState.PlayerAction;
            else
                state = SocialState.NpcAction;
        }
        else if (state == SocialState.Check)
        {
            if (!statusWaiting)
                CheckStatus();
        }
        else if (state == SocialState.Finish || state == SocialState.Dead)
        {
            StartCoroutine(ReturnToWorld());
        }
    }

    /// <summary>
    /// Window 20 is drawn only during an encounter and only while WindowManager is not locked.
    /// </summary>
    public void OnGUI()
    {
        if (isActive && !WindowManager.isLocked)
        {
            GUI.skin = guiSkin;
            windowRect = GUI.Window(20, windowRect, new GUI.WindowFunction(WindowFunction), string.Empty, "blank_bg");
        }
    }

    /// <summary>
    /// Draws the two panels inside window 20. The left panel holds the player's choices in the
    /// Player state, and otherwise the player's result or the mate-name field. The right panel
    /// shows the NPC's reply and, in courtship, the hearts.
    /// </summary>
    public void WindowFunction(int windowID)
    {

        if (windowID == 20)
        {
            // Nothing to draw between encounters.
            if (state == SocialState.None)
                return;
            int midPoint = checked(Screen.width / 2);
            if (isDebug)
            {
                GUI.TextArea(new Rect(checked(midPoint - 200), 20, 200, 60), playerResults);
                GUI.TextArea(new Rect(midPoint, 20, 200, 60), npcChance);
                GUI.Box(new Rect(checked(midPoint - 200), 80, 200, 180), playerWolf.GetSocialStats());
                GUI.Box(new Rect(midPoint, 80, 200, 180), npcWolf.GetSocialStats() + "\n" + "Level : " + npcBehaviorLevel);
            }
            GUILayout.BeginArea(new Rect(guiXPosition, 0, windowWidth, windowHeight));
            GUILayout.BeginVertical("box");
            // Run and Aggressive are always offered; in courtship, Aggressive makes the NPC run
            // off and ends the encounter. Each button stores its own text in playerResults, which
            // SetNpcBehavior uses to tell the two affiliative buttons apart.
            if (state == SocialState.Player)
            {
                if (GUILayout.Button(GetRunText()))
                {
                    playerResults = GetRunText();
                    playerAction = SocialAction.Run;
                }
                if (GUILayout.Button(GetAggressiveText()))
                {
                    playerResults = GetAggressiveText();
                    playerAction = SocialAction.Aggressive;
                }
                // At level 0 only Run and Aggressive remain.
                if (npcBehaviorLevel > 0)
                {
                    if (missionType == SocialMissionType.Territorial)
                    {
                        if (GUILayout.Button(GetNeutralText()))
                        {
                            playerResults = GetNeutralText();
                            playerAction = SocialAction.Neutral;
                        }
                        if (GUILayout.Button(GetSubmissiveText()))
                        {
                            playerResults = GetSubmissiveText();
                            playerAction = SocialAction.Submissive;
                        }
                    }
                    else
                    {
                        // The real choice and the decoy are drawn in the order
                        // AffiliativeLevelChange shuffled. Both set the same action, and if their
                        // texts are equal, SetNpcBehavior counts either one as the real choice.
                        if (affiliativeOrder == 1)
                        {
                            if (GUILayout.Button(GetAffiliativeLevelText()))
                            {
                                playerResults = GetAffiliativeLevelText();
                                playerAction = SocialAction.Affiliative;
                            }
                            if (GUILayout.Button(GetAffiliativeWildCardText()))
                            {
                                playerResults = GetAffiliativeWildCardText();
                                playerAction = SocialAction.Affiliative;
                            }
                        }
                        else
                        {
                            if (GUILayout.Button(GetAffiliativeWildCardText()))
                            {
                                playerResults = GetAffiliativeWildCardText();
                                playerAction = SocialAction.Affiliative;
                            }
                            if (GUILayout.Button(GetAffiliativeLevelText()))
                            {
                                playerResults = GetAffiliativeLevelText();
                                playerAction = SocialAction.Affiliative;
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside the player's turn, the left panel echoes the player's choice or, once
                // the NPC has accepted, asks for the mate's name.
                if (!hasMate)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(playerResults);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.Space(5);
                }
                else
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Mate Name:");
                    GUILayout.Space(10);
                    GUI.SetNextControlName("NameText");
                    // Input is capped at 8 characters.
                    mateName = GUILayout.TextField(mateName, 8, GUILayout.Width(90));
                    if (focus)
                        focus = false;
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.Space(10);
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    // The name is filtered and written to the NPC. Only a name the filter leaves
                    // unchanged closes the encounter; otherwise the field is replaced with the
                    // filtered form, and a later click is checked the same way.
                    if (GUILayout.Button("Leave Arena"))
                    {
                        npcWolf.creatureName = Lexicon.FilteredName(mateName);
                        if (mateName == npcWolf.creatureName)
                            state = SocialState.Finish;
                        else
                            mateName = npcWolf.creatureName;
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                }
            }
            GUILayout.EndVertical();
            GUILayout.EndArea();
            if (!(state == SocialState.Npc))
            {
                GUILayout.BeginArea(new Rect(checked(Screen.width - (guiXPosition + windowWidth)), 0, windowWidth, windowHeight));
                GUILayout.BeginVertical("box");
                if (missionType == SocialMissionType.Affiliative)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    checked
                    {
                        // Draws one heart fewer than npcHeartLevel: level 1 shows none, level 3
                        // shows two, and level 6, where the NPC accepts, shows five. After a
                        // rejection the level is 0 and nothing is drawn.
                        for (int i = 0; i < (npcHeartLevel - 1); i++)
                        {
                            GUILayout.Box(string.Empty, "heart");
                        }
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.Space(5);
                }
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label(npcResults);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(5);
                GUILayout.EndVertical();
                GUILayout.EndArea();
            }
        }
    }

    /// <summary>
    /// Steps the acting side's animation for one frame while state is Animate. It freezes held
    /// gestures at set fractions of their length, moves the boid for the lunge, bite, sniff and
    /// food-beg approaches, and counts what is still playing. Once nothing counts and
    /// animationLength has run out, it moves to Check. It yields only for the 2-second bow pause.
    /// </summary>
    public IEnumerator UpdateAnimation()
    {
        // During the bow pause every new call does nothing, so the countdown is paused as well.
        if (!isAnimationWaiting)
        {
            Animation currentAnim = null;
            if (turn == SocialTurn.Player)
                currentAnim = playerModel.animation;
            else
                currentAnim = npcModel.animation;
            if (doFullAnim)
            {
                int playingAnim;
                playingAnim = 0;
                // Counts down from actionTime. Both this countdown and the playing count must run
                // out before the turn ends.
                animationLength -= Time.deltaTime;
                checked
                {
                    IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(currentAnim);
                    while (enumerator.MoveNext())
                    {
                        UnityEngine.AnimationState anim = ((UnityEngine.AnimationState)(RuntimeServices.Coerce(enumerator.Current, typeof(UnityEngine.AnimationState))));
                        // normalizedTime is read before any freeze, for the lunge offset below.
                        float animationTime = anim.normalizedTime;
                        UnityRuntimeServices.Update(enumerator, anim);
                        // Held poses stop at a fraction of their length by setting speed to 0:
                        // Avert_Gaze at two thirds (2 s of a 3 s clip), the ears, roll and crouch
                        // at half, and the T clips at two fifths. A stopped clip no longer counts
                        // as playing, so the turn can end on the held pose; ContinueAnimation
                        // later restores speed 1.
                        if (anim.name == "Avert_Gaze")
                        {
                            if (anim.time >= (anim.length * (2.0f / 3.0f)))
                            {
                                anim.speed = 0;
                                UnityRuntimeServices.Update(enumerator, anim);
                            }
                        }
                        else if ((anim.name == "Ears_pricked") || (anim.name == "Ears_back") || ((anim.name == "Crouch_only") && (!isBowPlaying)) || (anim.name == "Roll"))
                        {
                            if (anim.time >= (anim.length * 0.5f))
                            {
                                anim.speed = 0;
                                UnityRuntimeServices.Update(enumerator, anim);
                            }
                        }
                        else if ((anim.name == "T1") || (anim.name == "T2") || (anim.name == "T3") || (anim.name == "T3.5") || (anim.name == "T4"))
                        {
                            if (anim.time >= (anim.length * (2.0f / 5.0f)))
                            {
                                anim.speed = 0;
                                UnityRuntimeServices.Update(enumerator, anim);
                            }
                        }
                        else if (anim.name == "Lunge_forward_bite")
                        {
                            if (turn == SocialTurn.Player)
                            {
                                playerBoid.transform.position = playerStart + playerBoid.transform.TransformDirection(Vector3.forward) * animationTime * 1.1f;
                            }
                            else
                            {
                                npcBoid.transform.position = npcStart + npcBoid.transform.TransformDirection(Vector3.forward) * animationTime * 1.1f;
                            }
                        }
                        else if ((anim.name == "Grin") && (isBowFirstTime) && (anim.time >= (anim.length / 3.0f)))
                        {
                            anim.speed = 0;
                            UnityRuntimeServices.Update(enumerator, anim);
                            currentAnim["Crouch_only"].speed = 0;
                            currentAnim["Grin"].speed = 0;
                            isAnimationWaiting = true;
                            yield return new WaitForSeconds(2);
                            isAnimationWaiting = false;
                            currentAnim["Crouch_only"].speed = 0.75f;
                            currentAnim["Grin"].speed = 1;
                            isBowFirstTime = false;
                        }
                        // Looping locomotion clips never count. A gesture counts only if it is
                        // still running and not frozen.
                        if ((anim.name != "Idle") && (anim.name != "Gallop") && (anim.name != "Tail_motion") && (anim.name != "Trot"))
                        {
                            if (IsAnimating(currentAnim, anim.name))
                            {
                                if (anim.speed > 0)
                                    playingAnim = playingAnim + 1;
                            }
                        }
                    }

                    // Special cases
                    if (isBitePlaying)
                    {
                        Vector3 myMove = new Vector3(0, 0, 0);
                        Vector3 theirMove = new Vector3(0, 0, 0);
                        float distanceMoved = 0;
                        if (currentAnim.IsPlaying("Gallop"))
                        {
                            if (turn == SocialTurn.Player)
                            {
                                if (!isBiteReverse)
                                {
                                    myMove = bitePosition + (playerBoid.transform.TransformDirection(Vector3.forward) * Time.deltaTime * 2.5f);
                                    distanceMoved = Vector3.Distance(npcStart, myMove);
                                    playerBoid.transform.position = myMove;
                                    bitePosition = playerBoid.transform.position;
                                    if (distanceMoved < 1.8f)
                                    {
                                        playerBoid.transform.position = myMove;
                                        // Snapping to Idle with StopAll stops Gallop, so from the
                                        // next frame the lunge branch below holds the boid in
                                        // place.
                                        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        playerModel.animation.CrossFade("Lunge_forward_bite");
                                    }
                                }
                                else
                                {
                                    myMove = bitePosition + (playerBoid.transform.TransformDirection(-Vector3.forward) * Time.deltaTime * 2.5f);
                                    distanceMoved = Vector3.Distance(npcStart, myMove);
                                    playerBoid.transform.position = myMove;
                                    bitePosition = playerBoid.transform.position;
                                    // Beyond 2.51 units the bite is over: the wolf returns to
                                    // Idle, the forward gallop speed is restored and the flag is
                                    // cleared, so the bite stops counting.
                                    if (distanceMoved > 2.51f)
                                    {
                                        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        playerModel.animation["Gallop"].speed = 1;
                                        isBitePlaying = false;
                                    }
                                }
                            }
                            else
                            {
                                if (!isBiteReverse)
                                {
                                    theirMove = bitePosition + (npcBoid.transform.TransformDirection(Vector3.forward) * Time.deltaTime * 2.5f);
                                    distanceMoved = Vector3.Distance(playerGo.transform.position, theirMove);
                                    npcBoid.transform.position = theirMove;
                                    bitePosition = npcBoid.transform.position;
                                    if (distanceMoved < 1.8f)
                                    {
                                        npcBoid.transform.position = theirMove;
                                        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        npcModel.animation.CrossFade("Lunge_forward_bite");
                                    }
                                }
                                else
                                {
                                    theirMove = bitePosition + (npcBoid.transform.TransformDirection(-Vector3.forward) * Time.deltaTime * 2.5f);
                                    distanceMoved = Vector3.Distance(playerGo.transform.position, theirMove);
                                    npcBoid.transform.position = theirMove;
                                    bitePosition = npcBoid.transform.position;
                                    if (distanceMoved > 2.51f)
                                    {
                                        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        npcModel.animation["Gallop"].speed = 1;
                                        isBitePlaying = false;
                                    }
                                }
                            }
                        }
                        else if (IsAnimating(currentAnim, "Lunge_forward_bite"))
                        {
                            if (turn == SocialTurn.Player)
                                playerBoid.transform.position = bitePosition;
                            else
                                npcBoid.transform.position = bitePosition;
                        }
                        else
                        {
                            if (turn == SocialTurn.Player)
                            {
                                playerBoid.transform.position = bitePosition;
                                playerModel.animation["Gallop"].speed = -1;
                                playerModel.animation.CrossFade("Gallop");
                                isBiteReverse = true;
                            }
                            else
                            {
                                npcBoid.transform.position = bitePosition;
                                npcModel.animation["Gallop"].speed = -1;
                                npcModel.animation.CrossFade("Gallop");
                                isBiteReverse = true;
                            }
                        }
                        // Counted as playing for as long as the bite runs, so the turn waits for
                        // the retreat.
                        if (isBitePlaying)
                            playingAnim = playingAnim + 1;
                    }

                    // Sniffing follows the bite pattern with a trot at 1 unit per second, measured
                    // against the other boid's current position. It stops inside sniffDistance and
                    // retreats until past 2.51.
                    if (isSniffPlaying == true)
                    {
                        Vector3 myMove = new Vector3(0, 0, 0);
                        Vector3 theirMove = new Vector3(0, 0, 0);
                        float distanceMoved = 0;
                        if (currentAnim.IsPlaying("Trot"))
                        {
                            if (turn == SocialTurn.Player)
                            {
                                if (!isSniffReverse)
                                {
                                    myMove = sniffPosition + (playerBoid.transform.TransformDirection(Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(npcBoid.transform.position, myMove);
                                    playerBoid.transform.position = myMove;
                                    sniffPosition = playerBoid.transform.position;
                                    if (distanceMoved < sniffDistance)
                                    {
                                        playerBoid.transform.position = myMove;
                                        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        playerModel.animation.CrossFade("Sniff_noses");
                                    }
                                }
                                else
                                {
                                    myMove = sniffPosition + (playerBoid.transform.TransformDirection(-Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(npcBoid.transform.position, myMove);
                                    playerBoid.transform.position = myMove;
                                    sniffPosition = playerBoid.transform.position;
                                    if (distanceMoved > 2.51f)
                                    {
                                        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        playerModel.animation["Trot"].speed = 1;
                                        isSniffPlaying = false;
                                    }
                                }
                            }
                            else
                            {
                                if (!isSniffReverse)
                                {
                                    theirMove = sniffPosition + (npcBoid.transform.TransformDirection(Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(playerBoid.transform.position, theirMove);
                                    npcBoid.transform.position = theirMove;
                                    sniffPosition = npcBoid.transform.position;
                                    if (distanceMoved < sniffDistance)
                                    {
                                        npcBoid.transform.position = theirMove;
                                        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        npcModel.animation.CrossFade("Sniff_noses");
                                    }
                                }
                                else
                                {
                                    theirMove = sniffPosition + (npcBoid.transform.TransformDirection(-Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(playerBoid.transform.position, theirMove);
                                    npcBoid.transform.position = theirMove;
                                    sniffPosition = npcBoid.transform.position;
                                    if (distanceMoved > 2.51f)
                                    {
                                        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        npcModel.animation["Trot"].speed = 1;
                                        isSniffPlaying = false;
                                    }
                                }
                            }
                        }
                        else if (IsAnimating(currentAnim, "Sniff_noses"))
                        {
                            if (turn == SocialTurn.Player)
                                playerBoid.transform.position = sniffPosition;
                            else
                                npcBoid.transform.position = sniffPosition;
                        }
                        else
                        {
                            if (turn == SocialTurn.Player)
                            {
                                playerBoid.transform.position = sniffPosition;
                                playerModel.animation["Trot"].speed = -1;
                                playerModel.animation.CrossFade("Trot");
                                isSniffReverse = true;
                            }
                            else
                            {
                                npcBoid.transform.position = sniffPosition;
                                npcModel.animation["Trot"].speed = -1;
                                npcModel.animation.CrossFade("Trot");
                                isSniffReverse = true;
                            }
                        }
                        if (isSniffPlaying)
                            playingAnim = playingAnim + 1;
                    }

                    // Food begging repeats the sniff pattern with a fixed stop distance of 1.5 and
                    // the Food_beg clip.
                    if (isFoodBegPlaying == true)
                    {
                        Vector3 myMove = new Vector3(0, 0, 0);
                        Vector3 theirMove = new Vector3(0, 0, 0);
                        float distanceMoved = 0;
                        if (currentAnim.IsPlaying("Trot"))
                        {
                            if (turn == SocialTurn.Player)
                            {
                                if (!isFoodBegReverse)
                                {
                                    myMove = foodBegPosition + (playerBoid.transform.TransformDirection(Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(npcBoid.transform.position, myMove);
                                    playerBoid.transform.position = myMove;
                                    foodBegPosition = playerBoid.transform.position;
                                    if (distanceMoved < 1.5f)
                                    {
                                        playerBoid.transform.position = myMove;
                                        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        playerModel.animation.CrossFade("Food_beg");
                                    }
                                }
                                else
                                {
                                    myMove = foodBegPosition + (playerBoid.transform.TransformDirection(-Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(npcBoid.transform.position, myMove);
                                    playerBoid.transform.position = myMove;
                                    foodBegPosition = playerBoid.transform.position;
                                    if (distanceMoved > 2.51f)
                                    {
                                        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        playerModel.animation["Trot"].speed = 1;
                                        isFoodBegPlaying = false;
                                    }
                                }
                            }
                            else
                            {
                                if (!isFoodBegReverse)
                                {
                                    theirMove = foodBegPosition + (npcBoid.transform.TransformDirection(Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(playerBoid.transform.position, theirMove);
                                    npcBoid.transform.position = theirMove;
                                    foodBegPosition = npcBoid.transform.position;
                                    if (distanceMoved < 1.5f)
                                    {
                                        npcBoid.transform.position = theirMove;
                                        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        npcModel.animation.CrossFade("Food_beg");
                                    }
                                }
                                else
                                {
                                    theirMove = foodBegPosition + (npcBoid.transform.TransformDirection(-Vector3.forward) * Time.deltaTime);
                                    distanceMoved = Vector3.Distance(playerBoid.transform.position, theirMove);
                                    npcBoid.transform.position = theirMove;
                                    foodBegPosition = npcBoid.transform.position;
                                    if (distanceMoved > 2.51f)
                                    {
                                        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                                        npcModel.animation["Trot"].speed = 1;
                                        isFoodBegPlaying = false;
                                    }
                                }
                            }
                        }
                        else if (IsAnimating(currentAnim, "Food_beg"))
                        {
                            if (turn == SocialTurn.Player)
                                playerBoid.transform.position = foodBegPosition;
                            else
                                npcBoid.transform.position = foodBegPosition;
                        }
                        else
                        {
                            if (turn == SocialTurn.Player)
                            {
                                playerBoid.transform.position = foodBegPosition;
                                playerModel.animation["Trot"].speed = -1;
                                playerModel.animation.CrossFade("Trot");
                                isFoodBegReverse = true;
                            }
                            else
                            {
                                npcBoid.transform.position = foodBegPosition;
                                npcModel.animation["Trot"].speed = -1;
                                npcModel.animation.CrossFade("Trot");
                                isFoodBegReverse = true;
                            }
                        }
                        if (isFoodBegPlaying)
                            playingAnim = playingAnim + 1;
                    }

                    // Example with actionTime 2: a 1.5 s gesture that freezes at half stops
                    // counting after 0.75 s, but the phase still lasts until the 2 s countdown
                    // runs out.
                    if ((playingAnim <= 0) && (animationLength < 0))
                    {
                        state = SocialState.Check;
                        yield break;
                    }
                }
            }
            else
            {
                // Without full animation, the action resolves at once.
                state = SocialState.Check;
                yield break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Sets every clip on the acting side's model back to speed 1. This releases the frozen poses
    /// so FinishingAnimation can wait for them to reach their end, and it also turns a reversed
    /// gallop or trot forward again.
    /// </summary>
    public void ContinueAnimation()
    {
        Animation currentAnim = null;
        if (turn == SocialTurn.Player)
            currentAnim = playerModel.animation;
        else
            currentAnim = npcModel.animation;
        IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(currentAnim);
        while (enumerator.MoveNext())
        {
            UnityEngine.AnimationState anim = ((UnityEngine.AnimationState)(RuntimeServices.Coerce(enumerator.Current, typeof(UnityEngine.AnimationState))));
            anim.speed = 1;
            UnityRuntimeServices.Update(enumerator, anim);
        }
    }

    // A ClampForever state holds its last frame and, as in Unity, stays playing for ever: past its end it is done.
    private bool IsAnimating(Animation currentAnim, string name)
    {
        return currentAnim.IsPlaying(name) && (currentAnim[name].wrapMode != WrapMode.ClampForever || currentAnim[name].time < currentAnim[name].length);
    }

    /// <summary>
    /// True while any clip other than Idle, Gallop and Tail_motion is still animating on the acting
    /// side. Trot is not excluded, so a running trot also keeps it true. On the NPC's turn a
    /// missing NPC model gives false, which lets ReturnToWorld continue after the NPC has gone.
    /// </summary>
    public bool FinishingAnimation()
    {
        Animation currentAnim = null;
        if (turn == SocialTurn.Player)
            currentAnim = playerModel.animation;
        else if (npcModel)
            currentAnim = npcModel.animation;
        if ((doFullAnim) && (currentAnim))
        {
            foreach (UnityEngine.AnimationState anim in currentAnim)
            {
                if ((anim.name != "Idle") && (anim.name != "Gallop") && (anim.name != "Tail_motion") && (IsAnimating(currentAnim, anim.name)))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ends or continues a territorial round, checking in this order: player dead, player ran, NPC
    /// dead, NPC ran; otherwise the turn passes. Health is compared with exactly 0.
    /// </summary>
    public IEnumerator CheckTerritorialStatus()
    {
        if (playerWolf.health == 0)
        {
            playerResults = "You died";
            state = SocialState.Dead;
            // The 4-second wait delays only this coroutine; the Dead state already starts
            // ReturnToWorld on the next frame.
            yield return new WaitForSeconds(4);
        }
        else
        {
            if (GetLastPlayerAction() == SocialAction.Run)
            {
                state = SocialState.Finish;
            }
            else
            {
                if (npcWolf.health == 0)
                {
                    npcResults = "You killed the stranger";
                    strangerIsDead = true;
                    // Keeps the kill message up for 4 seconds before Finish.
                    yield return new WaitForSeconds(4);
                    state = SocialState.Finish;
                }
                else
                {
                    // Before the NPC leaves the scene, the mission is told the NPC submitted if
                    // its last behavior move was Submissive, and otherwise that it ran.
                    if (GetLastNpcAction() == SocialAction.Run)
                    {
                        statusWaiting = true;
                        if (GetLastNpcBehaviorAction() == SocialAction.Submissive)
                        {
                            mission.RegisterEvent(MissionFSM.Event.SocialWolfSubmitted);
                        }
                        else
                        {
                            mission.RegisterEvent(MissionFSM.Event.SocialWolfRan);
                        }

                        yield return new WaitForSeconds(3);
                        npcResults = "The wolf ran away";
                        npcBoid.UpRoot();
                        npcWolf.SendMessage("ExitScene");
                        // Waits until npcWolf tests false, as a destroyed Unity object does,
                        // before reporting the result.
                        while (npcWolf)
                        {
                            yield return null;
                        }

                        // The player's own home flag picks the closing text.
                        if (playerWolf.isHome)
                        {
                            //character has defended home - normal
                            playerResults = "You defended your home";
                        }
                        else
                        {
                            //character has defended someone elses territory - harder
                            playerResults = "You dominated this wolf";
                        }

                        statusWaiting = false;
                        state = SocialState.Finish;
                    }
                    else
                    {
                        // No ending, so the turn passes to the other side.
                        if (turn == SocialTurn.Player)
                        {
                            state = SocialState.Npc;
                            turn = SocialTurn.Npc;
                        }
                        else
                        {
                            state = SocialState.Player;
                            turn = SocialTurn.Player;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends or continues a courtship round. Acceptance needs a heart level above 5 and is checked
    /// only after the NPC's reply. Rejection comes when the NPC's last move was a run or the level
    /// has fallen to 0, and that can happen on the player's own turn.
    /// </summary>
    public IEnumerator CheckAffiliativeStatus()
    {
        // State stays Check with statusWaiting false, so this restarts each frame with the same
        // result, and the name field stays up until Leave Arena sets Finish.
        if ((npcHeartLevel > 5) && (turn != SocialTurn.Player))
        {
            npcResults = "This wolf becomes your mate";
            focus = true;
            hasMate = true;
            yield break; 
        }
        if ((GetLastNpcAction() == SocialAction.Run) || (npcBehaviorLevel == 0))
        {
            statusWaiting = true;
            npcGo.audio.volume = heartVolume;
            npcGo.audio.PlayOneShot(loseHeartSound);
            // With 0 hearts the row draws nothing while the NPC leaves.
            npcHeartLevel = 0;
            yield return new WaitForSeconds(3);
            npcResults = "The wolf rejected you as a mate";
            npcBoid.UpRoot();
            npcWolf.SendMessage("ExitScene");
            while (npcWolf)
            {
                yield return null;
            }
            statusWaiting = false;
            hasMate = false;
            state = SocialState.Finish;
            yield break;
        }
        if (turn == SocialTurn.Player)
        {
            state = SocialState.Npc;
            turn = SocialTurn.Npc;
        }
        else
        {
            state = SocialState.Player;
            turn = SocialTurn.Player;
        }
    }

    /// <summary>
    /// Update starts this from the Check state for the mode Init chose.
    /// </summary>
    public void CheckStatus()
    {
        if (missionType == SocialMissionType.Territorial)
        {
            StartCoroutine(CheckTerritorialStatus());
        }
        else
        {
            StartCoroutine(CheckAffiliativeStatus());
        }
    }

    /// <summary>
    /// Tears the encounter down. It lets the player's and then the NPC's held poses play out and
    /// returns input and camera. If the player died, it sends the opponent away; otherwise it
    /// restores the player's movement and, after a mating, passes the NPC to WolfWalker and
    /// destroys its object. It ends by notifying the parent and clearing the state.
    /// </summary>
    public IEnumerator ReturnToWorld()
    {
        // Done first, so Update stops starting new teardowns on later frames.
        isActive = false;
        if (hasMate)
        {
            playerGo.audio.volume = mateVolume;
            playerGo.audio.PlayOneShot(mateSound);
        }
        // turn is switched so that ContinueAnimation and FinishingAnimation act on the player's
        // model, and below on the NPC's.
        if (state != SocialState.Dead)
        {
            turn = SocialTurn.Player;
            ContinueAnimation();

            while (FinishingAnimation()) yield return null;
        }
        // Skipped when the NPC is gone or was killed.
        if ((npcWolf) && (!strangerIsDead))
        {
            turn = SocialTurn.Npc;
            ContinueAnimation();

            while (FinishingAnimation()) yield return null;
        }
        ToggleGUI(false);
        // A dead player's opponent leaves, and the wait holds the teardown until it is destroyed.
        // The player's movement is not restored on this path.
        if (state == SocialState.Dead)
        {
            npcBoid.UpRoot();
            npcWolf.SendMessage("ExitScene");
            statusWaiting = true;
            while (npcWolf)
            {
                yield return null;
            }
            statusWaiting = false;
        }
        else
        {
            // Reports the meeting upward, gives movement back to the player, and calls
            // UseLowQualityModel, the counterpart of Enter's UseHighQualityModel.
            SendMessageUpwards("IncrementNPCsMet", SendMessageOptions.DontRequireReceiver);
            playerBoid.SuspendMovementAnimation(false);
            playerBoid.IgnoreGaitStop(false);
            playerBoid.UpRoot();
            playerModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
            ResetPlayerAnimations();
            UnityRuntimeServices.Invoke(playerGo.GetComponent(typeof(WolfWalker)), "UseLowQualityModel", new object[0], typeof(MonoBehaviour));
            if (hasMate)
            {
                // The NPC becomes the mate only if WolfWalker has none; its object is destroyed
                // either way.
                if (!WolfWalker.singleton.mate)
                    WolfWalker.singleton.SetMate(npcWolf);
                GameObject.Destroy(npcGo);
                mission.RegisterEvent(MissionFSM.Event.SocialMateAdded);
            }
            mission.RegisterEvent(MissionFSM.Event.SocialWolfEnded);
        }
        // The parent is always notified and the state reset; state None blanks the window.
        SendMessageUpwards("EndEncounter", true, SendMessageOptions.DontRequireReceiver);
        state = SocialState.None;
        WindowManager.otherIsOpen = false;
        yield break;
    }

    /// <summary>
    /// The player leaves. The history entry is added at once, so CheckTerritorialStatus sees Run,
    /// and the result text is set only above level 1. The boid is released and the player's
    /// Physiology gets ExitScene; after 3 seconds the state is forced to Finish.
    /// </summary>
    public IEnumerator RunAction()
    {
        if (!isRunning)
        {
            isRunning = true;
            SocialAction action = SocialAction.Run;
            playerActionHistory.Add(action);
            if (npcBehaviorLevel > 1)
            {
                if (missionType == SocialMissionType.Territorial)
                {
                    if (playerWolf.isHome)
                        playerResults = "You submitted to the stranger";
                    else
                        playerResults = "You left\n" + npcWolf.creatureName + "'s\nterritory";
                }
                else
                    playerResults = "You avoided this dispersal wolf";
            }
            playerBoid.UpRoot();
            playerBoid.SuspendMovementAnimation(false);
            playerBoid.IgnoreGaitStop(false);
            playerBoid.SetBoidDisabled(false);
            playerWolf.SendMessage("ExitScene");
            yield return new WaitForSeconds(3);
            state = SocialState.Finish;
            isRunning = false;
            playerWolf.SendMessage("NullState");
        }
        yield break;
    }

    /// <summary>
    /// The player's territorial threat; at level 0 it only sets the approach text. Otherwise, a
    /// level of 3 or 4 before the raise lets the player hurt the NPC, then the level rises by one
    /// up to 4. Example: AttackForce 10 with damageModifierLv4 2 against DefenseForce 12 deals 8;
    /// against 25 the result is negative and clipped to 0.
    /// </summary>
    public void AggressiveTerritorialAction()
    {
        if (npcBehaviorLevel == 0)
        {
            playerResults = "You approach the unknown wolf";
        }
        else
        {
            if (npcBehaviorLevel > 2)
            {
                float damage = playerWolf.AttackForce() * damageModifierLv4 - npcWolf.DefenseForce();
                if (damage < 0)
                    damage = 0;
                npcWolf.Damage(damage);
            }
            SocialAction action = SocialAction.Aggressive;
            playerActionHistory.Add(action);
            // SetNpcBehavior runs before the animation switch, so the clip set follows the raised
            // level. From level 1 the player shows level 2's pricked ears and T2, from level 2 the
            // snarl and growl, and from 3 or 4 the gallop bite.
            SetNpcBehavior(action);

            playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
            ResetPlayerAnimations();

            MonoBehaviour.print("stranger is a level " + npcBehaviorLevel);

            switch (npcBehaviorLevel)
            {
                case 1:
                    playerModel.animation.CrossFade("T3");
                    break;

                case 2:
                    playerModel.animation.CrossFade("Ears_pricked");
                    playerModel.animation.CrossFade("T2");
                    break;

                case 3:
                    playerModel.animation.CrossFade("Ears_pricked");
                    playerModel.animation.CrossFade("Snarl_only");
                    playerModel.animation.CrossFade("Bite_only");
                    playerModel.animation.CrossFade("T1");
                    if (growlSound != null)
                        playerAudio.PlayOneShot(growlSound);
                    break;

                case 4:
                    playerModel.animation.CrossFade("Gallop");
                    isBitePlaying = true;
                    isBiteReverse = false;
                    bitePosition = playerBoid.transform.position;
                    if (biteSound != null)
                        playerAudio.PlayOneShot(biteSound);
                    break;
            }
        }
    }

    /// <summary>
    /// In courtship, aggression drives the NPC off: it logs a run, which CheckAffiliativeStatus
    /// turns into a rejection in the same round. The rewind here applies to the player's clips.
    /// </summary>
    public void AggressiveAffiliativeAction()
    {
        npcModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
        ResetPlayerAnimations();
        npcActionHistory.Add(SocialAction.Run);
        npcResults = GetRunText();
    }

    public void AggressiveAction()
    {
        if (missionType == SocialMissionType.Territorial)
            AggressiveTerritorialAction();
        else
            AggressiveAffiliativeAction();
    }

    /// <summary>
    /// Neutral only logs the move and returns the player to Idle. The NPC's answer depends on how
    /// many neutral moves the history holds.
    /// </summary>
    public void NeutralAction()
    {
        SocialAction action = SocialAction.Neutral;
        playerActionHistory.Add(action);
        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
        ResetPlayerAnimations();
    }

    /// <summary>
    /// Lowers the NPC level by one, not below 1, while the clip set follows the level before the
    /// change: at level 1 the player averts its gaze, level 2 adds head down and ears back, level 3
    /// a crouch with T4, and level 4 a roll.
    /// </summary>
    public void SubmissiveAction()
    {
        checked
        {
            int tempOldLevel = npcBehaviorLevel;
            SocialAction action = SocialAction.Submissive;
            playerActionHistory.Add(action);
            SetNpcBehavior(action);
            playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
            ResetPlayerAnimations();

            switch (tempOldLevel)
            {
                case 1:
                    playerModel.animation.CrossFade("Avert_Gaze");
                    playerModel.animation.CrossFade("T3.5");
                    if (whineSound != null)
                        playerAudio.PlayOneShot(whineSound);
                    break;

                case 2:
                    playerModel.animation.CrossFade("Avert_Gaze");
                    playerModel.animation.CrossFade("Idle_head_down");
                    playerModel.animation.CrossFade("Ears_back");
                    playerModel.animation.CrossFade("T3.5");
                    if (whineSound != null)
                        playerAudio.PlayOneShot(whineSound);
                    break;

                case 3:
                    playerModel.animation.CrossFade("Avert_Gaze");
                    playerModel.animation.CrossFade("Idle_head_down");
                    playerModel.animation.CrossFade("Ears_back");
                    playerModel.animation.CrossFade("Crouch_only");
                    playerModel.animation.CrossFade("T4");
                    if (whineSound != null)
                        playerAudio.PlayOneShot(whineSound);
                    break;

                case 4:
                    playerModel.animation.CrossFade("Roll");
                    playerModel.animation.CrossFade("T4");
                    if (whineSound != null)
                        playerAudio.PlayOneShot(whineSound);
                    break;
            }
        }
    }

    /// <summary>
    /// The attempt count goes up before SetNpcBehavior compares it against maxAffiliativeAttempts.
    /// The clip set follows the level after the change: level 2 wags the tail, 3 trots in to sniff,
    /// 4 bows with a grin, 5 or more trots in to beg for food, and level 1 plays nothing.
    /// </summary>
    public void AffiliativeAction()
    {
        SocialAction action = SocialAction.Affiliative;
        playerActionHistory.Add(action);
        checked
        {
            affiliativeAttempts++;
        }
        SetNpcBehavior(action);
        playerModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
        ResetPlayerAnimations();

        checked
        {
            int level = npcBehaviorLevel - 1;
            if (level > 4)
                level = 4;
            switch (level)
            {
                case 1:
                    playerModel.animation.CrossFade("Tail_motion");
                    break;

                case 2:
                    playerModel.animation.CrossFade("Trot");
                    isSniffPlaying = true;
                    isSniffReverse = false;
                    sniffPosition = playerBoid.transform.position;
                    if (sniffNosesSound != null)
                        playerAudio.PlayOneShot(sniffNosesSound);
                    break;

                case 3:
                    playerModel.animation.CrossFade("Crouch_only");
                    playerModel.animation.CrossFade("Grin");
                    isBowFirstTime = true;
                    isBowPlaying = true;
                    bowLastTime = 0;
                    if (grinSound != null)
                        playerAudio.PlayOneShot(grinSound);
                    break;

                case 4:
                    playerModel.animation.CrossFade("Trot");
                    isFoodBegPlaying = true;
                    isFoodBegReverse = false;
                    foodBegPosition = playerBoid.transform.position;
                    if (foodBegSound != null)
                        playerAudio.PlayOneShot(foodBegSound);
                    break;
            }
        }
    }

    /// <summary>
    /// Moves npcBehaviorLevel and keeps npcBehavior on the matching entry. Aggression raises the
    /// level by one up to 4 and submission lowers it by one down to 1. An affiliative choice raises
    /// it for the real option, or lowers it once wrong choices reach the allowance.
    /// npcPreviousBehaviorLevel changes only when the level moves.
    /// </summary>
    public void SetNpcBehavior(SocialAction action)
    {
        MonoBehaviour.print("NPC behavior level: " + npcBehaviorLevel);
        if (action == SocialAction.Aggressive)
        {
            if (npcBehaviorLevel < 4)
            {
                npcPreviousBehaviorLevel = npcBehaviorLevel;
                checked
                {
                    npcBehaviorLevel++;
                }
            }
            npcBehavior = behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorLevel)];
        }
        else if (action == SocialAction.Submissive)
        {
            if (npcBehaviorLevel >= 2)
            {
                npcPreviousBehaviorLevel = npcBehaviorLevel;
                checked
                {
                    npcBehaviorLevel--;
                }
            }
            npcBehavior = behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorLevel)];
        }
        else if (action == SocialAction.Affiliative)
        {
            // playerResults still holds the pressed button's text and the levels are unchanged
            // since the buttons were drawn, so the real option yields the same string.
            if (playerResults == GetAffiliativeLevelText())
            {
                npcPreviousBehaviorLevel = npcBehaviorLevel;
                checked
                {
                    npcBehaviorLevel++;
                }
                AffiliativeLevelChange();
            }
            else
            {
                // Example: with an allowance of 3, two wrong choices change nothing and the third
                // drops the level and starts a new one. There is no floor here; a level of 0 ends
                // the courtship in CheckAffiliativeStatus.
                if (affiliativeAttempts >= maxAffiliativeAttempts)
                {
                    npcPreviousBehaviorLevel = npcBehaviorLevel;
                    checked
                    {
                        npcBehaviorLevel--;
                    }
                    AffiliativeLevelChange();
                }
            }
            // Levels above 4 keep using the last entry.
            if (npcBehaviorLevel > 4)
                npcBehavior = behaviorStates[4];
            else
                npcBehavior = behaviorStates[RuntimeServices.NormalizeArrayIndex(behaviorStates, npcBehaviorLevel)];
        }
    }

    /// <summary>
    /// Damage the NPC deals at its current level: the multiplier is Lv4 at level 4, Lv3 at level 3
    /// and 0 otherwise, minus the player's defense and floored at 0. At level 2 the NPC therefore
    /// never hurts.
    /// </summary>
    public float NpcAttack()
    {
        float attackMod = 0.0f;
        if (npcBehaviorLevel == 4)
            attackMod = damageModifierLv4;
        else if (npcBehaviorLevel == 3)
            attackMod = damageModifierLv3;
        float totalDamage = npcWolf.AttackForce() * attackMod - playerWolf.DefenseForce();
        if (totalDamage < 0)
            totalDamage = 0;
        return totalDamage;
    }

    /// <summary>
    /// The NPC's territorial reply, chosen from the player's last move. A Run or any other move
    /// without a case leaves the reply as None with "No action". It then plays the clip set, logs
    /// the move and shows the reply.
    /// </summary>
    public void NpcTerritorialAction()
    {
        // Recomputed every turn because health may have changed.
        CalculateNpcAggressiveness();
        if (npcBehaviorLevel == 0)
        {
            SetInitialNpcBehavior();
            npcResults = "The unknown wolf sees you";
        }
        else
        {
            SocialAction npcAction = SocialAction.None;
            string reply = "No action";
            switch (GetLastPlayerAction())
            {
                // Against aggression, an aggressive NPC answers in kind and hits only at level 4.
                // Otherwise it submits the first time and runs once it has submitted before.
                case SocialAction.Aggressive:
                    if (npcWolf.isAggressive())
                    {
                        if (npcBehaviorLevel > 3)
                            playerWolf.Damage(NpcAttack());
                        npcAction = SocialAction.Aggressive;
                        reply = GetAggressiveText();
                    }
                    else
                    {
                        // runAttemptCount counts the NPC's earlier Submissive entries; any at all
                        // makes it run.
                        int runAttemptCount = 0;
                        foreach (SocialAction action in npcActionHistory)
                        {
                            checked
                            {
                                if (action == SocialAction.Submissive)
                                    runAttemptCount++;
                            }
                        }
                        if (runAttemptCount > 0)
                        {
                            npcAction = SocialAction.Run;
                            reply = GetRunText();
                        }
                        else
                        {
                            npcAction = SocialAction.Submissive;
                            reply = GetSubmissiveText();
                            SetNpcBehavior(npcAction);
                        }
                    }
                    break;
                // The count includes the submission SubmissiveAction has just logged. The first
                // submission gets a neutral reply; the second sends the NPC to level 4, and it
                // hits with its full AttackForce, without multiplier or defense.
                case SocialAction.Submissive:
                    int aggressiveAttempts = 0;
                    foreach (SocialAction action in playerActionHistory)
                    {
                        checked
                        {
                            if (action == SocialAction.Submissive)
                                aggressiveAttempts++;
                        }
                    }
                    if (aggressiveAttempts < 2)
                    {
                        npcAction = SocialAction.Neutral;
                        reply = GetNeutralText();
                    }
                    else
                    {
                        checked
                        {
                            npcPreviousBehaviorLevel = npcBehaviorLevel;
                            npcBehaviorLevel = 4;
                        }
                        playerWolf.Damage(npcWolf.AttackForce());
                        npcAction = SocialAction.Aggressive;
                        reply = GetAggressiveText();
                    }
                    break;
                // Against neutrality, an aggressive NPC escalates to level 4 once the player has
                // been neutral more than 3 times (on the fourth neutral move), and hits at level 3
                // or 4. A non-aggressive NPC at level 1 runs. At higher levels it stays neutral up
                // to twice if its natural aggressiveness is above 0.9, once if above 0.8, and
                // otherwise submits.
                case SocialAction.Neutral:
                    if (npcWolf.isAggressive())
                    {
                        int neutralAttempts = 0;
                        foreach (SocialAction action in playerActionHistory)
                        {
                            checked
                            {
                                if (action == SocialAction.Neutral)
                                    neutralAttempts++;
                            }
                        }
                        if (neutralAttempts > 3)
                        {
                            checked
                            {
                                npcPreviousBehaviorLevel = npcBehaviorLevel;
                                npcBehaviorLevel = 4;
                            }
                        }
                        if (npcBehaviorLevel > 2)
                            playerWolf.Damage(NpcAttack());
                        npcAction = SocialAction.Aggressive;
                        reply = GetAggressiveText();
                    }
                    else
                    {
                        checked
                        {
                            if (npcBehaviorLevel <= 1)
                            {
                                npcAction = SocialAction.Run;
                                reply = GetRunText();
                            }
                            else
                            {
                                int neutralAttempts = 0;
                                foreach (SocialAction action in npcActionHistory)
                                {
                                    if (action == SocialAction.Neutral)
                                        neutralAttempts++;
                                }
                                if ((neutralAttempts < 2) && (npcWolf.naturalAggressiveness > 0.9f))
                                {
                                    npcAction = SocialAction.Neutral;
                                    reply = GetNeutralText();
                                }
                                else if ((neutralAttempts < 1) && (npcWolf.naturalAggressiveness > 0.8f))
                                {
                                    npcAction = SocialAction.Neutral;
                                    reply = GetNeutralText();
                                }
                                else
                                {
                                    npcAction = SocialAction.Submissive;
                                    reply = GetSubmissiveText();
                                    SetNpcBehavior(npcAction);
                                }
                            }
                        }
                    }
                    break;
            }
            // Neutral and no-action replies snap to Idle. A run fades to Idle over fadeTime, and
            // CheckTerritorialStatus handles the exit.
            if ((npcAction == SocialAction.None) || (npcAction == SocialAction.Neutral))
            {
                npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                ResetNpcAnimations();
            }
            else if (npcAction == SocialAction.Run)
            {
                npcModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
                ResetNpcAnimations();
            }
            else if (npcAction == SocialAction.Aggressive)
            {
                npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                ResetNpcAnimations();
                // Same level-to-clips mapping as the player's attack, using the NPC's current
                // level and its own audio.
                switch (npcBehaviorLevel)
                {
                    case 1:
                        npcModel.animation.CrossFade("T3");
                        break;
                    case 2:
                        npcModel.animation.CrossFade("Ears_pricked");
                        npcModel.animation.CrossFade("T2");
                        break;
                    case 3:
                        npcModel.animation.CrossFade("Ears_pricked");
                        npcModel.animation.CrossFade("Snarl_only");
                        npcModel.animation.CrossFade("Bite_only");
                        npcModel.animation.CrossFade("T1");
                        if (growlSound != null)
                            npcAudio.PlayOneShot(growlSound);
                        break;
                    case 4:
                        npcModel.animation.CrossFade("Gallop");
                        isBitePlaying = true;
                        isBiteReverse = false;
                        bitePosition = npcBoid.transform.position;
                        if (biteSound != null)
                            npcAudio.PlayOneShot(biteSound);
                        break;
                }
            }
            else if (npcAction == SocialAction.Submissive)
            {
                npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
                ResetNpcAnimations();
                checked
                {
                    // SetNpcBehavior has already lowered the level, so adding 1 recovers the level
                    // the NPC submitted from. At level 1 there was no decrement, so the level-2
                    // set plays.
                    int oldLevel = npcBehaviorLevel + 1;
                    switch (oldLevel)
                    {
                        case 1:
                            npcModel.animation.CrossFade("Avert_Gaze");
                            npcModel.animation.CrossFade("T3.5");
                            if (whineSound != null)
                                npcAudio.PlayOneShot(whineSound);
                            break;
                        case 2:
                            npcModel.animation.CrossFade("Avert_Gaze");
                            npcModel.animation.CrossFade("Idle_head_down");
                            npcModel.animation.CrossFade("Ears_back");
                            npcModel.animation.CrossFade("T3.5");
                            if (whineSound != null)
                                npcAudio.PlayOneShot(whineSound);
                            break;
                        case 3:
                            npcModel.animation.CrossFade("Avert_Gaze");
                            npcModel.animation.CrossFade("Idle_head_down");
                            npcModel.animation.CrossFade("Ears_back");
                            npcModel.animation.CrossFade("Crouch_only");
                            npcModel.animation.CrossFade("T4");
                            if (whineSound != null)
                                npcAudio.PlayOneShot(whineSound);
                            break;
                        case 4:
                            npcModel.animation.CrossFade("Roll");
                            npcModel.animation.CrossFade("T4");
                            if (whineSound != null)
                                npcAudio.PlayOneShot(whineSound);
                            break;
                    }
                }
            }
            // Logged after the clips; CheckTerritorialStatus reads this entry to spot a run.
            npcActionHistory.Add(npcAction);
            npcResults = reply;
        }
    }

    /// <summary>
    /// The NPC's courtship reply. npcPreviousBehaviorLevel equals the level only until the first
    /// level change, so the neutral answer comes only before then. After that it answers with the
    /// previous-level text. If the level is above its previous value, it plays the heart sound and
    /// the clip set for the level below the new one; if below, it plays only the lost-heart sound.
    /// </summary>
    public void NpcAffiliativeAction()
    {
        npcModel.animation.CrossFade("Idle", 0.0f, PlayMode.StopAll);
        ResetNpcAnimations();
        if (npcPreviousBehaviorLevel == npcBehaviorLevel)
        {
            npcActionHistory.Add(SocialAction.Neutral);
            npcResults = GetNeutralText();
        }
        else
        {
            npcActionHistory.Add(SocialAction.Affiliative);
            npcResults = GetAffiliativePreviousLevelText();
            if (npcBehaviorLevel > npcPreviousBehaviorLevel)
            {
                npcGo.audio.volume = heartVolume;
                npcGo.audio.PlayOneShot(heartSound);
                checked
                {
                    // Same mapping as AffiliativeAction: level 2 wags the tail, 3 sniffs, 4 bows,
                    // and 5 or more begs for food.
                    int oldLevel = npcBehaviorLevel - 1;
                    if (oldLevel > 4)
                        oldLevel = 4;
                    switch (oldLevel)
                    {
                        case 1:
                            npcModel.animation.CrossFade("Tail_motion");
                            break;

                        case 2:
                            npcModel.animation.CrossFade("Trot");
                            isSniffPlaying = true;
                            isSniffReverse = false;
                            sniffPosition = npcBoid.transform.position;
                            if (sniffNosesSound != null)
                                npcAudio.PlayOneShot(sniffNosesSound);
                            break;

                        case 3:
                            npcModel.animation.CrossFade("Crouch_only");
                            npcModel.animation.CrossFade("Grin");
                            isBowFirstTime = true;
                            isBowPlaying = true;
                            bowLastTime = 0;
                            if (grinSound != null)
                                npcAudio.PlayOneShot(grinSound);
                            break;

                        case 4:
                            npcModel.animation.CrossFade("Trot");
                            isFoodBegPlaying = true;
                            isFoodBegReverse = false;
                            foodBegPosition = npcBoid.transform.position;
                            if (foodBegSound != null)
                                npcAudio.PlayOneShot(foodBegSound);
                            break;
                    }
                }
            }
            else
            {
                npcGo.audio.volume = heartVolume;
                npcGo.audio.PlayOneShot(loseHeartSound);
            }
        }
    }

    /// <summary>
    /// Called once per NPC turn from Update's NpcAction state.
    /// </summary>
    public void NpcAction()
    {
        if (missionType == SocialMissionType.Territorial)
            NpcTerritorialAction();
        else
            NpcAffiliativeAction();
    }

    public void Main()
    {
    }
}
