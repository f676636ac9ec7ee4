using UnityEngine;

public class ElkFSM : CreatureFSM {
	
	public TextMesh debugText;

	private WanderState  wander;
	private EatingState  eating;
	private DeadState    dead;
	private EscapeState  escape;
	private RegroupState regroup;
	private RecoverEnergyState recoverEnergy;
	private StandingDefenseState standingDefense;
	private NullState nulls;
	
	/// <summary>
	/// A prefab to be instantiated when Elk flock. It is important that it has a FlockingState script.
	/// </summary>
	public GameObject coyoteFlockPrefab;
	
	//=============================================
	//	Behavioral constants. A lot of thought
	//  went into these values.  Careful if you
	//  adjust these ;)
	//=============================================
	
	// Timing for wander and eating states
	public int minWanderTime = 3; 
	public int maxWanderTime = 8;
	public int minEatTime = 3;
	public int maxEatTime = 20;
	
	public float standingHealthPercentage = 0.2f;
	
	// Timing 
	private Transform lastAttacker;
	private float nextChangeTime;
	
	private float standingCountdown;
	
	private bool standingDefenseActivated;
	
	// Sex
	private Sex sex = Sex.Female;
	
	private float initiateStandingRange = 10.0f;
	
	//=============================================================================
	//	Initializes and takes inventory of the states in this FSM. Turns on wander
	//  state by default.
	// ============================================================================
	void Start() {
		
		Initialize();
		
		// Keeps the threshold a fraction between 0 and 1.
		standingHealthPercentage = Mathf.Clamp01(standingHealthPercentage);
		
		if( debugText ) {
			debugText.renderer.enabled = false;
		}
		
		if( wander == null )
		{
			wander = (WanderState) gameObject.GetComponent("WanderState");
		}
		if( eating == null )
		{
			eating = (EatingState) gameObject.GetComponent("EatingState");
		}
		if( dead == null )
		{
			dead = (DeadState) gameObject.GetComponent("DeadState");
		}
		if( escape == null )
		{
			escape = (EscapeState) gameObject.GetComponent("EscapeState");
		}
		if( regroup == null )
		{
			regroup = (RegroupState) gameObject.GetComponent("RegroupState");
		}
		if( recoverEnergy == null )
		{
			recoverEnergy = (RecoverEnergyState) gameObject.GetComponent("RecoverEnergyState");
		}
		if( standingDefense == null )
		{
			standingDefense = (StandingDefenseState) gameObject.GetComponent("StandingDefenseState");
		}
		if( nulls == null)
		{
			nulls = (NullState) gameObject.GetComponent(typeof(NullState));
		}
		
		if( !wander ) {
  		  	print("ERROR: WanderState script is not attached to "+gameObject.name);
		}
		if( !eating ) {
			print("ERROR: EatingState script is not attached to "+gameObject.name);
		}
		if( !dead ) {
			print("ERROR: DeadState script is not attached to "+gameObject.name);
		}
		if( !escape ) {
			print("ERROR: EscapeState script is not attached to "+gameObject.name);
		}
		if( !regroup ) {
			print("ERROR: RegroupState script is not attached to "+gameObject.name);
		}
		if( !recoverEnergy ) {
			print("ERROR: RecoverEnergyState script is not attached to "+gameObject.name);
		}		
		if( !standingDefense ) {
			print("ERROR: StandingDefenseState script is not attached to "+gameObject.name);
		}
		if( !nulls ) {
			print("ERROR: NullState script is not attached to "+gameObject.name);
		}
		

		
		// The elk starts out wandering and enters that state directly.
		SetCurrentState(wander);
		wander.Enter(gameObject);
		
		// Random.Range with ints excludes the upper bound, so the first wander/eat switch comes 8
		// to 13 seconds in.
		nextChangeTime = Time.time + Random.Range(8,14);
	}
	
	//===============================
	//	Turns the debug model view on or off.
	// ===============================
	void ToggleDebugText() {
    	if( debugText && Application.isEditor ) {
        	debugText.renderer.enabled = !debugText.renderer.enabled;
    	}
	}

	public void SetSex( Sex sex ) {
		this.sex = sex;
	}
	
