/*
 * Runs one wolf that the player steers or that mirrors a remote peer. Update reads input each
 * frame, picks a speed for the PlayerControlState component and picks a WolfAction. Every action
 * change goes through the ChangeAction coroutine, which plays the clips and sounds and, on an
 * owned networked copy, relays the action to other peers by RPC. Longer behaviours run as
 * coroutines: jumps (DoJump), biting and eating (Bite), switching between the two model children,
 * and death with respawn. The trigger callbacks lock the wolf onto creature or carcass zones
 * through Cursor3D's shared static state, which Bite then reads. Copies that are not owned skip
 * input and only replay actions received over the network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class WolfWalker : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Current travel speed picked in Update: gallopSpeed while galloping, trotSpeed while
    /// trotting.
    /// </summary>
    private float moveSpeed;
    public float trotSpeed;
    public float gallopSpeed;
    /// <summary>
    /// Negative, so when it is passed to pc.SetMaxSpeed the wolf moves in reverse.
    /// </summary>
    public float backwardsSpeed;
    public UnityEngine.AudioClip howlSound;
    public float howlVolume;
    public float howlAnimationScale;
    public UnityEngine.AudioClip eatSound;
    public float eatVolume;
    public UnityEngine.AudioClip bowWhineSound;
    public float bowWhineVolume;
    public UnityEngine.AudioClip biteSound;
    public float biteVolume;
    public UnityEngine.AudioClip whimperSound;
    public float whimperVolume;
    public float minWhimperDamage;
    public UnityEngine.AudioClip fallSound;
    public float fallVolume;
    /// <summary>
    /// afterActionDelayDuration is how long Bite waits at its end, in seconds, with
    /// afterActionDelayIsActive raised. Because isInBiteProcess stays true for that time, Update
    /// cannot start a new bite during it.
    /// </summary>
    public float afterActionSpeedFactor;
    public float afterActionDelayDuration;
    /// <summary>
    /// Holds Time.time of the last bite press that reached the bite branch in Update.
    /// </summary>
    private float biteTimer;
    private bool afterActionDelayIsActive;
    public float scentRotateSpeed;
    private UnityEngine.Vector3 moveDirection;
    private bool grounded;
    private UnityEngine.Vector3 rotateDirection;
    private UnityEngine.Animation wolfAnim;
    /// <summary>
    /// The action ChangeAction last finished applying. Update compares against it so that the same
    /// action is not restarted every frame.
    /// </summary>
    public WolfAction currentAction;
    /// <summary>
    /// Flipped by the "Always Run" button. While it is true and energy is not low, forward input
    /// gallops instead of trots.
    /// </summary>
    private bool alwaysRun;
    /// <summary>
    /// Vertical input axis, sampled near the end of Update: positive is forward, negative is
    /// backward. Forward values are scaled by energy and forced to 1 while biting. The movement
    /// branches at the top of Update therefore act on the value kept from the previous frame.
    /// </summary>
    private float localMovement;
    private Physiology phys;
    public UnityEngine.Transform nose;
    /// <summary>
    /// Bite divides eating_Consumption by eating_Duration to get a rate. With the defaults 20 / 2
    /// that is 10 food points eaten, and 10 recovered, per second for 2 seconds.
    /// </summary>
    public float eating_Duration;
    public float eating_Consumption;
    /// <summary>
    /// These max/min pairs scale stat bonuses in SetStatBonuses: the max percent applies when a
    /// stat is above 0.5, the min percent when it is below.
    /// </summary>
    public float strengthBonusMaxPercent;
    public float strengthBonusMinPercent;
    public float staminaBonusMaxPercent;
    public float staminaBonusMinPercent;
    public float speedBonusMaxPercent;
    public float speedBonusMinPercent;
    private UnityEngine.Vector3 prevMousePosition;
    private float autoRotateTimer;
    /// <summary>
    /// The locally controlled wolf. Start claims it for the first offline or owned wolf, and Death
    /// hands it to the replacement wolf. isBiting and the mate setup read it instead of `this`.
    /// </summary>
    public static WolfWalker singleton;
    private MissionFSM missionManager;
    [UnityEngine.HideInInspector]
    public UnityEngine.GameObject mate;
    private UnityEngine.Transform wolfBiteZone;
    private PlayerControlState pc;
    private WolfFSM fsm;
    private BoidBase boid;
    private GaitController gaits;
    /// <summary>
    /// The "Wolf" (hqWolf) and "Wolf_lobone" (lqWolf) children. Exactly one is active after each
    /// model switch, and wolfAnim points at the active one's Animation.
    /// </summary>
    private UnityEngine.GameObject hqWolf;
    private UnityEngine.GameObject lqWolf;
    private WolfMeters meters;
    [UnityEngine.HideInInspector]
    public int peltIndex;
    [UnityEngine.HideInInspector]
    public UnityEngine.Color myColor;
    /// <summary>
    /// Set by SetGhostPelt so that SetupWolf does not overwrite a pelt received from the owner with
    /// this machine's saved preferences.
    /// </summary>
    private bool peltsSetByNetwork;
    /// <summary>
    /// AudioSource on the "WolfBite" child, used for the howl and bow-whine clips. Bite, eat and
    /// fall sounds go through this object's own audio source.
    /// </summary>
    private UnityEngine.AudioSource howler;
    private bool isHighQualityModel;
    /// <summary>
    /// Seconds spent standing still without turning. Forward movement or an in-place turn resets it
    /// to zero.
    /// </summary>
    private float idleTime;
    private bool galloping;
    /// <summary>
    /// While moving, one healthLossPoints of damage is taken per healthLossInterval seconds. With
    /// the defaults that is 1 health per 60 seconds. Any damage restarts the countdown kept in
    /// healthTimeleft.
    /// </summary>
    public float healthLossPoints;
    public float healthLossInterval;
    private float healthTimeleft;
    /// <summary>
    /// True while DoJump is running. It blocks a second jump, sends Update into its standing branch
    /// and stops input sampling.
    /// </summary>
    private bool isJumping;
    public float standingJumpHeight;
    public float standingJumpDistance;
    public float runningJumpHeight;
    public float runningJumpDistance;
    private WolfAction prevAction;
    /// <summary>
    /// Guard against overlapping Bite coroutines. It is raised before Bite starts, and Bite clears
    /// it on each way out, after the after-action delay on the normal path.
    /// </summary>
    private bool isInBiteProcess;
    /// <summary>
    /// Normalized time of the bite clip at which, against an elk, the clip is frozen and the hang
    /// clip is blended in.
    /// </summary>
    public float bitingAnimationPausePoint;
    /// <summary>
    /// If the target zone is farther than this from the WolfBite child, Bite gives up at once.
    /// </summary>
    public float maxBiteRange;
    public float initialBiteDamage;
    public float initialBiteDrain;
    public float sustainedDamagePerSecond;
    public float bitingEnergyDrain;
    public float biteHangSlerpWeight;
    public float biteZoneVerticalOffset;
    /// <summary>
    /// Offsets from the WolfBite child used by LateUpdate to place the ray origin that pulls the
    /// wolf against an elk.
    /// </summary>
    public float castZoneVerticalOffset;
    public float castZoneForwardOffset;
    public float biteRotationSpeed;
    /// <summary>
    /// targetZone, targetPhys and targetCreature hold the target of the current bite. Bite fills
    /// them and clears targetPhys when it ends, and isBiting tests targetPhys.
    /// </summary>
    private ActionZone targetZone;
    private Physiology targetPhys;
    private CreatureFSM targetCreature;
    /// <summary>
    /// Passed to WolfCamera.MoveCameraToObserver when the wolf dies.
    /// </summary>
    public UnityEngine.Transform deathCameraDestination;
    private bool isDead;
    /// <summary>
    /// How far Death moves the respawn point along negative x from the place of death.
    /// </summary>
    private float respawnBehindDistance;
    /// <summary>
    /// The last "Autopilot Zone" collider locked in OnTriggerEnter. OnTriggerStay uses it to lock
    /// onto that zone again once the lock is lost.
    /// </summary>
    private UnityEngine.Transform lastLock;
    /// <summary>
    /// Seconds after the cursor's mouse-moved window before OnTriggerStay takes back the lock on a
    /// carcass.
    /// </summary>
    private float reclaimCarcassLockTime;
    private float carcassLockMaxDistance;

    /// <summary>
    /// Unity applies serialized Inspector values to the public fields after construction, so for
    /// those fields these are only defaults. The private fields keep these values.
    /// </summary>
    public WolfWalker()
    {
        this.moveSpeed = 8f;
        this.trotSpeed = 4f;
        this.gallopSpeed = 8f;
        this.backwardsSpeed = 1f * -1;
        this.howlVolume = 1f;
        this.howlAnimationScale = 0.6f;
        this.eatVolume = 0.6f;
        this.bowWhineVolume = 0.5f;
        this.biteVolume = 0.5f;
        this.whimperVolume = 1f;
        this.minWhimperDamage = 5f;
        this.fallVolume = 1f;
        this.afterActionSpeedFactor = 0.75f;
        this.afterActionDelayDuration = 2.5f;
        this.afterActionDelayIsActive = false;
        this.scentRotateSpeed = 1.5f;
        this.moveDirection = UnityEngine.Vector3.zero;
        this.grounded = false;
        this.rotateDirection = UnityEngine.Vector3.zero;
        this.currentAction = WolfAction.Idle;
        this.alwaysRun = false;
        this.localMovement = 0;
        this.eating_Duration = 2f;
        this.eating_Consumption = 20f;
        this.strengthBonusMaxPercent = 0.4f;
        this.strengthBonusMinPercent = 0.3f;
        this.staminaBonusMaxPercent = 0.3f;
        this.staminaBonusMinPercent = 0.2f;
        this.speedBonusMaxPercent = 0.5f;
        this.speedBonusMinPercent = 0.1f;
        this.autoRotateTimer = 0f;
        this.peltIndex = 0;
        this.peltsSetByNetwork = false;
        this.isHighQualityModel = false;
        this.idleTime = 0;
        this.galloping = false;
        this.healthLossPoints = 1f;
        this.healthLossInterval = 60f;
        this.standingJumpHeight = 1.2f;
        this.standingJumpDistance = 4;
        this.runningJumpHeight = 1f;
        this.runningJumpDistance = 10;
        this.prevAction = WolfAction.Idle;
        this.isInBiteProcess = false;
        this.bitingAnimationPausePoint = 0.5f;
        this.maxBiteRange = 2;
        this.initialBiteDamage = 5;
        this.initialBiteDrain = 3f;
        this.sustainedDamagePerSecond = 3;
        this.bitingEnergyDrain = 5f;
        this.biteHangSlerpWeight = 0.1f;
        this.biteZoneVerticalOffset = 1.5f;
        this.castZoneVerticalOffset = 1.5f;
        this.castZoneForwardOffset = 1f;
        this.biteRotationSpeed = 5f;
        this.isDead = false;
        this.respawnBehindDistance = 10;
        this.reclaimCarcassLockTime = 0.75f;
        this.carcassLockMaxDistance = 1;
    }

    /// <summary>
    /// Static, so every WolfWalker shares it. InterruptBite raises it, and the running Bite loop
    /// breaks on it on its next frame. Bite clears it both when a bite starts and when a bite ends.
    /// </summary>
    public static bool biteInterrupt = false;

    /// <summary>
    /// Checks the one required Inspector reference. Debug.Break pauses the editor so the missing
    /// nose transform is noticed before anything else goes wrong.
    /// </summary>
    public void PrintErrors()
    {
        //check for required inspector fields
        if (!this.nose)
        {
            UnityEngine.MonoBehaviour.print("ERROR: No nose transform specified on " + this.gameObject.name);
            UnityEngine.Debug.Break();
        }
    }

    /// <summary>
    /// Caches sibling components and both model children, claims the singleton, and wires a locally
    /// controlled wolf into the HUD, camera, options and mission systems. Later methods rely on
    /// these caches being filled here first.
    /// </summary>
    public void Start()
    {
        // May come back null. SetHealthPercentage and SetEnergyPercentage check for that before
        // using it.
        meters = (WolfMeters)UnityEngine.Object.FindObjectOfType(typeof(WolfMeters));

        //set the wolf model objects
        hqWolf = this.transform.Find("Wolf").gameObject;
        // Both model children must exist, because .gameObject is read straight off the result of
        // Find.
        lqWolf = this.transform.Find("Wolf_lobone").gameObject;

        //cache
        fsm = (WolfFSM)this.GetComponent(typeof(WolfFSM));
        boid = (BoidBase)this.GetComponent(typeof(BoidBase));
        pc = (PlayerControlState)this.GetComponent(typeof(PlayerControlState));
        gaits = (GaitController)this.GetComponent(typeof(GaitController));
        phys = (Physiology)this.GetComponent(typeof(Physiology));

        PrintErrors();

        // Starts the movement health-loss countdown at a full interval.
        healthTimeleft = healthLossInterval;
        missionManager = (MissionFSM)UnityEngine.GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM));

        // Only claims the singleton when none exists and this copy is offline or owned, so in
        // Start a networked ghost never becomes the singleton.
        if (!WolfWalker.singleton)
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                WolfWalker.singleton = this;
            }
        }

        //give the wolf an RB, and don't allow it to roll around
        if (this.rigidbody)
        {
            this.rigidbody.freezeRotation = true;
        }

        // StartCoroutine runs the coroutine up to its first yield at once, so UseLowQualityModel,
        // and SetupWolf inside it, finish before Start continues.
        StartCoroutine_Auto(UseLowQualityModel());

        // SetStatBonuses scales the current field values, so each call applies the bonuses again
        // on top of the last result.
        if (LoadSaveGame.saveName == string.Empty) SetStatBonuses();     // a saved game being loaded gives them (LoadSaveGame.Load)

        //cache for bites
        wolfBiteZone = this.transform.Find("WolfBite");

        //controls/network setup
        if (!UnityEngine.Network.isServer && !UnityEngine.Network.isClient || this.networkView.isMine)
        {
            Cursor3D.singleton.SetPlayerWolf(this.gameObject);
            this.fsm.SetPlayerControlled();

            if (UnityEngine.GameObject.Find("Options"))
            {
                UnityScript.Lang.UnityRuntimeServices.Invoke(
                    UnityEngine.GameObject.Find("Options").GetComponent(typeof(OptionsMenu)),
                    "SetWolfWalker",
                    new object[] { this }, typeof(UnityEngine.MonoBehaviour));
            }

            this.missionManager.SetPlayerTransform(this.transform);

            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
            {
                RuntimeServices.SetProperty(
                    this.GetComponent(typeof(PlayerNameDisplay)),
                    "wolfName", this.GetName()
                    );
            }   
            // Hides the "pack" map marker on the player's own wolf.
            this.transform.Find("MapMarker/pack").gameObject.active = false;

            RaycastForScents scentRaycastScript = (RaycastForScents)UnityEngine.Object.FindObjectOfType(typeof(RaycastForScents));
            scentRaycastScript.SetWolfCamera(this.gameObject);
        }
    }

    /// <summary>
    /// Returns the static local name whatever instance it is called on. Ghost copies get their real
    /// name through SetGhostName instead.
    /// </summary>
    [UnityEngine.RPC]
    public string GetName()
    {
        return NetworkController.localWolfName;
    }
    
    /// <summary>
    /// Re-acquires the Animation of whichever model child is active and sets clip layers and wrap
    /// modes. One-shot clips sit on layer 1 so they play over the looping layer-0 locomotion. Their
    /// Once wrap mode makes IsPlaying turn false when they end, and Update uses that to return to
    /// Idle. It then applies pelt, size and sex from saved preferences.
    /// </summary>
    public void SetupWolf()
    {
        //refresh animation references, because unity animations lose their spots
        this.wolfAnim = (UnityEngine.Animation)this.GetComponentInChildren(typeof(UnityEngine.Animation));

        //make sure animation never *starts* with an animation enabled
        this.wolfAnim.Stop();

        //set each animation's wrap mode so that the wolf can loop without going limp
        this.wolfAnim.wrapMode = UnityEngine.WrapMode.Loop;
        
        // Caches the howl source here; ChangeAction fetches it again if it is still missing.
        this.howler = (UnityEngine.AudioSource)this.transform.Find("WolfBite").GetComponent(typeof(UnityEngine.AudioSource));
        this.wolfAnim["Howl"].wrapMode = UnityEngine.WrapMode.Once;
        this.wolfAnim["Howl"].layer = 1;
        this.wolfAnim["Howl"].speed = this.howlAnimationScale;

        // The plain bite clip is configured only on the high-quality model. ChangeAction and Bite
        // use it only when isHighQualityModel is set and fall back to the gallop-leap clip
        // otherwise.
        if (this.isHighQualityModel)
        {
            this.wolfAnim["Lunge_forward_bite"].wrapMode = UnityEngine.WrapMode.Once;
            this.wolfAnim["Lunge_forward_bite"].layer = 1;
        }

        this.wolfAnim["Lunge_forward_leap_on_place"].wrapMode = UnityEngine.WrapMode.Once;
        this.wolfAnim["Lunge_forward_leap_on_place"].layer = 1;
        this.wolfAnim["Lunge_forward_leap_on_gallop"].wrapMode = UnityEngine.WrapMode.Once;
        this.wolfAnim["Lunge_forward_leap_on_gallop"].layer = 1;

        if (this.isHighQualityModel)
        {
            this.wolfAnim["Lunge_forward_leap_bite_on_place"].wrapMode = UnityEngine.WrapMode.Once;
            this.wolfAnim["Lunge_forward_leap_bite_gallop"].wrapMode = UnityEngine.WrapMode.Once;
        }

        this.wolfAnim["Hang_on_rear_walk_forward"].wrapMode = UnityEngine.WrapMode.Loop;
        this.wolfAnim["Hang_on_rear_walk_forward"].layer = 1;
        // Weight starts at zero; Bite raises it to 1 when the wolf hangs on an elk.
        this.wolfAnim["Hang_on_rear_walk_forward"].weight = 0.0f;
        this.wolfAnim["Fall_down_die"].wrapMode = UnityEngine.WrapMode.Once;
        this.wolfAnim["Fall_down_die"].layer = 1;
        this.wolfAnim["Fall_down_die"].weight = 1;
        this.wolfAnim["Crouch_only"].wrapMode = UnityEngine.WrapMode.Once;
        this.wolfAnim["Crouch_only"].layer = 1;
        this.wolfAnim["Crouch_only"].weight = 1;
        this.wolfAnim["Tail_motion"].wrapMode = UnityEngine.WrapMode.Once;
        this.wolfAnim["Tail_motion"].layer = 1;
        this.wolfAnim["Tail_motion"].weight = 1;

        UnityEngine.Color wolfColor;
        WolfPelts peltScript;

        // Reads pelt colour, pelt texture and size from saved preferences, with grey as the
        // default colour, unless SetGhostPelt already received them from the owning peer.
        if (!peltsSetByNetwork)
        {
            wolfColor = UnityEngine.Color.grey;
            this.myColor = new UnityEngine.Color(
                    LoadSaveGame.FloatPref("Wolf Pelt R", wolfColor.r),
                    LoadSaveGame.FloatPref("Wolf Pelt G", wolfColor.g),
                    LoadSaveGame.FloatPref("Wolf Pelt B", wolfColor.b),
                    1
                    );
            
            peltScript = (WolfPelts)this.transform.GetComponentInChildren(typeof(WolfPelts));
            peltScript.SetPeltColor(myColor, this.wolfAnim.transform);

            this.peltIndex = LoadSaveGame.IntPref("Wolf Pelt Number", 0);
            peltScript.SetPeltTexture(LoadSaveGame.IntPref("Wolf Pelt Number", 0), this.wolfAnim.transform);

        float wolfSize = LoadSaveGame.FloatPref("Wolf Size", 1);

        UnityEngine.Transform wolfModel = this.transform.Find("Wolf");
        // Falls back to the low-quality child when "Wolf" is not found.
        if (!wolfModel) wolfModel = this.transform.Find("Wolf_lobone");

        wolfModel.transform.localScale = new UnityEngine.Vector3(wolfSize, wolfSize, wolfSize);
        }

        // A stored 1 means female; 0 or any other value means male.
        int wolfSex = LoadSaveGame.IntPref("Wolf Sex", 0);
        if (wolfSex == 0)
        {
            this.phys.sex = Sex.Male;
        }
        else if (wolfSex == 1)
        {
            this.phys.sex = Sex.Female;
        }
        else
        {
            this.phys.sex = Sex.Male;
        }

        if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
        {
            RuntimeServices.SetProperty(
                this.GetComponent(typeof(PlayerNameDisplay)),
                "wolfName", this.GetName()
                );
        }
    }

    /// <summary>
    /// Forwards to the HUD meters only when meters exist and this copy is local or owned, so ghosts
    /// never move the player's bars.
    /// </summary>
    public void SetHealthPercentage(object percent)
    {
        if (!meters) return;
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !this.networkView.isMine) return;
        meters.SetHealth(percent);
    }

    public void SetEnergyPercentage(object percent)
    {
        if (!meters) return;
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !this.networkView.isMine) return;
        meters.SetEnergy(percent);
    }

    /// <summary>
    /// Each bonus starts from the base value B and computes B × (stat − 0.5) × 2, which ranges from
    /// −B to +B. That term is multiplied by the max percent when positive and by the min percent
    /// when negative. Example: gallopSpeed 8 with speed stat 1 gives 8 + 0.5 × 8 = 12. Speed stat 0
    /// gives 8 − 0.1 × 8 = 7.2.
    /// </summary>
    public void SetStatBonuses()
    {
        //give player name a chance
        meters.SetName(this.GetName());

        //give the wolf some stats
        float speedStat = UnityEngine.Mathf.Clamp(LoadSaveGame.FloatPref("Wolf Speed", 0.5f), 0f, 1f);
        float strengthStat = UnityEngine.Mathf.Clamp(LoadSaveGame.FloatPref("Wolf Strength", 0.5f), 0f, 1f);
        float staminaStat = UnityEngine.Mathf.Clamp(LoadSaveGame.FloatPref("Wolf Stamina", 0.5f), 0f, 1f);


        //handle cheaters
        if (speedStat + strengthStat + staminaStat > 1.5f)
        {
            staminaStat = 0.5f;
            strengthStat = 0.5f;
            speedStat = 0.5f;
        }

        float oldValue;

        //set new gallop speed
        oldValue = this.gallopSpeed;
        float tempStatBonus;
        tempStatBonus = oldValue * (speedStat - 0.5f) * 2;
        if (tempStatBonus > 0)
        {
            oldValue += this.speedBonusMaxPercent * tempStatBonus;
        }
        else
        {
            oldValue += this.speedBonusMinPercent * tempStatBonus;
        }
        //set the PCS max speed
        RuntimeServices.SetProperty(this.GetComponent(typeof(PlayerControlState)), "maxRunSpeed", oldValue);
        this.gallopSpeed = oldValue;

        //set new bitedamage
        oldValue = this.initialBiteDamage;
        tempStatBonus = oldValue * (strengthStat - 0.5f) * 2;
        if (tempStatBonus > 0)
        {
            oldValue += this.strengthBonusMaxPercent * tempStatBonus;
        }
        else
        {
            oldValue += this.strengthBonusMinPercent * tempStatBonus;
        }
        this.initialBiteDamage = oldValue;

        //set new sustained damage
        oldValue = this.sustainedDamagePerSecond;
        tempStatBonus = oldValue * (strengthStat - 0.5f) * 2;
        if (tempStatBonus > 0)
        {
            oldValue += this.strengthBonusMaxPercent * tempStatBonus;
        }
        else
        {
            oldValue += this.strengthBonusMinPercent * tempStatBonus;
        }
        this.sustainedDamagePerSecond = oldValue;

        //set new strength
        oldValue = this.phys.strength;
        // Here the bonus is subtracted, so a high strength stat lowers phys.strength. With stat 1
        // a strength S becomes S − 0.4 × S = 0.6 × S.
        tempStatBonus = oldValue * (strengthStat - 0.5f) * 2;
        if (tempStatBonus > 0)
        {
            oldValue -= this.strengthBonusMaxPercent * tempStatBonus;   //strength is inverse... lower number is better
        }
        else
        {
            oldValue -= this.strengthBonusMinPercent * tempStatBonus;
        }
        this.phys.strength = oldValue;

        //set new energy drain
        oldValue = this.phys.staminaEnergyModifier;
        tempStatBonus = oldValue * (staminaStat - 0.5f) * 2;
        if (tempStatBonus > 0)
        {
            oldValue -= this.staminaBonusMaxPercent * tempStatBonus;
        }
        else
        {
            oldValue -= this.staminaBonusMinPercent * tempStatBonus;
        }
        this.phys.staminaEnergyModifier = oldValue;

        //set new energy recovery rate
        oldValue = this.phys.energyRecoveryRate;
        tempStatBonus = oldValue * (staminaStat - 0.5f) * 2;
        if (tempStatBonus > 0)
        {
            oldValue += this.staminaBonusMaxPercent * tempStatBonus;
        }
        else
        {
            oldValue += this.staminaBonusMinPercent * tempStatBonus;
        }
        this.phys.energyRecoveryRate = oldValue;
    }

    public bool IsHighQualityModel()
    {
        return this.isHighQualityModel;
    }

    /// <summary>
    /// Activates the high-quality model and applies the saved pelt to it. It then plays Idle on
    /// both models for about one second of game time, setting normalizedTime to the timer so both
    /// clips stay in step. After that it disables the low-quality model and retargets wolfAnim. It
    /// does nothing when the high model is already in use.
    /// </summary>
    public IEnumerator FadeModelToHigh()
    {
        if (!this.isHighQualityModel)
        {
            this.hqWolf.SetActiveRecursively(true);

            //set the pelts AFTER the high-quality model exists
            UnityEngine.Color wolfColor = UnityEngine.Color.grey;
            UnityEngine.Color saveColor = new UnityEngine.Color(
                    LoadSaveGame.FloatPref("Wolf Pelt R", wolfColor.r),
                    LoadSaveGame.FloatPref("Wolf Pelt G", wolfColor.g),
                    LoadSaveGame.FloatPref("Wolf Pelt B", wolfColor.b),
                    1
                    );
            WolfPelts peltScript = (WolfPelts)this.transform.GetComponentInChildren(typeof(WolfPelts));
            peltScript.SetPeltColor(saveColor, this.hqWolf.transform);
            peltScript.SetPeltTexture(LoadSaveGame.IntPref("Wolf Pelt Number", 0), this.hqWolf.transform);


            //do the actual fade
            float fadeTimer = 0;
            // fadeTimer adds Time.deltaTime each frame, so the loop lasts about one scaled second
            // and normalizedTime runs from 0 toward 1.
            while (fadeTimer < 1)
            {
                this.hqWolf.animation.CrossFade("Idle");
                this.wolfAnim.CrossFade("Idle");
                this.hqWolf.animation["Idle"].normalizedTime = fadeTimer;
                this.wolfAnim["Idle"].normalizedTime = fadeTimer;
                fadeTimer += UnityEngine.Time.deltaTime;
                yield return null;
            }
            this.lqWolf.SetActiveRecursively(false);

            //finish
            this.wolfAnim = (UnityEngine.Animation)this.hqWolf.GetComponent(typeof(UnityEngine.Animation));
            this.isHighQualityModel = true;
            yield return null;
        }
    }

    /// <summary>
    /// Mirror of FadeModelToHigh. At the end it calls SetupWolf so that the low model's clips get
    /// their layers and wrap modes and its pelt is reapplied from preferences.
    /// </summary>
    public IEnumerator FadeModelToLow()
    {
        if (this.isHighQualityModel)
        {
            this.lqWolf.SetActiveRecursively(true);

            float fadeTimer = 0;
            while (fadeTimer < 1)
            {
                this.lqWolf.animation.CrossFade("Idle");
                this.wolfAnim.CrossFade("Idle");
                this.lqWolf.animation["Idle"].normalizedTime = fadeTimer;
                this.wolfAnim["Idle"].normalizedTime = fadeTimer;
                fadeTimer += UnityEngine.Time.deltaTime;
                yield return null;
            }
            this.hqWolf.SetActiveRecursively(false);

            //finish
            this.wolfAnim = (UnityEngine.Animation)this.lqWolf.GetComponent(typeof(UnityEngine.Animation));
            this.isHighQualityModel = false;

            this.SetupWolf();
        }
    }

    /// <summary>
    /// Switches to the high-quality model in the same frame, with no fade. The pelt is set only
    /// after the model is active, so that it lands on the model that is now in use.
    /// </summary>
    public void UseHighQualityModel()
    {
        this.hqWolf.SetActiveRecursively(true);
        this.lqWolf.SetActiveRecursively(false);

        this.isHighQualityModel = true;
        this.wolfAnim = this.hqWolf.animation;

        //set the pelts AFTER the high-quality model exists
        UnityEngine.Color wolfColor = UnityEngine.Color.grey;
        UnityEngine.Color saveColor = new UnityEngine.Color(
                LoadSaveGame.FloatPref("Wolf Pelt R", wolfColor.r),
                LoadSaveGame.FloatPref("Wolf Pelt G", wolfColor.g),
                LoadSaveGame.FloatPref("Wolf Pelt B", wolfColor.b),
                1
                );
        WolfPelts peltScript = (WolfPelts)this.transform.GetComponentInChildren(typeof(WolfPelts));
        peltScript.SetPeltColor(saveColor, this.hqWolf.transform);
        peltScript.SetPeltTexture(LoadSaveGame.IntPref("Wolf Pelt Number", 0), this.hqWolf.transform);
    }

    /// <summary>
    /// A coroutine only in form: all of its work, including SetupWolf, happens before its single
    /// yield.
    /// </summary>
    public IEnumerator UseLowQualityModel()
    {
        this.hqWolf.SetActiveRecursively(false);
        this.lqWolf.SetActiveRecursively(true);

        this.isHighQualityModel = false;

        this.SetupWolf();
        yield return null;
    }

    /// <summary>
    /// Buffered RPC sent from the owner's OnNetworkInstantiate. Only the matching copy that is not
    /// owned applies it. The colour travels as a Vector3 holding R, G and B and is rebuilt with
    /// alpha 1.
    /// </summary>
    [UnityEngine.RPC]
    public void SetGhostPelt(UnityEngine.NetworkViewID vid, int plt, UnityEngine.Vector3 col)
    {
        if (vid == this.networkView.viewID && !this.networkView.isMine)
        {
            peltsSetByNetwork = true;

            // The RPC can run before SetupWolf has cached wolfAnim, so the first Animation found
            // among the children is used.
            if (!this.wolfAnim)
            {
                this.wolfAnim = (UnityEngine.Animation)this.GetComponentInChildren(typeof(UnityEngine.Animation));
            }

            if (UnityEngine.Application.isEditor)
            {
                ChatWindow.main.println("Received pelt id:" + plt + " vid: " + vid + " my vid: " + this.networkView.viewID + " is mine: " + this.networkView.isMine + "\n");
            }

            WolfPelts peltScript = (WolfPelts)this.transform.GetComponentInChildren(typeof(WolfPelts));

            peltScript.SetPeltTexture(plt, this.wolfAnim.transform);
            peltScript.SetPeltColor(new UnityEngine.Color(col.x, col.y, col.z, 1), this.wolfAnim.transform);
            peltScript.DestroyPelts();
        }
    }

    /// <summary>
    /// Scales whichever model child is found first.
    /// </summary>
    [UnityEngine.RPC]
    public void SetGhostScale(UnityEngine.NetworkViewID vid, float scale)
    {
         UnityEngine.Transform wolfModel = this.transform.Find("Wolf");
         if (!wolfModel) wolfModel = this.transform.Find("Wolf_lobone");
         wolfModel.transform.localScale = new UnityEngine.Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Applies the name only on the copy whose view ID matches.
    /// </summary>
    [UnityEngine.RPC]
    public void SetGhostName(UnityEngine.NetworkViewID vid, string nm)
    {
        if (vid == this.networkView.viewID) RuntimeServices.SetProperty(this.gameObject.GetComponent(typeof(PlayerNameDisplay)), "wolfName", nm);
    }

    /// <summary>
    /// On the owner's copy it sets up the name, camera, compass, cursor and mission links, then
    /// sends three buffered RPCs so that peers, including ones that join later, get the pelt, size
    /// and name. On other copies it marks the object as a ghost and removes its camera script.
    /// </summary>
    public void OnNetworkInstantiate(UnityEngine.NetworkMessageInfo msg)
    {
        //determine if it is the owner's copy or a ghost
        if (this.networkView.isMine)
        {
            //assign name
            RuntimeServices.SetProperty(
                this.GetComponent(typeof(PlayerNameDisplay)),
                "wolfName",
                this.GetName()
                );

            //listen to wolf IO
            WolfCamera camScript = (WolfCamera)this.GetComponent(typeof(WolfCamera));
            camScript.cameraTarget = this.transform.Find("CameraTarget");
            // Detaches CameraTarget so it is no longer carried along as a child of the wolf.
            camScript.cameraTarget.parent = null;
            CompassController.main.SetTrackByObject(this.gameObject);
            CompassRotate.main.SetTrackByObject(this.transform.Find("CompassDirection"));

            Cursor3D.singleton.SetPlayerWolf(this.gameObject);

            if (!missionManager) missionManager = (MissionFSM)UnityEngine.GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM));
            missionManager.SetPlayerTransform(this.transform);

            if (UnityEngine.Application.isEditor)
            {
                ChatWindow.main.println("Sending pelt id\n");
            }

            // Reads PlayerPrefs directly with the same keys and defaults that LoadSaveGame uses
            // elsewhere: pelt number 0, grey colour, size 1.
            this.networkView.RPC("SetGhostPelt", UnityEngine.RPCMode.OthersBuffered, this.networkView.viewID, UnityEngine.PlayerPrefs.GetInt("Wolf Pelt Number", 0), new UnityEngine.Vector3(UnityEngine.PlayerPrefs.GetFloat("Wolf Pelt R", UnityEngine.Color.grey.r), UnityEngine.PlayerPrefs.GetFloat("Wolf Pelt G", UnityEngine.Color.grey.g), UnityEngine.PlayerPrefs.GetFloat("Wolf Pelt B", UnityEngine.Color.grey.b)));
            this.networkView.RPC("SetGhostScale", UnityEngine.RPCMode.OthersBuffered, this.networkView.viewID, UnityEngine.PlayerPrefs.GetFloat("Wolf Size", 1));
            this.networkView.RPC("SetGhostName", UnityEngine.RPCMode.OthersBuffered, this.networkView.viewID, GetName());
        }
        else
        {
            // A ghost hides its "player" map marker and gets " -- ghost" added to its name.
            this.transform.Find("MapMarker/player").gameObject.active = false;
            this.gameObject.name = this.gameObject.name + " -- ghost";
            UnityEngine.Object.Destroy(this.GetComponent(typeof(WolfCamera)));
        }
        
    }

    public float GetIdleTime()
    {
        return this.idleTime;
    }

    /// <summary>
    /// Order per frame: leave early when dead, chatting or not owned; run editor debug keys; apply
    /// health drain; choose a movement action from last frame's localMovement; handle the leap,
    /// social, howl and bite buttons; then sample new movement input for the next frame.
    /// </summary>
    public void Update()
    {
        if (isDead) return;
        if (ChatWindow.chatActive) return;
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !this.networkView.isMine) return;


        // Editor-only debug keys: keypad 8 toggles model quality, keypad 4 broadcasts Death, and 1
        // spawns a test mate at the wolf with 100/100 setup values.
        if (UnityEngine.Application.isEditor)
        {
            if (UnityEngine.Input.GetKeyDown("[8]"))
            {
                if (this.isHighQualityModel)
                {
                    StartCoroutine_Auto(this.FadeModelToLow());
                }
                else
                {
                    StartCoroutine_Auto(this.FadeModelToHigh());
                }
            }
            if (UnityEngine.Input.GetKeyDown("[4]"))
            {
                this.BroadcastMessage("Death");
            }
            if (UnityEngine.Input.GetKeyDown("1"))
            {
                this.mate = this.missionManager.InstantiateMate(this.transform, UnityEngine.Vector3.zero);

                //call it's setup function
                UnityScript.Lang.UnityRuntimeServices.Invoke(
                    this.mate.GetComponent(typeof(Physiology)),
                    "SetupMate",
                    new object[] {
                        WolfWalker.singleton.GetComponent(typeof(Physiology)),
                        "Test mate",
                        100,
                        100
                        }, typeof(UnityEngine.MonoBehaviour));

                //register to the meters
                UnityScript.Lang.UnityRuntimeServices.Invoke(
                    UnityEngine.Object.FindObjectOfType(typeof(WolfMeters)),
                    "SetMateStatus",
                    new object[] { true }, typeof(UnityEngine.MonoBehaviour));

                //register to the compass
                UnityScript.Lang.UnityRuntimeServices.Invoke(
                    UnityEngine.Object.FindObjectOfType(typeof(CompassController)),
                    "RegisterMate",
                    new object[] { this.mate.transform }, typeof(UnityEngine.MonoBehaviour));

            }
        }

        //detect always run button
        if (UnityEngine.Input.GetButtonDown("Always Run"))
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                this.alwaysRun = !this.alwaysRun;
            }
        }

        // Health drains only while the wolf is moving and no social encounter is active. Example:
        // at the 60 s / 1 point defaults, a wolf that keeps moving loses 1 health per minute. A
        // hit taken in the meantime restarts the 60-second wait.
        if (localMovement != 0)
        {
            if (!missionManager.GetSocialActive())
            {
                //see if the animal is damaged
                if (this.phys.wasDamaged())
                {
                    this.healthTimeleft = this.healthLossInterval;
                }

                //see if the walking should lose some health
                this.healthTimeleft -= UnityEngine.Time.deltaTime;

                if (this.healthTimeleft <= 0)
                {
                    this.phys.Damage(this.healthLossPoints);
                    this.healthTimeleft = this.healthLossInterval;
                }
            }
        }
 
        bool isBackwards;

        // Forward movement on the ground picks gallop or trot and sets the matching max speed each
        // frame. A new action is only requested when the current one differs.
        if (localMovement > 0 && !this.isJumping)
        {
            idleTime = 0;
            Cursor2D.singleton.pauseKeyInput = false;

            // Galloping needs both the toggle and enough energy. A low-energy wolf falls back to
            // trotting even with alwaysRun on.
            if (this.alwaysRun && !this.phys.isLowEnergy())
            {
                isBackwards = false;
                this.galloping = true;
                this.moveSpeed = this.gallopSpeed;

                //reset the boid's speed
                this.pc.SetMaxSpeed(this.gallopSpeed);

                if (currentAction != WolfAction.Gallop)
                {
                    StartCoroutine_Auto(ChangeAction(WolfAction.Gallop));
                }

            }
            else
            {
                isBackwards = true;     //really forwards, but this keeps the wolf from breaking into a gallop
                this.galloping = false;
                this.moveSpeed = this.trotSpeed;

                //reset the boid's speed
                this.pc.SetMaxSpeed(this.trotSpeed);

                if (currentAction != WolfAction.Trot)
                {
                    StartCoroutine_Auto(ChangeAction(WolfAction.Trot));
                }
            }

        }
        else
        {
            // Standing still, or in mid-jump, the controller speed is set to 0, because DoJump
            // moves the transform itself.
            isBackwards = false;
            this.galloping = false;

            //reset the boid's speed
            this.pc.SetMaxSpeed(0);
            // While the boid turns in place, key input on the 2D cursor is paused and the idle
            // timer is held at zero.
            if (boid.TurnInProgress())
            {
                idleTime = 0;
                Cursor2D.singleton.pauseKeyInput = true;

                if (currentAction != WolfAction.TurnInPlace)
                {
                    StartCoroutine_Auto(ChangeAction(WolfAction.TurnInPlace));
                }
            }
            else
            {
                // Howl, Bow, WagTail, Idle and Eat count as standing actions and are left to
                // finish. Any other action is replaced by Idle.
                if (currentAction != WolfAction.Howl &&
                currentAction != WolfAction.Bow &&
                currentAction != WolfAction.WagTail &&
                currentAction != WolfAction.Idle &&
                currentAction != WolfAction.Eat)
                {
                    StartCoroutine_Auto(ChangeAction(WolfAction.Idle));
                }
                idleTime += UnityEngine.Time.deltaTime;
                Cursor2D.singleton.pauseKeyInput = false;
            }
        }

        // From a trot or gallop the running jump is used, otherwise the standing one. DoJump
        // ignores the request while a jump is running or energy or health is very low.
        if (UnityEngine.Input.GetButtonDown("Leap"))
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                if (currentAction == WolfAction.Gallop ||
                    currentAction == WolfAction.Trot)
                {
                    StartCoroutine_Auto(ChangeAction(WolfAction.GallopLeap));
                }
                else
                {
                    StartCoroutine_Auto(ChangeAction(WolfAction.Leap));
                }
            }
        }

        // Wag Tail, and Bow below, only start when networking is on and this copy is owned, and
        // never while moving, backing or turning.
        if (UnityEngine.Input.GetButtonDown("Wag Tail")
                    && currentAction != WolfAction.Gallop
                    && currentAction != WolfAction.Trot
                    && currentAction != WolfAction.Backwards
                    && currentAction != WolfAction.TurnInPlace
                    && Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && this.networkView.isMine
                    && currentAction != WolfAction.WagTail)
        {
            StartCoroutine_Auto(ChangeAction(WolfAction.WagTail));
        }
        else if (currentAction == WolfAction.WagTail && !this.wolfAnim.IsPlaying("Tail_motion"))
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                StartCoroutine_Auto(ChangeAction(WolfAction.Idle));
            }
        }

        if (UnityEngine.Input.GetButtonDown("Bow")
                    && currentAction != WolfAction.Gallop
                    && currentAction != WolfAction.Trot
                    && currentAction != WolfAction.Backwards
                    && currentAction != WolfAction.TurnInPlace
                    && Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && this.networkView.isMine
                    && currentAction != WolfAction.Bow)
        {
            StartCoroutine_Auto(ChangeAction(WolfAction.Bow));
        }
        else if (currentAction == WolfAction.Bow && !this.wolfAnim.IsPlaying("Crouch_only"))
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                StartCoroutine_Auto(ChangeAction(WolfAction.Idle));
            }
        }

        // A howl also tells the mate, if there is one, through its MateFSM.
        if (UnityEngine.Input.GetButtonDown("Howl")
                    && currentAction != WolfAction.Gallop
                    && currentAction != WolfAction.Trot
                    && currentAction != WolfAction.Backwards
                    && currentAction != WolfAction.TurnInPlace
                    && currentAction != WolfAction.Howl)
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                StartCoroutine_Auto(ChangeAction(WolfAction.Howl));
                if (this.mate)
                {
                    UnityScript.Lang.UnityRuntimeServices.Invoke(this.mate.GetComponent(typeof(MateFSM)), "PlayerHowl", new object[] { }, typeof(UnityEngine.MonoBehaviour));
                }
            }
        }
        else if (currentAction == WolfAction.Howl && !this.wolfAnim.IsPlaying("Howl"))
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                StartCoroutine_Auto(ChangeAction(WolfAction.Idle));
            }
        }


        //for interactable areas
        if (UnityEngine.Input.GetButtonDown("Bite") && this.pc.HasLock() && !this.isInBiteProcess && !WindowManager.isLocked)
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {

                UnityEngine.Transform zoneParent;
                if (Cursor3D.singleton.activeActionZone)
                    zoneParent = Cursor3D.singleton.activeActionZone.transform.parent;
                else
                    zoneParent = null;

                // When the target zone's parent is tagged SocialWolf and the 2D cursor is visible,
                // the button starts a social encounter through that wolf's trigger instead of a
                // bite.
                if (Cursor3D.singleton.activeActionZone
                    && zoneParent
                    && zoneParent.tag == "SocialWolf"
                    && Cursor2D.singleton.cursor.enabled)
                {
                    UnityScript.Lang.UnityRuntimeServices.Invoke(RuntimeServices.Invoke(Cursor3D.singleton.activeActionZone.transform.root.GetComponent(typeof(Physiology)), "GetSWTrigger", new object[0]), "BroadcastMessage", new object[] {
                        "StartSocialEncounter"
                        }, typeof(UnityEngine.MonoBehaviour));
                }
                else
                {
                    // The flag is raised before the coroutine starts, so a repeated press in the
                    // same frame or later cannot start a second Bite.
                    if (!this.isInBiteProcess)
                    {
                        this.isInBiteProcess = true;
                        StartCoroutine_Auto(this.Bite());
                    }
                    this.biteTimer = UnityEngine.Time.time;
                }
            }
        }


        // Input is sampled only on the ground, on a local or owned copy, and outside fly-camera
        // mode. Otherwise localMovement keeps its last value.
        this.grounded = !this.isJumping;
        if (grounded)
        {
            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
            {
                if (!WolfCamera.flyingCamera)       //prevent player movement while looking around in flycam mode
                {
                    //get the movement input
                    this.localMovement = UnityEngine.Input.GetAxis("Vertical");

                    // Backward input switches to the Backwards action and the negative
                    // backwardsSpeed.
                    if (localMovement < 0)
                    {
                        //start the backwards animation
                        if (currentAction != WolfAction.Backwards) StartCoroutine_Auto(ChangeAction(WolfAction.Backwards));
                        isBackwards = true;
                        this.galloping = false;
                        this.pc.SetMaxSpeed(this.backwardsSpeed);
                    }
                    // isBackwards here only decides whether forward input is scaled by energy.
                    // Example: axis 1 at energy fraction 0.4 becomes 0.4. The trot branch sets
                    // isBackwards, so trotting input is not scaled; the gallop and standing
                    // branches clear it.
                    if (!isBackwards)
                    {
                        localMovement = UnityEngine.Mathf.Lerp(0, localMovement, this.phys.getEnergyFraction());
                    }

                    //calc the biting boost for low-energy animals
                    if (isBiting())
                    {
                        //over-ride everything if biting
                        localMovement = 1.0f;
                    }
                }
            }
        }

        // While scent view is toggled the controller's turn speed is modulated by
        // scentRotateSpeed.
        if (WolfCamera.scentToggle)
        {
            pc.ModulateTurnSpeed(this.scentRotateSpeed);
        }

        if (UnityEngine.Application.isEditor)
        {
            // Editor only: holding r eases time toward 50×, t toward 0.07×, otherwise back toward
            // 1×. Each frame it moves 10% of the remaining gap.
            UnityEngine.Time.timeScale = UnityEngine.Mathf.Lerp(UnityEngine.Time.timeScale, UnityEngine.Input.GetKey("r") ? (50.0f) : ( UnityEngine.Input.GetKey("t") ? (0.07f) : (1.0f)), 0.10f);
        }

    }

    /// <summary>
    /// Moves position only; rotation is kept.
    /// </summary>
    public void Teleport(UnityEngine.Transform location)
    {
        this.transform.position = location.position;
    }

    /// <summary>
    /// Builds a new mate from mt through SetMate, then destroys mt. Unity destroys objects at the
    /// end of the frame, after SetMate has read mt's name and pelt.
    /// </summary>
    public void ResurrectMate(UnityEngine.Transform mt)
    {
        this.SetMate((Physiology)mt.GetComponent(typeof(Physiology)));
        UnityEngine.Object.Destroy(mt.gameObject);

    }

    /// <summary>
    /// Replaces any current mate with a new one placed at mt's position. It registers the new mate
    /// with the meters and compass, sets it up against the singleton's Physiology with values 100
    /// and 100, and copies mt's name, pelt texture and pelt colour onto it.
    /// </summary>
    public void SetMate(Physiology mt)
    {
        if (this.mate) UnityEngine.Object.Destroy(this.mate);
        this.mate = this.missionManager.InstantiateMate(this.transform, mt.transform.position);

        //register to the meters
        UnityScript.Lang.UnityRuntimeServices.Invoke(
            UnityEngine.Object.FindObjectOfType(typeof(WolfMeters)),
            "SetMateStatus",
            new object[] { true }, typeof(UnityEngine.MonoBehaviour));

        //register to the compass
        UnityScript.Lang.UnityRuntimeServices.Invoke(
            UnityEngine.Object.FindObjectOfType(typeof(CompassController)),
            "RegisterMate",
            new object[] { this.mate.transform }, typeof(UnityEngine.MonoBehaviour));

        print("mate: " + this.mate.name);

        //call it's setup function
        UnityScript.Lang.UnityRuntimeServices.Invoke(
            this.mate.GetComponent(typeof(Physiology)),
            "SetupMate",
            new object[] {
                    WolfWalker.singleton.GetComponent(typeof(Physiology)),
                    mt.creatureName,
                    100,
                    100
                    }, typeof(UnityEngine.MonoBehaviour));

        RuntimeServices.SetProperty(this.mate.GetComponent(typeof(PlayerNameDisplay)), "wolfName", mt.creatureName);

        //update pelts
        WolfPelts mtPelt = (WolfPelts)mt.GetComponentInChildren(typeof(WolfPelts));
        WolfPelts matePelt = (WolfPelts)mate.GetComponentInChildren(typeof(WolfPelts));
        matePelt.SetPeltTexture(mtPelt.peltIndex, this.mate.transform);
        matePelt.SetPeltColor(mtPelt.peltColor, this.mate.transform);

        
    }

    /// <summary>
    /// Runs a jump driven by the clip's normalized time. It works out a destination on the terrain,
    /// moves the transform along it each frame, drains energy, and then gives control back to
    /// ground-following movement. It does nothing while already jumping, or with low energy or very
    /// low health.
    /// </summary>
    public IEnumerator DoJump(string jumpName, bool forwardJump)
    {
        if (!this.isJumping && !this.phys.isLowEnergy() && !this.phys.isVeryLowHealth())
        {
            this.isJumping = true;

            if(this.gaits)
            {
                this.gaits.ResetInterrupts();
            }

            // Ground snapping is switched off for the jump and turned back on at its end.
            this.boid.constrainToGround = false;

            //play the animation
            this.wolfAnim.CrossFade(jumpName, 0.1f);

            //get the terrain data
            UnityEngine.TerrainData terrainData = UnityEngine.Terrain.activeTerrain.terrainData;

            //calc the destination
            UnityEngine.Vector3 destinationPos = this.transform.position + this.transform.TransformDirection(UnityEngine.Vector3.forward) * (forwardJump ? this.runningJumpDistance : this.standingJumpDistance);
            // GetInterpolatedHeight takes coordinates normalized 0..1 across the terrain, so world
            // x and z are divided by the terrain size.
            destinationPos.y = terrainData.GetInterpolatedHeight(destinationPos.x / terrainData.size.x, destinationPos.z / terrainData.size.z);

            //calc the current height of the terrain, based on TERRAIN normal at current position
            UnityEngine.Vector3 currentPos = this.transform.position;
            float currentTerrainHeight = terrainData.GetInterpolatedHeight(this.transform.position.x / terrainData.size.x, this.transform.position.z / terrainData.size.z);

            //calc the height bonus based on if the jump is forward or not
            float jumpHeight = forwardJump ? this.runningJumpHeight : this.standingJumpHeight;

            UnityEngine.Vector3 myNormal = terrainData.GetInterpolatedNormal(this.transform.position.x / terrainData.size.x, this.transform.position.z / terrainData.size.z);
            UnityEngine.Vector3 offset = this.transform.position + myNormal * jumpHeight;

            UnityEngine.Debug.DrawRay(this.transform.position, myNormal.normalized * jumpHeight, UnityEngine.Color.blue);

            jumpHeight = offset.y - this.transform.position.y + currentTerrainHeight;


            //reset the animation's place in time
            this.wolfAnim[jumpName].normalizedTime = 0;

            //animation should do the looping
            while (!(this.wolfAnim[jumpName].normalizedTime > 0.99f) && this.wolfAnim.IsPlaying(jumpName))
            {
                // Re-applied every frame so the boid's own movement animation stays suspended for
                // the whole jump.
                this.boid.SuspendMovementAnimation(true);

                //update the time count
                float timePoint = this.wolfAnim[jumpName].normalizedTime;

                //calc the position the wolf should be in right now; if it doesn't work, continue doing all the math to keep things linear/consistent
                if (forwardJump)
                {
                    // A running jump moves in a straight line by the clip's progress. Example:
                    // with runningJumpDistance 10, at normalizedTime 0.5 the wolf is 5 units ahead
                    // of where it took off.
                    this.transform.position = UnityEngine.Vector3.Lerp(currentPos, destinationPos, timePoint);
                }
                else
                {
                    // A standing jump only moves horizontally during the middle half of the clip.
                    if ((timePoint >= 0.25f && timePoint <= 0.75f))
                    {
                        //camera path
                        this.transform.position = UnityEngine.Vector3.Lerp(currentPos, destinationPos, timePoint);
                    }
                }


                currentTerrainHeight = terrainData.GetInterpolatedHeight(this.transform.position.x / terrainData.size.x, this.transform.position.z / terrainData.size.z);
                if (!forwardJump)
                {
                    // Before 0.35 the position is left as it is. After it, the wolf is pulled
                    // toward the destination with weight 0.2 + t. Vector3.Lerp clamps that weight
                    // at 1, so from t = 0.8 on it sits at the destination.
                    if (timePoint <= 0.35f)
                    {
                        this.transform.position = this.transform.position;
                    }
                    else
                    {
                        //camera path
                        this.transform.position = UnityEngine.Vector3.Lerp(this.transform.position + this.transform.TransformDirection(UnityEngine.Vector3.up) * (this.standingJumpHeight * UnityEngine.Mathf.Sin(3.0f * timePoint)), destinationPos, 0.2f + timePoint);
                    }
                }


                //change the height of the wolf based on time
                if (forwardJump)
                {
                    // The running-jump arc is added on top of this frame's Lerp result, and the
                    // next frame's Lerp overwrites it, so the lift does not build up. sin(3t)
                    // peaks near t ≈ 0.52 and is about 0.17 at t = 0.99.
                    this.transform.position = this.transform.position + this.transform.TransformDirection(UnityEngine.Vector3.up) * (this.runningJumpHeight * UnityEngine.Mathf.Sin(3.0f * timePoint));
                }
                
                //use energy
                this.phys.UseEnergy(16 * this.phys.staminaEnergyModifier * UnityEngine.Time.deltaTime);

                //timing control
                yield return null;
            }

            if(this.gaits)
            {
                this.gaits.ResetInterrupts();
            }

            this.boid.constrainToGround = true;
            this.boid.SuspendMovementAnimation(false);
            this.isJumping = false;
        }
    }

    /// <summary>
    /// Replays the owner's action on the matching copy that is not owned. The action travels as its
    /// integer value.
    /// </summary>
    [UnityEngine.RPC]
    public void NetworkChangeAction(UnityEngine.NetworkViewID vid, int act)
    {
        if (vid == this.networkView.viewID && !this.networkView.isMine)
        {
            StartCoroutine_Auto(ChangeAction((WolfAction)act));
        }
    }

    /// <summary>
    /// Sends the action to peers when this copy is owned, ends whatever the previous action left
    /// playing, starts the new action's clip and sound, and only then records it in currentAction.
    /// When the new action is a leap, the record is written after the jump ends.
    /// </summary>
    public IEnumerator ChangeAction(WolfAction act)
    {
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && this.networkView.isMine)
        {
            // Buffered, so peers that join later also receive the action.
            this.networkView.RPC("NetworkChangeAction", UnityEngine.RPCMode.OthersBuffered, this.networkView.viewID, (int)act);
        }

        // Leaving Eat is detected from prevAction; the Howl, Bow and WagTail clean-ups are chosen
        // from currentAction.
        if (this.prevAction == WolfAction.Eat && act != WolfAction.Eat)
        {
            this.boid.SuspendMovementAnimation(false);
            this.wolfAnim.Stop("Eating_posture");

        }
        else if (this.currentAction == WolfAction.Howl)
        {
            this.wolfAnim.Stop("Howl");
            this.howler.Stop();
        }
        else if (this.currentAction == WolfAction.Bow)
        {
            this.wolfAnim.Stop("Crouch_only");
            this.howler.Stop();
        }
        else if (this.currentAction == WolfAction.WagTail)
        {
            this.wolfAnim.Stop("Tail_motion");
        }

        //change the animation
        if (act == WolfAction.Trot ||
            act == WolfAction.Gallop)
        {
            //just play the default top-speed clip, which is handled elsewhere
        }
        else if (act == WolfAction.Leap)
        {
            // ChangeAction waits here until DoJump finishes, so currentAction keeps the old action
            // for the whole jump.
            yield return this.StartCoroutine_Auto(this.DoJump("Lunge_forward_leap_on_place", false));
        }
        else if (act == WolfAction.GallopLeap)
        {
            yield return this.StartCoroutine_Auto(this.DoJump("Lunge_forward_leap_on_gallop", true));
        }
        else if (act == WolfAction.Howl)
        {
            this.wolfAnim.CrossFade("Howl");
            if (!this.howler) this.howler = (UnityEngine.AudioSource)this.transform.Find("WolfBite").GetComponent(typeof(UnityEngine.AudioSource));
            this.howler.clip = this.howlSound;
            this.howler.Play();

            // In a networked game a howl also starts a rally and counts as affiliative behaviour
            // with the RallyManager.
            if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
            {
                UnityScript.Lang.UnityRuntimeServices.Invoke(UnityEngine.GameObject.Find("RallyManager").GetComponent(typeof(Rally)), "StartRally", new object[] { this.gameObject }, typeof(UnityEngine.MonoBehaviour));
                UnityScript.Lang.UnityRuntimeServices.Invoke(UnityEngine.GameObject.Find("RallyManager").GetComponent(typeof(Rally)), "RegisterAffiliativeBehavior", new object[] { this.gameObject }, typeof(UnityEngine.MonoBehaviour));

            }
        }
        else if (act == WolfAction.Urinate)
        {
            this.wolfAnim.CrossFade("Raised_leg_urinate");
        }
        else if (act == WolfAction.GallopBite || act == WolfAction.Bite)
        {
            //play the wolf's animation
            if (this.isHighQualityModel)
            {
                this.wolfAnim.CrossFade("Lunge_forward_bite");
            }
            else
            {
                this.wolfAnim.CrossFade("Lunge_forward_leap_on_gallop");
            }
            this.audio.volume = this.biteVolume;
            this.audio.PlayOneShot(this.biteSound);
        }
        else if (act == WolfAction.Eat)
        {
            // A wolf already at full health and energy leaves without eating. The yield break
            // skips the end of the method, so currentAction is not changed.
            if (this.phys.isFullHealth() && this.phys.isFullEnergy())
            {
                //player doesn't need to eat
                yield break;
            }
            else
            {
                this.boid.SuspendMovementAnimation(true);
                this.audio.clip = this.eatSound;
                // Bite requests Eat every frame, so the eating sound is only started when it is
                // not already playing.
                if (!this.audio.isPlaying)
                {
                    this.audio.volume = this.eatVolume;
                    this.audio.Play();
                }

                this.wolfAnim.CrossFade("Eating_posture", 0);
            }
        }
        else if (act == WolfAction.WagTail)
        {
            this.wolfAnim.CrossFade("Tail_motion", 0);
            UnityScript.Lang.UnityRuntimeServices.Invoke(UnityEngine.GameObject.Find("RallyManager").GetComponent(typeof(Rally)), "RegisterAffiliativeBehavior", new object[] { this.gameObject }, typeof(UnityEngine.MonoBehaviour));
        }
        else if (act == WolfAction.Bow)
        {
            this.howler.clip = this.bowWhineSound;
            this.howler.Play();
            this.wolfAnim.CrossFade("Crouch_only", 0);
            UnityScript.Lang.UnityRuntimeServices.Invoke(UnityEngine.GameObject.Find("RallyManager").GetComponent(typeof(Rally)), "RegisterAffiliativeBehavior", new object[] { this.gameObject }, typeof(UnityEngine.MonoBehaviour));
        }
        else if (act == WolfAction.Backwards)
        {
        }

        //done
        this.prevAction = this.currentAction;
        this.currentAction = act;
    }

    /// <summary>
    /// Needs both the bite flag and a target. During the after-action delay the flag is still set
    /// but targetPhys has been cleared, so this returns false.
    /// </summary>
    public static bool isBiting()
    {
        return WolfWalker.singleton.isInBiteProcess && WolfWalker.singleton.targetPhys;
    }

    public void RefreshCarcassObject(UnityEngine.GameObject carcass)
    {
        Cursor3D.singleton.activeActionZone = (ActionZone)carcass.GetComponent(typeof(ActionZone));
    }

    /// <summary>
    /// While biting an elk, casts from a point ahead of and above the WolfBite child toward the
    /// target zone. Only the action-zone layer is hit, within 5 units. The wolf is shifted by the
    /// whole distance to the hit point, which puts that cast point on the zone's surface. It runs
    /// in LateUpdate, after Update has run.
    /// </summary>
    public void LateUpdate()
    {
        //move player towards animal, if they are biting
        if (this.isInBiteProcess && this.targetPhys && this.targetPhys.isElk() && this.targetZone)
        {
            UnityEngine.Vector3 bitingBone = this.wolfBiteZone.position + new UnityEngine.Vector3(0, this.castZoneVerticalOffset, 0) + this.wolfBiteZone.transform.TransformDirection(UnityEngine.Vector3.forward * this.castZoneForwardOffset);
            UnityEngine.Vector3 targetBone = this.targetZone.transform.position;

            UnityEngine.Debug.DrawLine(bitingBone, targetBone, UnityEngine.Color.red);

            UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
            if (UnityEngine.Physics.Raycast(
                        bitingBone,
                        targetBone - bitingBone,
                        out hit,
                        5f,
                        Layers.CreateInclusiveMask(new int[] { Layers.actionZones })
                    ))
            {
                UnityEngine.Vector3 dispDistance = hit.point - bitingBone;
                UnityEngine.Debug.DrawRay(bitingBone, dispDistance, UnityEngine.Color.yellow);
                UnityEngine.Debug.DrawRay(hit.point, hit.normal * 10, UnityEngine.Color.blue);

                this.transform.position = this.transform.position + dispDistance;
            }
        }
    }

    /// <summary>
    /// Raises the shared flag so a running Bite breaks on its next frame. It clears the cursor's
    /// zone and the singleton's target, which is not necessarily this instance's.
    /// </summary>
    public void InterruptBite()
    {
        WolfWalker.biteInterrupt = true;
        Cursor3D.singleton.activeActionZone = null;
        singleton.targetPhys = null;
        this.isInBiteProcess = false;
    }

    /// <summary>
    /// Acts on Cursor3D's active zone. A living creature's zone with a Bite action gets an initial
    /// attack, then sustained damage until a stop condition. A carcass zone with an Eat action is
    /// eaten for eating_Duration seconds. Normal paths end with the after-action delay before
    /// isInBiteProcess is cleared; early exits clear it at once.
    /// </summary>
    public IEnumerator Bite()
    {

        this.targetZone = Cursor3D.singleton.activeActionZone;

        //where we're aiming with the mouse
        if (this.targetZone) if ((this.targetZone.transform.position - this.wolfBiteZone.transform.position).magnitude > this.maxBiteRange)
        {
            this.isInBiteProcess = false;
            yield break;
        }
        // The zone has to belong to the creature under the cursor, meaning its root is the hovered
        // creature's transform.
        if (Cursor3D.hoverCreature && Cursor3D.hoverCreature.transform && this.targetZone && this.targetZone.transform.root == Cursor3D.hoverCreature.transform) //is it a living creature?
        {
            if (this.targetZone.actionIsAvailable("Bite"))
            {


                //is it an animal?
                UnityEngine.Transform target = Cursor3D.hoverCreature.transform;
                this.targetPhys = (Physiology)target.GetComponent("Physiology");
                this.targetCreature = (CreatureFSM)target.GetComponent(typeof(CreatureFSM));

                //calc attack duration
                float playerAttackForce = 1;
                float playerStrength = this.phys.AttackForce();
                float animalStrength = this.targetPhys.DefenseForce();
                float attackforceTimer = playerAttackForce;
                if (playerStrength >= animalStrength)
                    attackforceTimer = playerAttackForce + (playerStrength - animalStrength);
                else
                    attackforceTimer = playerAttackForce;

                if (this.currentAction == WolfAction.Gallop ||
                    this.currentAction == WolfAction.Trot)
                {
                    StartCoroutine_Auto(this.ChangeAction(WolfAction.GallopBite));
                }
                else
                {
                    StartCoroutine_Auto(this.ChangeAction(WolfAction.Bite));
                }

                this.isInBiteProcess = true;
                WolfWalker.biteInterrupt = false;

                target.SendMessage("OnBitten", this.transform);

                //do the initial damage
                if (this.targetZone.canTakeDamage) this.phys.DoAttack(this.initialBiteDamage, this.initialBiteDrain, this.targetPhys);
                else
                {
                    this.phys.UseEnergy(this.initialBiteDrain);
                }

                //wait
                while (true)
                {
                    //check if biting should stop
                    if (this.phys.isLowBiteEnergy(this.targetCreature.biteEnergyDrainMultiplier))
                    {
                        Messenger.PostDebug("Bite Ending - low energy");
                        break;
                    }
                    if (UnityEngine.Input.GetAxis("Vertical") <= 0) //buttons can't check mouse clicks, so 2-stage instead
                    {
                        Messenger.PostDebug("Bite ending - user input");
                        break;
                    }
                    // A missing Physiology on the target is taken to mean the creature has died.
                    if (!target.GetComponent(typeof(Physiology)))
                    {
                        Messenger.PostDebug("Bite ending - creature dead");
                        break;
                    }
                    if (WolfWalker.biteInterrupt)
                    {
                        Messenger.PostDebug("Bite ending - bite interrupt");
                        break;
                    }
                    if (attackforceTimer <= 0)
                    {
                        Messenger.PostDebug("Bite ending - attack/defense force timeout");
                        break;
                    }
                    if (this.targetZone)
                    {
                        //calc the differences between the wolf and the target
                        UnityEngine.Vector3 targetPos = this.targetZone.transform.position;
                        targetPos.y = 0;
                        UnityEngine.Vector3 myPos = this.transform.position;
                        myPos.y = 0;

                        //calc the damage hook-up
                        if (this.targetZone.canTakeDamage) this.phys.DoAttack(this.sustainedDamagePerSecond * UnityEngine.Time.deltaTime, this.bitingEnergyDrain * UnityEngine.Time.deltaTime, this.targetPhys);
                        else
                        {
                            this.phys.UseEnergy(this.bitingEnergyDrain * UnityEngine.Time.deltaTime);
                        }

                        attackforceTimer -= UnityEngine.Time.deltaTime;

                        //check the animation
                        if (this.targetPhys.isElk())
                        {
                            if ((this.isHighQualityModel && //high
                                this.wolfAnim["Lunge_forward_bite"].normalizedTime >= this.bitingAnimationPausePoint)
                                || this.wolfAnim["Lunge_forward_leap_on_gallop"].normalizedTime >= this.bitingAnimationPausePoint)
                            {
                                //pause the animation & go staccato if needed (both)
                                if (this.isHighQualityModel)
                                {
                                    this.wolfAnim["Lunge_forward_bite"].weight = 0.5f;
                                    this.wolfAnim["Lunge_forward_bite"].speed = 0.0f;
                                }
                                else
                                {
                                    this.wolfAnim["Lunge_forward_leap_on_gallop"].weight = 0.5f;
                                    this.wolfAnim["Lunge_forward_leap_on_gallop"].speed = 0.0f;
                                }
                                this.wolfAnim["Hang_on_rear_walk_forward"].weight = 1.0f;
                                this.wolfAnim.CrossFade("Hang_on_rear_walk_forward");
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                    yield return null;
                }
                //relax the player
                WolfWalker.biteInterrupt = false;
                this.targetPhys = null;
                if (this.isHighQualityModel)
                {
                    this.wolfAnim["Lunge_forward_bite"].weight = 0.0f;
                    this.wolfAnim["Lunge_forward_bite"].speed = 1.0f;
                }
                else
                {
                    this.wolfAnim["Lunge_forward_leap_on_gallop"].weight = 0.0f;
                    this.wolfAnim["Lunge_forward_leap_on_gallop"].speed = 1.0f;
                }
                this.wolfAnim["Hang_on_rear_walk_forward"].weight = 0.0f;
            }

            // Stops the hang clip even when the zone offered no Bite action.
            this.wolfAnim.Stop("Hang_on_rear_walk_forward");
        }
        else if (this.targetZone && this.targetZone.actionIsAvailable("Eat"))    	//is it a non-living object?
        {
            ActionZone hover = this.targetZone;
            UnityEngine.Transform carcassRoot = hover.transform.root;
            Carcass hoverCarcass = (Carcass)hover.GetComponent(typeof(Carcass));

            // An Eat zone without a Carcass component ends the attempt at once.
            if (!hoverCarcass)
            {
                this.isInBiteProcess = false;
                this.targetPhys = null;
                yield break;
            }

            //quick exit if neither physiology nor food is needed
            if (this.phys.isFullHealth() && this.phys.isFullEnergy())
            {
                //show message for ~1 second
                this.meters.StartCoroutine_Auto(this.meters.ShowFullMessage());

                this.isInBiteProcess = false;
                this.targetPhys = null;
                yield break;
            }
            // Moving forward, or a carcass with no food points left, cancels eating before it
            // starts.
            if (this.localMovement > 0 || hoverCarcass.foodPoints == 0)
            {
                this.isInBiteProcess = false;
                this.targetPhys = null;
                yield break;
            }


            StartCoroutine_Auto(this.ChangeAction(WolfAction.Eat));

            Messenger.PostDebug("starting to eat @" + UnityEngine.Time.time);
            // Food eaten per second, which also equals health and energy recovered per second, as
            // Recover is given the same amount.
            float eatingRate = this.eating_Consumption / this.eating_Duration;
            float timePassed = 0;
            while (timePassed < this.eating_Duration)
            {
                this.boid.SuspendMovementAnimation(true);
                // Eat is requested again every frame to hold the posture. ChangeAction does not
                // restart the eating sound while it plays.
                this.StartCoroutine_Auto(this.ChangeAction(WolfAction.Eat));
                if (!this.phys.isFullHealth() || !this.phys.isFullEnergy())
                {
                    // A frame with recent damage, forward input or an empty carcass eats nothing,
                    // but the timer below still advances.
                    if (!this.phys.wasDamaged() && this.localMovement <= 0 && hoverCarcass.foodPoints > 0)
                    {
                        carcassRoot.SendMessage("OnBitten", this.transform, UnityEngine.SendMessageOptions.DontRequireReceiver);
                        if (hoverCarcass)
                        {
                            // OnBitten goes to the carcass root and, when the Carcass component
                            // sits on another object, to that object too.
                            if (hoverCarcass.transform != carcassRoot)
                    	    {
                                hoverCarcass.SendMessage("OnBitten", this.transform, UnityEngine.SendMessageOptions.DontRequireReceiver);
                            }
                            hoverCarcass.Eat(eatingRate * UnityEngine.Time.deltaTime);
                            this.phys.Recover(eatingRate * UnityEngine.Time.deltaTime);
                        }
                    }
                }

                yield return null;

                // Stops early only when another action has taken over and there is movement input.
                if (this.currentAction != WolfAction.Eat && this.localMovement != 0)
                {
                    break;
                }
                timePassed += UnityEngine.Time.deltaTime;
            }
            Messenger.PostDebug("eating finished @" + UnityEngine.Time.time);

            this.boid.SuspendMovementAnimation(false);
            StartCoroutine_Auto(ChangeAction(WolfAction.Idle));
        }

        // isInBiteProcess stays true for afterActionDelayDuration seconds, 2.5 by default, so
        // Update refuses new bites in that time.
        this.afterActionDelayIsActive = true;
        yield return new UnityEngine.WaitForSeconds(this.afterActionDelayDuration);
        this.afterActionDelayIsActive = false;
        this.isInBiteProcess = false;
    }

    public bool GetIsDead()
    {
        return this.isDead;
    }

    /// <summary>
    /// A networked owned copy asks every peer to destroy it through a buffered RPC on the boid's
    /// view; otherwise the object is destroyed only here.
    /// </summary>
    public void DestroyMe()
    {
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && this.networkView.isMine)
        {
            this.boid.networkView.RPC("NetworkDestroyBoid", UnityEngine.RPCMode.AllBuffered, this.networkView.viewID);
        }
        else
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Stops the wolf, plays the fall clip and sound, and waits for the death camera or for 2
    /// seconds. For the local player it then builds a replacement wolf at a respawn point, hands
    /// over the singleton, the mate and the controls, and re-fires zone triggers. Any other copy
    /// reports a lone wolf death and destroys itself.
    /// </summary>
    public IEnumerator Death()
    {
        // Setting isDead first makes Update return early from the next frame on.
        this.isDead = true;
        this.boid.SuspendMovementAnimation(true);
        this.boid.SetBoidDisabled(true);
        if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
        {
        // The player's cursor state is cleared and the reticle hidden so that nothing stays locked
        // on the dead wolf.
        Cursor3D.singleton.activeActionZone = null;
        Cursor3D.autopilotTarget = null;
        Cursor3D.hoverCreature = null;
        Cursor3D.singleton.gameObject.SetActiveRecursively(false);
        }
        this.audio.Stop();
        this.wolfAnim.Stop();
        this.wolfAnim.CrossFade("Fall_down_die");
        this.audio.volume = this.fallVolume;
        this.audio.PlayOneShot(this.fallSound);

        //Move camera to the wolf
        if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
        {
            yield return UnityScript.Lang.UnityRuntimeServices.Invoke(
                this.GetComponent(typeof(WolfCamera)),
                "MoveCameraToObserver",
                new object[] {
                    this.deathCameraDestination
                    },
                    typeof(UnityEngine.MonoBehaviour));
        }
        else
        {
            yield return new UnityEngine.WaitForSeconds(2);
        }


        //determine if we are the wolf being controlled by the player
        bool playerWolfDeath = false;
        if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) || this.networkView.isMine)
        {
            playerWolfDeath = false;



            //calculate spawn next player position
            float spawnXLimit_min = UnityEngine.GameObject.Find("Outer fence 2k/Left").transform.position.x;
            float spawnXLimit_max = UnityEngine.GameObject.Find("Outer fence 2k/Right").transform.position.x;

            UnityEngine.Transform spawnPos = UnityEngine.GameObject.Find("WolfPlayerSpawn").transform;
            spawnPos.position = this.gameObject.transform.position;
            spawnPos.position = new UnityEngine.Vector3(UnityEngine.Mathf.Clamp(spawnPos.position.x - this.respawnBehindDistance, spawnXLimit_min + 2.0f, spawnXLimit_max - 2.0f), spawnPos.position.y, spawnPos.position.z);

            //put reticle back on screen
            Cursor3D.singleton.gameObject.SetActiveRecursively(true);

            //normalize the camera
            UnityEngine.Camera.main.transform.localPosition = UnityEngine.Vector3.zero;
            UnityEngine.Quaternion cameraRotation = UnityEngine.Camera.main.transform.localRotation;
            cameraRotation.eulerAngles = UnityEngine.Vector3.zero;
            UnityEngine.Camera.main.transform.localRotation = cameraRotation;

            if (!Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
            {
                //make a new offline wolf
                UnityEngine.GameObject pWolf = (UnityEngine.GameObject)UnityScript.Lang.UnityRuntimeServices.Invoke(
                    NetworkController.main,
                    "CreateOfflineWolf",
                    new object[] { }, typeof(UnityEngine.MonoBehaviour));

                // The offline replacement becomes the singleton and inherits the mate, which is
                // told about its new partner.
                WolfWalker.singleton = (WolfWalker)pWolf.GetComponent(typeof(WolfWalker));

                //set mate
                if (this.mate)
                {
                    WolfWalker.singleton.mate = this.mate;
                    this.mate.BroadcastMessage("SetMate", pWolf.transform);
                }

            }
            else if (this.networkView.isMine)
            {
                UnityEngine.GameObject pWolf = (UnityEngine.GameObject)UnityScript.Lang.UnityRuntimeServices.Invoke(
                    NetworkController.main,
                    "CreateNetworkWolf",
                    new object[] { }, typeof(UnityEngine.MonoBehaviour));

                //set the new player windows
                WolfWalker.singleton = (WolfWalker)pWolf.GetComponent(typeof(WolfWalker));
            }

            //put the controls back online
            Cursor2D.singleton.ResetPC((PlayerControlState)WolfWalker.singleton.gameObject.GetComponent(typeof(PlayerControlState)));
            this.meters.SetHealth(1);
            this.meters.SetEnergy(1);
            playerWolfDeath = true;
        }
        else
        {
            playerWolfDeath = false;
        }


        if (playerWolfDeath)
        {
            // Mission zones whose bounds contain the place of death get OnTriggerEnter with the
            // new wolf's collider. Creature triggers get it as well, including ones that listed
            // the dead wolf, so they react to the replacement.
            MissionZoneTrigger[] zones = (MissionZoneTrigger[])UnityEngine.Object.FindObjectsOfType(typeof(MissionZoneTrigger));

            foreach (MissionZoneTrigger zone in zones)
            {
                if (Convert.ToBoolean(RuntimeServices.Invoke(RuntimeServices.GetProperty(zone.collider, "bounds"), "Contains", new object[] { this.transform.position })))
                {
                    zone.OnTriggerEnter(WolfWalker.singleton.collider);
                }
            }

            //re-open triggers near the player
            CreatureTrigger[] triggers = (CreatureTrigger[])UnityEngine.Object.FindObjectsOfType(typeof(CreatureTrigger));
            foreach (CreatureTrigger trigger in triggers)
            {
                if (Convert.ToBoolean(RuntimeServices.Invoke(RuntimeServices.GetProperty(trigger.collider, "bounds"), "Contains", new object[] { this.transform.position }))
                    || trigger.GetTriggerCreatures().Contains(this.gameObject))
                {
                    trigger.OnTriggerEnter(WolfWalker.singleton.collider);
                }
            }


            //position the new wolf
            yield return new UnityEngine.WaitForSeconds(2);
            this.missionManager.RegisterEvent(MissionFSM.Event.PlayerRespawned);
        }
        else
        {
            //register the wolf death
            this.missionManager.RegisterEvent(MissionFSM.Event.LoneWolfDeath);
            this.DestroyMe();
        }
        yield return null;
    }

    /// <summary>
    /// Returns the ActionZone under tp nearest to the WolfBite child, or null if there are none.
    /// Zones 999 or more units away are never chosen.
    /// </summary>
    public ActionZone GetClosestActionZone(UnityEngine.Transform tp)
    {
        UnityEngine.Component[] zones = tp.GetComponentsInChildren(typeof(ActionZone));
        float distance = 999;
        float lastDist = 0;
        ActionZone retZone = null;
        retZone = null; distance = 999; lastDist = 0;
        foreach (UnityEngine.Component a in zones)
        {
            lastDist = (a.transform.position - this.wolfBiteZone.position).magnitude;
            if (lastDist < distance)
            {
                retZone = (ActionZone)a;
                distance = lastDist;
            }
        }
        return retZone;
    }

    /// <summary>
    /// On an owned or offline copy: entering an Autopilot Zone with no current lock looks for the
    /// nearest ancestor with a Physiology. If that creature is alive, the wolf locks onto its
    /// closest action zone and the mate is asked to help. Entering a carcass trigger locks onto
    /// that carcass's zone instead.
    /// </summary>
    public void OnTriggerEnter(UnityEngine.Collider coll)
    {
        //only run on an owned copy
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !this.networkView.isMine) return;

        if (coll.gameObject.name == "Autopilot Zone" && !this.pc.HasLock())
        {
            UnityEngine.Transform stp = coll.gameObject.transform;
            // Climbs parent by parent; if no ancestor has a Physiology, stp ends as null and
            // nothing happens.
            while (stp != null && !stp.GetComponent(typeof(Physiology)))
            {
                stp = stp.parent;
            }
            if (stp)
            {
                Cursor3D.hoverCreature = (Physiology)stp.GetComponent(typeof(Physiology));

                //what if they are in a ghost state?
                if (Cursor3D.hoverCreature.health > 0)
                {
                    // The zone nearest the bite point becomes the active target for the next Bite.
                    Cursor3D.singleton.activeActionZone = this.GetClosestActionZone(stp);

                    //update mate state
                    if (this.mate)
                        UnityScript.Lang.UnityRuntimeServices.Invoke(
                            this.mate.GetComponent(typeof(MateFSM)),
                            "HelpWith",
                            new object[] { Cursor3D.hoverCreature.transform },
                            typeof(UnityEngine.MonoBehaviour));

                    this.pc.SetLock(coll.transform);
                    this.lastLock = coll.transform;
                    // Only elk report the bite-zone-entered mission event.
                    if (Cursor3D.hoverCreature.isElk()) this.missionManager.RegisterEvent(MissionFSM.Event.ElkBiteZoneEntered);


                }
            }
        }
        else if (coll.gameObject.GetComponent(typeof(Carcass)))
        {
            Cursor3D.singleton.activeActionZone = (ActionZone)coll.gameObject.GetComponent(typeof(ActionZone));
            this.pc.SetLock(coll.transform);
            this.missionManager.RegisterEvent(MissionFSM.Event.CarcassBiteZoneEntered);
        }


    }

    /// <summary>
    /// Keeps locks current while the wolf stays inside triggers. A locked creature at 1 health or
    /// less that has a Carcass child has its target switched to the carcass zone. A lost creature
    /// lock comes back 0.4 seconds after the cursor's mouse-moved window. A lost carcass lock comes
    /// back after reclaimCarcassLockTime.
    /// </summary>
    public void OnTriggerStay(UnityEngine.Collider coll)
    {
        //only run on an owned copy
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !this.networkView.isMine) return;

        if (coll.gameObject.name == "Autopilot Zone" && this.pc.GetLockTarget() == coll.transform)
        {
            //prevent lock to dead thing
            if (Cursor3D.hoverCreature
                && Cursor3D.hoverCreature.health <= 1
                && Cursor3D.hoverCreature
                && Cursor3D.hoverCreature.GetComponentInChildren(typeof(Carcass)))
            {
                UnityEngine.GameObject tempCarcass = (UnityEngine.GameObject)RuntimeServices.Coerce(RuntimeServices.GetProperty(Cursor3D.hoverCreature.GetComponentInChildren(typeof(Carcass)), "gameObject"), typeof(UnityEngine.GameObject));
                if (tempCarcass)
                    Cursor3D.singleton.activeActionZone = (ActionZone)tempCarcass.GetComponent(typeof(ActionZone));
            }
        }
        else if (coll.gameObject.name == "Autopilot Zone" && this.lastLock == coll.transform)
        {
            //pull the lock back, if nothing else was found
            if (!this.pc.HasLock() &&
                    UnityEngine.Time.time > Cursor3D.singleton.mouseMovedTimer + Cursor3D.singleton.mouseMovedTime + 0.4f)
            {
                // Re-locking uses the zone root's Physiology, not a parent walk like
                // OnTriggerEnter's.
                Cursor3D.hoverCreature = (Physiology)coll.transform.root.gameObject.GetComponent(typeof(Physiology));
                Cursor3D.singleton.activeActionZone = this.GetClosestActionZone(coll.transform.root);
                this.pc.SetLock(coll.transform);
            }

        }
        else if (coll.gameObject.GetComponent(typeof(Carcass)) &&
                 UnityEngine.Time.time > Cursor3D.singleton.mouseMovedTimer + Cursor3D.singleton.mouseMovedTime + this.reclaimCarcassLockTime)
        {
            //reclaim the lock
            Cursor3D.singleton.activeActionZone = (ActionZone)coll.gameObject.GetComponent(typeof(ActionZone));
            this.pc.SetLock(coll.transform);
        }
    }

    /// <summary>
    /// Leaving the locked Autopilot Zone releases the lock and, for an elk, reports the exit.
    /// Leaving one while nothing is locked reports AutoMissCritterDead and clears the cursor.
    /// Leaving a carcass always releases the lock and clears the cursor.
    /// </summary>
    public void OnTriggerExit(UnityEngine.Collider coll)
    {
        //only run on an owned copy
        if (Convert.ToBoolean(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !this.networkView.isMine) return;

        if (coll.gameObject.name == "Autopilot Zone")
        {
            if (this.pc.GetLockTarget() == coll.transform)
            {
                this.pc.ReleaseLock();

                if (Cursor3D.hoverCreature && Cursor3D.hoverCreature.isElk()) this.missionManager.RegisterEvent(MissionFSM.Event.ElkBiteZoneExited);
            }
            else if (!this.pc.HasLock())
            {
                this.missionManager.RegisterEvent(MissionFSM.Event.AutoMissCritterDead);
                Cursor3D.singleton.activeActionZone = null;
                Cursor3D.hoverCreature = null;
            }
        }
        else if (coll.GetComponent(typeof(Carcass)))
        {
            this.pc.ReleaseLock();
            Cursor3D.singleton.activeActionZone = null;
            Cursor3D.hoverCreature = null;
        }
    }
}
