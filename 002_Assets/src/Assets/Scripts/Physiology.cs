/*
 * Holds a creature's vital stats (health, energy, hunger, panic, aggressiveness) and advances them
 * in LateUpdate, where health and energy regenerate, gait-based stamina drains energy, and changes
 * are reported to sibling components through SetHealthPercentage and SetEnergyPercentage messages.
 * Hits go through Damage, which broadcasts a Death message once when a hit reaches the remaining
 * health; the Death handler here reports elk and hare kills to the mission manager and disables
 * the component. Under networking, OnSerializeNetworkView syncs health and energy and replays
 * incoming drops as Damage, holding them back until Start has run.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class Physiology : MonoBehaviour
{
	/// General properties
	public string creatureName;
	public Sex sex;
	public CreatureType creatureType = CreatureType.Wolf;
	
    public string packName;
	public int experience = 0;
	
	/// Battle Stats
	public float strength = 5;
	public float attackModifier = 15;
	public float aggressiveness = 0;		// Altered by amount of energy, health, potency, etc
	public float naturalAggressiveness = 0;	// Only altered by potency
	
	public bool isHome = false;
	
	/// Health
	public float health = 0;
	/// <summary>
	/// Set by SetHealthFraction; Death squares it to size the value registered for a male elk kill.
	/// </summary>
	private float startingHealthPercentage = 0;
	public float maxHealth = 100;
	public float healthRecoveryRate = 0;
	public float goodHealthThreshold = 75f;
	public float lowHealthThreshold = 40f;
	public float veryLowHealthThreshold = 15f;
	/// <summary>
	/// Time.time of the last non-lethal hit; wasDamaged measures damageTimeout from it.
	/// </summary>
	private float wasDamagedTime = 0;

	public GameObject deathMessageBroadcaster;
	public float startingHunger = 0;	// This is the starting hunger level - at 100, alpha must be fed
	public float hungerBuildPerSecond = 0.2f; // 600secs; to get to 100%
	public float satedTimeInSeconds = 300;		// In seconds - 5mins
	private float satedUntil = 0; 		// once current time reaches this time, sated time ends
	public float hunger = 0;
	public GameObject carcassObject;
	
	public float damageTimeout = 1;
	
	/// <summary>
	/// Awake turns this into netUpdateInterval, e.g. 2 gives 0.5 seconds between network exchanges.
	/// </summary>
	public int networkUpdateFrequency = 2;
	private float lastNetUpdate = 0;
	private float netUpdateInterval;
	
	private float startDamage = 0; // when damaged before network would be fully startup

	private StrangerWolfTrigger swTrigger;
	private object actionZones;
	
	/// <summary>
	/// Latches on the first lethal Damage so Death is broadcast once; later calls fall through to
	/// plain subtraction.
	/// </summary>
	private bool deathBroadcasted = false;
	/// <summary>
	/// Set by the NetworkDeath RPC so Death does not send the announcement back out.
	/// </summary>
	private bool networkDeath = false;
	
	/// <summary>
	/// Latch that ends every extra DoLowHealth coroutine at once, since LateUpdate starts one each
	/// frame.
	/// </summary>
	private bool healthIsLow = false;

	/// Energy
	public float energy;
	public float maxEnergy = 100f;
	public float lowEnergyThreshold = 45f;
	public float veryLowEnergyThreshold = 5f;
	public float energyRecoveryRate = 0.5f;
	private bool energyIsLow = false;

	/// Biting energy
	public float lowBiteEnergyThreshold = 30;
	
	/// Hunger
	private bool hungry = true; // set to false when food is next eaten
	
	/// Panic mode - all defensive reactions from wolves towards wolfwalker
	private float panic;
	public float panicRecoveryRate = 0.5f;
	public float panicThreshold = 10;

	public Transform[] targetPoints;
	
	/// <summary>
	/// A health of 0 counts as unset and becomes maxHealth; Start repeats the same check.
	/// </summary>
	public void Awake() {
		netUpdateInterval = 1f / networkUpdateFrequency;
		if (health == 0)
			health = maxHealth;
	
		// Hunger
		hunger = startingHunger;
	}
	
	/// <summary>
	/// The mate takes the player's stamina modifier, so its energy drain scales like the player's,
	/// and the opposite sex.
	/// </summary>
	public void SetupMate(Physiology playerPhys, string mateName, float mateHealth, float mateEnergy) {
		staminaEnergyModifier = playerPhys.staminaEnergyModifier;
		sex = (playerPhys.sex == Sex.Male) ? Sex.Female : Sex.Male;
		creatureName = mateName;
		health = mateHealth;
		energy = mateEnergy;
	}
	
	/// <summary>
	/// True once Start has run; before that, network health drops are held in startDamage rather
	/// than applied.
	/// </summary>
	bool startFinished = false;
	
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		// Calls inside netUpdateInterval of the last exchange neither write nor read the stream.
		if(lastNetUpdate + netUpdateInterval > Time.time)
			return;

		if(stream.isWriting )
		{
			stream.Serialize(ref health);
			stream.Serialize(ref energy);
		} else {
		
			var newHealth = 0f;
			var newEnergy = 0f;
			stream.Serialize(ref newHealth);
			stream.Serialize(ref newEnergy);
			
			// Only a drop counts as a hit: local 80 and received 65 run Damage(15), and the
			// assignment below then sets the same 65. Before Start has finished, the 15 is stored
			// and replayed one second later.
			if(newHealth < health) { // only if lower than before
				if(startFinished)
					Damage(health - newHealth);  // take damage
				else {
					startDamage = health - newHealth;
					Invoke("StartupDamage", 1);
				}
			}

			health = newHealth;
			energy = newEnergy;
		}
		
		lastNetUpdate = Time.time;
	}

	
	public void StartupDamage() {
		// Credits WolfWalker.singleton as the last attacker on the DeadState, if one is attached.
		DeadState state = (DeadState)GetComponent(typeof(DeadState));
		
		if(state)
			state.SetLastAttacker(WolfWalker.singleton.transform);
	
		health += startDamage;		// the network state already lowered it: Damage lowers it once (and kills at 0)
		Damage(startDamage);
	}
	
	
	/// SOCIAL ///

	public StrangerWolfTrigger GetSWTrigger() {
		return swTrigger;
	}
	
	public void SetSWTrigger(StrangerWolfTrigger trig) {
		swTrigger = trig;
	}
	
	public object GetActionZones() {
		return actionZones;
	}


	// RPC CALLS //
	[RPC]
	public void DoNetworkAttack(NetworkViewID viewID, float dmgAmount) {
		// RPCMode.AllBuffered delivers this to every peer including late joiners; only the peer
		// owning the target view applies the damage.
		if(viewID.isMine)
			((Physiology) NetworkView.Find(viewID).gameObject.GetComponent(typeof(Physiology))).Damage(dmgAmount);
	}


	// RPC CALLS END //
	
	public void DoAttack(float dmgAmount, float energyUsed, Physiology targetPhys) {
	
		// Offline play or called by owner - easy!
		if( (Network.isClient || Network.isServer) && targetPhys.networkView.isMine || !Network.isClient && !Network.isServer) {
			// Taken when offline, or when this peer owns the target, so the owner's health change
			// then travels through OnSerializeNetworkView.
			targetPhys.Damage(dmgAmount);
			UseEnergy(energyUsed);
		} else { // do a network based attack in 3 steps. Local damage first, networked damage and RPC of new damage
			// Otherwise the hit is applied locally right away and also sent by RPC so the target's
			// owner applies it on its side.
			UseEnergy(energyUsed);
			targetPhys.Damage(dmgAmount);
			networkView.RPC("DoNetworkAttack", RPCMode.AllBuffered, targetPhys.networkView.viewID, dmgAmount);
		}

	}

	public void Damage(float amt) {
		// A hit at least equal to remaining health is lethal: with health 10, amt 10 sets health
		// to 0 and broadcasts Death, while amt 9 leaves 1 and stamps wasDamagedTime.
		if (!deathBroadcasted && amt >= health) {
			deathBroadcasted = true;
			
			health = 0;

			// Without an assigned broadcaster the message goes to this object and its children.
			if(!deathMessageBroadcaster)
				deathMessageBroadcaster = gameObject;

			deathMessageBroadcaster.BroadcastMessage("Death",SendMessageOptions.DontRequireReceiver);
			// If the Death handler has disabled this component, LateUpdate stops running, so the 0
			// fraction is reported here.
			SendMessage("SetHealthPercentage", health / maxHealth, SendMessageOptions.DontRequireReceiver);
		} else {
			health -= amt;
			wasDamagedTime = Time.time;
		}
	}
	
	public void Kill() {
		// Damage equal to current health always takes the lethal branch unless death was already
		// broadcast.
		Damage(health);
	}
	
	public bool isElk() {
		return creatureType == CreatureType.Elk;
	}
	
	public bool isHare() {
		return creatureType == CreatureType.Hare;
	}
	
	
	public bool isWolf() {
		return creatureType == CreatureType.Wolf;
	}

	[RPC]
	public void NetworkDeath(NetworkViewID vid) {
		// The flag only counts if it arrives before this peer's own lethal Damage, since
		// deathBroadcasted is already set afterwards.
		if(!deathBroadcasted && vid == networkView.viewID)
			networkDeath = true;
	}
	
	public void Death() {
		// register death with social manager
		if(isElk()) {
			// Non-female elk are worth 500 times the square of their starting health fraction,
			// females a flat 100; a male set to 0.8 gives 500 × 0.64 = 320, and without
			// SetHealthFraction the fraction stays 0.
			var amt = (sex != Sex.Female) ? (500 * startingHealthPercentage * startingHealthPercentage) : 100;
			MissionFSM.main.RegisterElkDeath(transform, amt);
		}
		else if(isHare())
			MissionFSM.main.RegisterHareDeath(transform);
	
		// When networking and no peer has announced this death yet, it is sent to the others,
		// buffered for late joiners; both branches stop this component's updates.
		if(RuntimeServices.ToBool(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !networkDeath) {
			networkView.RPC("NetworkDeath", RPCMode.OthersBuffered, networkView.viewID);
			enabled = false; // wait for RPC to kill or not
		}
		else
			enabled = false;
	}
	
	public void SetHealthFraction(float frac) {
		health = maxHealth * frac;
		startingHealthPercentage = frac;
	}
	
	public bool isFullHealth() {
		// Exact equality is reachable because LateUpdate clamps regeneration to maxHealth.
		return health == maxHealth;
	}

	public bool isGoodHealth() {
		return health > goodHealthThreshold;
	}

	public bool isLowHealth() {
		return health < lowHealthThreshold;
	}

	public bool isVeryLowHealth() {
		return health < veryLowHealthThreshold;
	}
	
	public bool wasDamaged() {
		// With a hit at 10.0 and a timeout of 1, this reports true until 11.0.
		if( Time.time < wasDamagedTime + damageTimeout)
			return true;
		return false;
	}
	
	public float getHealthFraction() {
		return health / maxHealth;
	}
	
	/// <summary>
	/// Of the coroutines LateUpdate starts each frame, only the one that sets healthIsLow stays
	/// alive; it repeats a low or very-low message every two seconds until health climbs back to
	/// lowHealthThreshold, then sends OnRecoveredHealth.
	/// </summary>
	public IEnumerator DoLowHealth() {
		if(health <= lowHealthThreshold && !healthIsLow) {
			healthIsLow = true;

			while(health < lowHealthThreshold) {
				if(isVeryLowHealth())
					SendMessage("OnVeryLowHealth", getHealthFraction(), SendMessageOptions.DontRequireReceiver);
				else
					SendMessage("OnLowHealth", getHealthFraction(), SendMessageOptions.DontRequireReceiver);

				yield return new WaitForSeconds(2);
			}
			
			healthIsLow = false;
			SendMessage("OnRecoveredHealth", getHealthFraction(), SendMessageOptions.DontRequireReceiver);
		}
		
		yield break;
	}
	
	// WOLF ENERGY //
	
	public void UseEnergy(float amt) {
		// Energy is floored at 0.
		energy = Mathf.Max(0, energy - amt);
	}
	
	public bool isFullEnergy() {
		return energy == maxEnergy;
	}
	
	public bool isLowBiteEnergy(float multiplier) {
		// multiplier sets how far below full the cutoff sits: with max 100 and threshold 30, 1
		// gives 30, 0.5 gives 65 and 0 gives 100.
		return energy < maxEnergy - (maxEnergy - lowBiteEnergyThreshold) * multiplier;
	}

	public bool isLowEnergy() {
		// Reads the DoLowEnergy latch rather than energy, so it stays true until energy reaches
		// lowEnergyThreshold again.
		return energyIsLow;
	}

	public bool isVeryLowEnergy() {
		return energy < veryLowEnergyThreshold;
	}
	
	public float getEnergyFraction() {
		return energy / maxEnergy;
	}
	
	/// <summary>
	/// Mirrors DoLowHealth for energy, with its own latch in energyIsLow.
	/// </summary>
	public IEnumerator DoLowEnergy() {
		if(energy <= lowEnergyThreshold && !energyIsLow) {
			energyIsLow = true;

			while(energy < lowEnergyThreshold) {
				if(isVeryLowEnergy())
					SendMessage("OnVeryLowEnergy", getEnergyFraction(), SendMessageOptions.DontRequireReceiver);
				else
					SendMessage("OnLowEnergy", getEnergyFraction(), SendMessageOptions.DontRequireReceiver);

				yield return new WaitForSeconds(2);
			}
			
			energyIsLow = false;
			SendMessage("OnRecoveredEnergy", getEnergyFraction(), SendMessageOptions.DontRequireReceiver);
		}
		
		yield break;
	}
	
	/// RECOVER ///
	public void Recover(float value) {
		// Hunger is only tracked when startingHunger is positive; food first works hunger down,
		// and once it is at or below 0 the next call starts the sated period and sends OnSated.
		// Health and energy gain the same value, capped at their maxima.
		if(hungry && startingHunger > 0) {
			if(hunger > 0)
				hunger -= value;
			else {
				satedUntil = Time.time + satedTimeInSeconds;
				SendMessage("OnSated");
				hungry = false;
			}
		}
		health = Mathf.Min(health + value, maxHealth);
		energy = Mathf.Min(energy + value, maxEnergy);
	}
	
	public float getPanicLevel() {
		return panic;
	}

	public bool isPanicked() {
		return getPanicLevel() >= panicThreshold;
	}

	public void addPanic(float amt) {
		// LateUpdate decays panic at panicRecoveryRate per second, down to 0.
		panic += amt;
	}
	
	// BE ALERT - ATTACK AND DEFENSE!
	
	public float AttackForce() {
		// Health scales attack only between 40% and 100%: modifier 15, strength 5, full energy and
		// half health give 20 × 1 × 0.7 = 14.
		return (attackModifier + strength) * getEnergyFraction() * Mathf.Lerp(0.4f, 1, getHealthFraction());
	}
	
	public float DefenseForce() {
		// Scales with both fractions fully, so strength 5 at half health and half energy gives
		// 1.25.
		return strength * getEnergyFraction() * getHealthFraction();
	}
	
	public bool isAggressive() {
		// isAggressive and isAfraid split at 0.5, so exactly one of them is true.
		return aggressiveness >= 0.5f;
	}

	public bool isAfraid() {
		return aggressiveness < 0.5f;
	}

	/// UTILITY ///
	public Transform getNearestTargetPoint(Vector3 pos) {
		// Returns null for an empty targetPoints; on equal distances the earlier entry wins.
		var dist = 999999.9f;
		Transform result = null;
		
		for(var i=0;i<targetPoints.Length;i++) {
			var d = Vector3.Distance(targetPoints[i].position, pos);
			if(d < dist) {
				dist = d;
				result = targetPoints[i];
			}
		}
		
		return result;
	}
	
	public string GetSocialStats() {
		string psStats = "Nickname: " + creatureName + "\nName: " + packName + " " + sex + "\n";
		psStats += "Exp: " + experience.ToString("#,##0") + "\n";
		// The "#,###" format prints nothing for a zero maximum, unlike "#,##0".
		psStats += "Health: " + health.ToString("#,##0") + "/" + maxHealth.ToString("#,###") + "\n";
		psStats += "Energy: " + energy.ToString("#,##0") + "/" + maxEnergy.ToString("#,###") + "\n";
		psStats += "Aggr: " + aggressiveness.ToString("0.0#") + "/" + naturalAggressiveness.ToString("0.0#") + "\n";
		psStats += "Home: " + (isHome ? "True" : "False");
		return psStats;
	}
	
	public void Start ()
	{	
		// Energy and aggressiveness are reset here, replacing values set before Start such as
		// SetupMate's energy.
		experience = 0;
		
	    if (health == 0)
	        health = maxHealth;

		energy = maxEnergy;

		aggressiveness = naturalAggressiveness;
		
		isHome = false;

		// Triggers must only cover head locations
		actionZones = transform.root.GetComponentsInChildren(typeof(ActionZone));

		// Optional; without it LateUpdate drains 1 energy per second times staminaEnergyModifier.
		gaits = (GaitController)GetComponent(typeof(GaitController));
		
		// Lets sibling components react to the creature's sex once it is final.
		SendMessage("SetSex", sex, SendMessageOptions.DontRequireReceiver);
		
		startFinished = true;
	}
	
	public void Teleport(Transform location) {
		transform.position = location.position;
	}
	
	// Hunger
	public void LateUpdate ()
	{
		// The gait chosen from the rigidbody speed sets the per-second energy loss applied below.
		if(gaits)
			currentGait = gaits.GaitForSpeed(rigidbody.velocity.magnitude, true);
		
		// only track hunger after feeding from "cloud"
		if(hunger < startingHunger && startingHunger > 0) {
			hunger += hungerBuildPerSecond * Time.deltaTime;
		
			if(!hungry && satedUntil <= Time.time) {
				SendMessage("OnHungry");
				hungry = true;
			}
		}
		
		// Regeneration is capped at maxHealth; starting DoLowHealth every frame is fine because
		// the latch ends duplicates at once.
		health = Mathf.Min(health + healthRecoveryRate * Time.deltaTime, maxHealth);
		StartCoroutine(DoLowHealth());

		// Energy track
		energy = Mathf.Min(energy + energyRecoveryRate * Time.deltaTime, maxEnergy);
		
		// Panic update
		if(panic > 0)
			panic = Mathf.Max(panic - panicRecoveryRate * Time.deltaTime, 0);
	
		// With a gait loss of 2, a modifier of 1.5 and a 0.02 s frame, 0.06 energy is used,
		// against energyRecoveryRate × 0.02 regained above.
		UseEnergy((gaits && currentGait ? currentGait.energyLossPerSecond : 1) * staminaEnergyModifier * Time.deltaTime);
		StartCoroutine(DoLowEnergy());
		
		// Messages go out only when a value changed since the last frame.
		if(previousHealth != health) {
			SendMessage("SetHealthPercentage", health / maxHealth, SendMessageOptions.DontRequireReceiver);
			previousHealth = health;
		}
		
		if(previousEnergy != energy) {
			SendMessage("SetEnergyPercentage", energy / maxEnergy, SendMessageOptions.DontRequireReceiver);
			previousEnergy = energy;
		}
	}
	
	/// <summary>
	/// Both start at 0, so the first LateUpdate with nonzero health and energy reports them.
	/// </summary>
	private float previousHealth;
	private float previousEnergy;

	private GaitController gaits;
	private GaitDefinition currentGait;
	
	// KEEP SOCIAL STATS MODIFIED
	public void Update() {
		// On clients only the owning instance copies experience; on the server and offline every
		// instance does.
		if(Network.isClient)
			if(!networkView.isMine)
				return;
	
		experience = MissionFSM.main.GetExperience();
	}

	/// <summary>
	/// Multiplies every per-frame energy drain in LateUpdate; SetupMate copies the player's value.
	/// </summary>
	public float staminaEnergyModifier = 1;
}