	//=============================================================================
	//	The top level state machine for keeping track of the current behavioral 
	//  state for this elk. It goes between eating and wander states. When an
	//  enemy is in range it escapes, or stands and defends once standing defense
	//  has been activated. After an attack it regroups toward the herd.
	//  Death can happen at any time and is handled by the dead state.
	// ============================================================================
	void Update () {
		
		// Behaviour runs only on the server or in an offline game.
		if( Network.isClient ) {
			return;
		}
		
		/// Toggle debug text.
		if( Input.GetKeyDown("[*]") ) {
			ToggleDebugText();
		}
		
		UpdateFSM();

		if( !IsInState(dead) ) {
			// A stand lasts only while an attacker is known; OnSafeRange clears it.
			if( IsInState(standingDefense) && lastAttacker == null  ) {
				ChangeState (wander);
			}
			else if( escape.EnemyInRange() ) { //Elk escapes from an attacker, or stands and defends once activated.
				// Once low health has armed standing defense, the elk turns only after the 5
				// second escape countdown has run out. The attacker must also be within
				// initiateStandingRange (10 units).
				if( standingDefenseActivated ) {
					if( !IsInState(standingDefense) && standingCountdown <= 0.0f ) {
						//Stand and fight, I answer your call.
						if( !lastAttacker ) {
							lastAttacker = escape.GetEnemy();
						}
						if( lastAttacker ) {
							if( (lastAttacker.position - transform.position).magnitude < initiateStandingRange ) {
								ChangeState( standingDefense);
							}
						}
					}
				}
				else if( !IsInState(escape) ) {
					ChangeState (escape);
					standingCountdown = 5.0f; // This prevents the elk from immediately going into standing defense, just in case
						// escape state doesn't pick it up right away. The elk will run away for 5 seconds before deciding to turn around.
				}
			} //It just got overwhelmed; time to go back to its wandering!
			else if( (PreviousState() == escape || PreviousState() == standingDefense) && !IsInState(recoverEnergy) && !IsInState(standingDefense) && lastAttacker ) {
				ChangeState (regroup); //Move toward the center of the herd to hopefully
					//escape further attacks.
				SetPreviousState(wander);
			}
			else if( IsInState(eating) || IsInState(wander) ) {
				if( Time.time > nextChangeTime ){
					if( IsInState(eating) ) {
						ChangeState(wander);
						// With the defaults wander lasts 3 to 7 seconds and eating 3 to 19, since
						// the int upper bound is excluded.
						nextChangeTime = Time.time + Random.Range(minWanderTime,maxWanderTime);
					}
					else {
						ChangeState(eating);
						nextChangeTime = Time.time + Random.Range(minEatTime,maxEatTime);
					}
				}
			}
		}
		
		// The countdown runs every server frame in any state, so the 5 seconds start when escape
		// begins.
		if( standingCountdown > 0.0f ) {
			standingCountdown -= Time.deltaTime;
		}
	}
	
	//==============================================================================
	//	Handles debug text.
	// =============================================================================
	void LateUpdate() {
		
		if(!debugText)
			return;
		debugText.text = "";
		debugText.text += CurrentState().StateName();
		if( PreviousState() ) {
			debugText.text += ", "+ PreviousState().StateName();
		}
		if( rigidbody ) {
			debugText.text += "  "+rigidbody.velocity.magnitude.ToString("#,##0.0"); 
		}
	}
	
	public Transform GetLastAttacker() {
		return lastAttacker;
	}
	
	//=============================================================================================
	//
	// ELK SIGNALS RECEIVED
	//
	// =============================================================================================
	
	void OnVeryLowEnergy( float energyFraction ) {
		// Low energy never interrupts a stand.
		if( IsInState(standingDefense) ) {
			return;
		}
		if( !IsInState(recoverEnergy) ) {
			ChangeState(recoverEnergy);
		}
	}
	
	void OnVeryLowHealth( float healthFraction ) {
		// This only arms standing defense, and only once an attacker is known. The switch itself
		// happens in Update or OnEnemyDetected.
		if( !IsInState(standingDefense) && lastAttacker != null ) {
			standingDefenseActivated = true;
		}
	}
	
	public void OnSafeRange( Transform attacker ) {
		lastAttacker = null;
		ChangeState(wander);
	}
	
	void OnBitten( Transform attacker ) {
		lastAttacker = attacker;
		dead.SetLastAttacker(lastAttacker);
		// A living elk kicks back unless it is standing its ground. A dead elk passes the bite on
		// to the dead state.
		if( !IsInState(dead) && !IsInState(standingDefense) ) {
			gameObject.SendMessage("Kick",attacker);
		}
		else if( IsInState(dead) ) {
			dead.Bite ( attacker );
		}
	}
	
	void OnEnemyDetected( Transform et ) {
		// Only the first detected enemy becomes lastAttacker; later detections keep it.
		if( !lastAttacker ) {
			lastAttacker = et;
		}
		if( IsInState(standingDefense) ) {
			return;
		}
		escape.AddEnemy(et);
		//Cancel the recoverenergy invoke--attack!
		CancelInvoke();
		if( standingDefenseActivated && !IsInState(standingDefense) ) {
			ChangeState(standingDefense);
		}
		else if(!IsInState(escape) ) {
			ChangeState(escape);
		}
	}
	
	void Death() {
		CancelInvoke();
		// Sex defaults to Female, so an elk never given SetSex counts as a cow kill.
		if( sex == Sex.Female ) {
			MissionFSM.main.RegisterEvent(MissionFSM.Event.CowElkKilled);
		}
		else {
			MissionFSM.main.RegisterEvent(MissionFSM.Event.BullElkKilled);
		}
		ChangeState(dead);
	}
	
	public bool StandingDefenseActive() {
		return IsInState(standingDefense);
	}
	
}
