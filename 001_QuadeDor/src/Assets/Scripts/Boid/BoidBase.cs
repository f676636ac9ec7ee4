/*
 * A Unity component that steers a rigidbody agent each frame from a steering force, limits its
 * speed by health and energy, keeps it on the terrain, drives gait and turn-in-place animations,
 * turns a head bone, and syncs its state over Unity's legacy networking. Start adds the steering
 * component chosen by steeringType and caches the terrain, GaitController and Animation. Update
 * then turns toward the sum of the steering force and the boid's forward direction and writes the
 * rigidbody velocity, and LateUpdate snaps the boid to the terrain height and slope and rotates
 * the head. TurnInPlace runs an animated turn while the boid is nearly still, sharing
 * turnInProgress, settling and headAngle with Update and LateUpdate.
 */
using UnityEngine;
using System.Collections;

public class BoidBase : MonoBehaviour {
	private float currentMaxSpeed = 0;
	private FlockBase flock;
	private SteeringForceBase force;
	/// <summary>
	/// While true, Update skips all steering and reports zero speed; Death, Suspend, GrowRoots and
	/// SetBoidDisabled set it.
	/// </summary>
	private bool boidDisabled = false;
	private Terrain terrain;
	private TerrainData terrainData;
	public LayerMask terrainMask;
	private GaitController gaits;
	private Animation anim;
	
	private bool isRooted = false;
	private Vector3 rootedPosition;
	private bool suspendMovementAnimations = false;
	private bool ignoreGaitStop = false;
	
	public Transform rearEnd;
	public bool constrainToGround = true;
	public float maxTurnSpeed = 5f;
	public float velocChange = 80f;
	public float maxSpeed = 15f;
	public float minSpeed = 1f;
	public SteeringCalculation steeringType;
	public bool slowMovementWithEnergyLoss = false;
	public bool slowMovementWithHealthLoss = true;
	public float enemyPanicDistance = 20f;
	public TextMesh debugText;
	public bool debug = false;
	
	private float healthPercentage = 1f;
	private float energyPercentage = 1f;
	private bool isAlive = true;
	
	/// <summary>
	/// Clearing isAlive stops Update from calling force.Calculate and stops LateUpdate from turning
	/// the head, on top of leaving the flock.
	/// </summary>
	public void Death(){
		boidDisabled = true;
		isAlive = false;
		LinkOut();
	}
	
	public void LinkIn(FlockBase flock){
		this.flock = flock;
	}
	
	/// <summary>
	/// Does nothing if LinkIn was never called; the flock reference itself is kept.
	/// </summary>
	public void LinkOut(){
		if(flock){
			flock.RemoveFrom(this);
		}
	}
	
	public FlockBase GetMyFlock(){
		return flock;
	}
	
	public void SetBoidDisabled(bool dis){
		boidDisabled = dis;
	}
	
	public void SetHealthPercentage(float perc){
		healthPercentage = perc;
	}
	
	public void SetEnergyPercentage(float perc){
		energyPercentage = perc;
	}
	
	public void SetMaxSpeed(float maxSpeed){
		this.maxSpeed = maxSpeed;
	}
	
	public void Suspend(){
		boidDisabled = true;
		// Velocity is zeroed here because a disabled boid's Update no longer writes it.
		rigidbody.velocity = Vector3.zero;
		transform.root.SendMessage("OnSuspend");
	}
	
	public void Resume(){
		transform.root.SendMessage("OnResume");
		boidDisabled = false;
	}
	
	void Awake(){
		// Keeps the starting minTurnAngle so ResetMinTurnAngle can undo SetMinTurnAngle or
		// SetMinTurnInPlaceAngle.
		originalMinTurnAngle = minTurnAngle;
	}
	
	// Use this for initialization
	void Start () {
		if(debugText){
			debugText.renderer.enabled = false;
		}
		// Update reads force every frame while alive, so it depends on this switch adding a
		// steering component.
		switch (steeringType){
		case SteeringCalculation.WeightedTruncatedSum:
			force = gameObject.AddComponent("WeightedTruncatedSum") as WeightedTruncatedSum;
			break;
		case SteeringCalculation.WTRSwP:
			force = gameObject.AddComponent("WTRSwP") as WTRSwP;
			break;
		}
		
		terrain = Terrain.activeTerrain;
		if(terrain){
			terrainData = terrain.terrainData;	
		}
		
		gaits = GetComponent("GaitController") as GaitController;
		anim = (Animation)GetComponentInChildren(typeof(Animation));
	}
	
	/// <summary>
	/// Pins the boid in place: Update then restores rootedPosition and zero velocity every frame
	/// and returns before the movement and gait code.
	/// </summary>
	public void GrowRoots(){
		isRooted = true;
		SuspendMovementAnimation(true);
		IgnoreGaitStop(true);
		rootedPosition = transform.position;
		boidDisabled = true;
	}
	
	public void UpRoot(){
		isRooted = false;
		SuspendMovementAnimation(false);
		IgnoreGaitStop(false);
		boidDisabled = false;
	}
	
	public void SuspendMovementAnimation(bool suspend){
		suspendMovementAnimations = suspend;
		if(gaits){
			// Clearing gait interrupts lets the changed suspend flag take effect.
			gaits.ResetInterrupts();
		}
	}
	
	public void IgnoreGaitStop(bool ig){
		ignoreGaitStop = ig;	
	}
	
	public bool MovementAnimationSuspended(){
		return suspendMovementAnimations;	
	}
	
	void Update () {
		// A dead boid keeps a zero steering force and so keeps its current heading.
		Vector3 adder = Vector3.zero;
		
		if(isAlive){
			adder = force.Calculate();
		}

		if(isRooted){
			if(rigidbody){
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
			transform.position = rootedPosition;
			lastKnownSpeed = 0;
			return;
		}
		
		// && binds tighter than ||, so steering runs when offline (neither client nor server) or
		// when this peer owns the network view; remote copies only draw debug rays.
		if(Network.isClient == false && Network.isServer == false || networkView.isMine){
			
			if(debug && debugText){
				debugText.text = "";
			}
			
			if(!rigidbody){
				return;
			}
			
			float speed = transform.rigidbody.velocity.magnitude;

			Vector3 boidForward = transform.TransformDirection(Vector3.forward) * speed;
			Debug.DrawRay(transform.position, boidForward, Color.green);
			// Forward plus the steering force, so a zero force keeps the current heading.
			Vector3 targetForward = transform.TransformDirection(Vector3.forward);
			targetForward += adder;
			
			// Flattens both vectors onto the plane perpendicular to the boid's up axis while
			// keeping their length: with up (0,1,0), (0,1,1) of length 1.414 becomes (0,0,1.414).
			if(constrainToGround){
				Vector3 boidVertical = transform.TransformDirection(Vector3.up);
				float mag = targetForward.magnitude;
				Vector3.OrthoNormalize (ref boidVertical, ref targetForward);
				targetForward *= mag;
				
				float mag2 = boidForward.magnitude;
				Vector3.OrthoNormalize (ref boidVertical, ref boidForward);
				boidForward *= mag2;
			}
			
			if(!boidDisabled){
				if(turnInProgress){
					turnInProgress = false;
				}
				
				if(debug){
					Debug.DrawRay(transform.position, targetForward, Color.blue);
				}
				
				// Each frame the heading turns by at most maxTurnSpeed degrees (not scaled by
				// frame time) and the length changes by at most velocChange*deltaTime, for example
				// 80*0.016 = 1.28 at 60 fps.
				boidForward = Vector3.RotateTowards(boidForward, targetForward, maxTurnSpeed*Mathf.Deg2Rad, velocChange*Time.deltaTime);
				Quaternion targetAngle = Quaternion.LookRotation(boidForward);
				
				// Update the head as well - make it point at the direction of forward movement
				if(head){
					// The angle to the right axis is 90 when straight ahead, so a heading 30
					// degrees to the right gives 60 - 90 = -30.
					headAngle = Vector3.Angle(boidForward, transform.TransformDirection(Vector3.right)) - 90;
				}

				// LookRotation has no valid result for a zero vector, so the rotation is left as
				// it is.
				if(boidForward != Vector3.zero){
					transform.localRotation = Quaternion.Lerp(transform.localRotation, targetAngle, maxTurnSpeed * Time.deltaTime);
				}
				
				
				// Only the length of the heading is used as speed; the velocity below follows the
				// body's facing instead.
				lastKnownSpeed = boidForward.magnitude;
				
				currentMaxSpeed = maxSpeed;
				
				if(slowMovementWithEnergyLoss){
					currentMaxSpeed *= energyPercentage;
					if(debug && debugText){
						debugText.text += " ( en: "+energyPercentage.ToString()+" ) ";
					}
				}
				
				if(slowMovementWithHealthLoss){
					// Health slows the boid by its square root: 25% health gives 0.5, so a
					// maxSpeed of 15 becomes 7.5.
					currentMaxSpeed *= Mathf.Sqrt(healthPercentage);
					if(debug && debugText){
						debugText.text += " ( h: "+healthPercentage.ToString()+" ) ";
					}
				}
				
				// Raises the cap to at least minSpeed, so zero energy still leaves a speed of 1
				// with the defaults.
				currentMaxSpeed = Mathf.Clamp(currentMaxSpeed, minSpeed, currentMaxSpeed);
				lastKnownSpeed = Mathf.Clamp(lastKnownSpeed, -10f, currentMaxSpeed); // min and max speed
				
				if(debug && debugText){
					debugText.text += " / "+lastKnownSpeed.ToString();
				}
				
				if(Network.isClient == false && Network.isServer == false || networkView.isMine){
					if(rigidbody){
						// Velocity points along the lerped facing, so the body rotation leads the
						// movement.
						rigidbody.velocity = (transform.rotation * Vector3.forward) * lastKnownSpeed;
						
						if(debug){
							Debug.DrawRay(transform.position + (Vector3.up*0.5f), (transform.rotation * Vector3.forward) * lastKnownSpeed, Color.red);
							Debug.DrawRay(transform.position + Vector3.up, rigidbody.velocity, Color.red);
						}
					}
					else {
						transform.position += boidForward;
					}
				}
				else {
					Debug.DrawRay(transform.position, rigidbody.velocity, Color.blue);
				}
				
			}
			else {
				// The velocity is not changed here, only the reported speed.
				lastKnownSpeed = 0;
			}
		}
		else {
			Debug.DrawRay(transform.position+(Vector3.up*7f), rigidbody.velocity, Color.blue);
			Debug.DrawRay(transform.position+(Vector3.up*7.1f), transform.TransformDirection(Vector3.forward)*maxSpeed, Color.red);
			
			if(rigidbody.velocity.magnitude < 0.5f){
				Debug.DrawRay(transform.position+(Vector3.up*7f), -5f * transform.TransformDirection(Vector3.forward), Color.blue);
				Debug.DrawRay(transform.position+(Vector3.up*7.1f), -maxSpeed * transform.TransformDirection(Vector3.forward), Color.red);
				
			}
		}
		// Gait controller
		
		if(gaits){
			GaitDefinition currentGait = null;
			
			// A negative maxSpeed marks backward movement, so the gait lookup gets a negative
			// speed.
			if(maxSpeed < 0f){
				currentGait = gaits.GaitForSpeed(rigidbody.velocity.magnitude*-1, true);
			}
			else {
				currentGait = gaits.GaitForSpeed(rigidbody.velocity.magnitude, true);
			}
			
			// Runs after the velocity has been written, so a gait marked stopMovement overrides it
			// for this frame unless ignoreGaitStop is set, as it is while rooted.
			if(ignoreGaitStop == false && currentGait && currentGait.stopMovement == true && rigidbody){
				Debug.DrawRay(transform.position+Vector3.forward, Vector3.up*10, Color.red);
				rigidbody.velocity = Vector3.zero;
			}
			
			// During a turn in place, gait playback is skipped so it does not replace the turn
			// animation.
			if(!turnInProgress && !suspendMovementAnimations){
				gaits.PlayGaitForSpeed(maxSpeed < 0f ? rigidbody.velocity.magnitude*-1 : rigidbody.velocity.magnitude);
			}
			else if(turnInProgress) {
				gaits.ResetInterrupts();
			}
		}
	}
	
	public void LockHeadOnIdle(){
		lockHeadOnIdle = true;
	}
	
	public void SetMinTurnInPlaceAngle(float angle){
		minTurnAngle =  angle;
	}
	
	public bool TurnInProgress(){
		return (turnInProgress==true);
	}
	
	/// <summary>
	/// Crossfades to idle every frame for up to one second of still time; any velocity or a new
	/// turn ends it early. While settling is true, TurnInPlace does not step a turn.
	/// </summary>
	IEnumerator SettleAfterTurn(){
		float time=0;
		settling = true;
		while(time<1){
			if(rigidbody.velocity.magnitude == 0 && !turnInProgress){
				anim.CrossFade(idleAnimation);
				time += Time.deltaTime;
				yield return new WaitForSeconds(0.0f);
			}
			else {
				settling = false;
				yield break;
			}
		}
		settling = false;
	}
	

	
	public void SetCatchupAngle(float ang){
		catchupRotationAngle = ang;
	}
	
	public void SetMinTurnAngle(float ang){
		minTurnAngle = ang;
	}
	
	public void ResetMinTurnAngle(){
		minTurnAngle = originalMinTurnAngle;
	}
	
	public void TurnInPlace(Vector3 face, bool doRotation){
		// Angle to the boid's right axis: under 90 means the target is to the right, over 90 means
		// to the left, and 90 means straight ahead.
		float angle = Vector3.Angle(face - transform.position, transform.TransformDirection(Vector3.right));
		
		// Scaled by 0.3 and clamped: an angle of 150 gives 18, which is clamped to 10.
		headAngle = (angle-90)*0.3f;
		
		
		
		headAngle = Mathf.Clamp(headAngle, -10f, 10f);
		
		if(turnInProgress){
			
			// If the target has crossed to the other side of the current turn, both clips are
			// rewound and the turn is cancelled.
			if(angle<90 && turningLeft){
				anim[turnLeftName].normalizedTime = 0;
				anim[turnRightName].normalizedTime = 0;
				turnInProgress = false;
			}
			else if(angle > 90 && turningRight){
				anim[turnLeftName].normalizedTime = 0;
				anim[turnRightName].normalizedTime = 0;
				turnInProgress = false;
			}
		}
		float minControllingSpeed = 0.1f;
		
		if(!turnInProgress){
				// With minTurnAngle 5, targets between 85 and 95 degrees start no turn.
				if(angle >= 90 + minTurnAngle || angle <= 90 - minTurnAngle){
					// Start the turn
					if(rigidbody.velocity.magnitude < minControllingSpeed){
						turnInProgress = true;
						initialTurn = true;
						turnStartRotation = transform.rotation;
						turnCompleteRotation = transform.rotation;
						if(anim[turnLeftName])
							anim[turnLeftName].normalizedTime = 0f;
						if(anim[turnRightName])
							anim[turnRightName].normalizedTime = 0f;
						
						if(angle < 90){
							turnCompleteRotation.eulerAngles = new Vector3(0, 75, 0);
							turningRight = true;
							turningLeft = false;
						}
						else {
							turnCompleteRotation.eulerAngles = new Vector3(0, -75, 0);
							turningRight = false;
							turningLeft = true;
						}
					}
				}
		}
		if(turnInProgress && !settling){
			if(turningRight || turningLeft){
				
				float totalRotationNeeded = 0f;
				string turnAnim = "";
				
				if(turningRight){					// we have to go anticlockwise
					turnAnim = turnRightName;
					// The body yaw follows the clip: 6.5 * catchupRotationAngle 5 * normalizedTime
					// 0.5 gives 16.25 degrees, and a full cycle gives 32.5 degrees from
					// turnStartRotation.
					totalRotationNeeded = 6.5f;
				}
				
				else if(turningLeft){				// we have to go clockwise
					turnAnim = turnLeftName;
					totalRotationNeeded = -6.5f;
				}
				if(anim[turnAnim]){
					float samp = anim[turnAnim].normalizedTime;
					
					turnIntermediateAngle = totalRotationNeeded*catchupRotationAngle*samp;
					
					anim.CrossFade(turnAnim);
					
					// The first cycle plays at 3.5 times speed and later cycles at 2.5.
					if(initialTurn){
						anim[turnAnim].speed = turnAnimationRatio;
					}
					else {
						anim[turnAnim].speed = sustainedTurnAnimationRatio;
					}
					anim[turnAnim].wrapMode = WrapMode.ClampForever;
					
					// This forces the boid to look at the player while turning, so it looks scary!
					if(doRotation){
						transform.rotation = turnStartRotation * Quaternion.Euler(0, turnIntermediateAngle, 0);
					}
					
					// Near the end of a cycle the turn ends and settles if the target is within
					// catchupRotationAngle of straight ahead; otherwise the clip rewinds and
					// another cycle starts from the current rotation.
					if(samp >= 0.95f){
						if(Mathf.Abs(angle - 90) < catchupRotationAngle){
							turnInProgress = false;
							turningRight = false;
							turningLeft = false;
							StartCoroutine(SettleAfterTurn());
						}
						else {
							anim[turnAnim].normalizedTime = 0; // reset the turn animation. 
							turnStartRotation = transform.rotation;
							initialTurn = false;
						}
					}
				}
			}
		}
	}
	
	void LateUpdate(){
		
		// Ground position
		if(constrainToGround){
			if(rearEnd && terrainData){
				// World x and z are divided by the terrain size to get the 0 to 1 coordinates
				// GetInterpolatedHeight expects, and groundHeight is added as an offset.
				transform.position = new Vector3(transform.position.x, terrainData.GetInterpolatedHeight(transform.position.x/terrainData.size.x, transform.position.z/terrainData.size.z)+groundHeight, transform.position.z);
				RaycastHit groundHit;
				
				// The ray starts 5 units above the rear end and hits only terrainMask layers; its
				// normal becomes the up axis, keeping the heading while pitching to the slope.
				if(Physics.Raycast(rearEnd.position+Vector3.up*5f, Vector3.down, out groundHit, Mathf.Infinity, terrainMask)){
						Vector3 boidForward = transform.TransformDirection(Vector3.forward);
						Vector3 boidVertical = (groundHit.normal);
						
						Vector3.OrthoNormalize (ref boidVertical, ref boidForward);
						Quaternion newrot = Quaternion.identity;
						newrot.SetLookRotation(boidForward, boidVertical);
						
						transform.rotation = newrot;
						
						Debug.DrawRay(transform.position, transform.up*10, Color.grey);
				}
			}
			// Roll is removed even when the ray hits nothing.
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
		}
		if(isRooted){
			return;
		}
		if(head != null && isAlive){
			Quaternion hq = Quaternion.identity;
			// The sign is flipped and scaled: a headAngle of -30 with a multiplier of 3 turns the
			// head 90 degrees.
			float ha = -headAngle*headTurnMultiplier;
			
			if(turnInProgress || (lockHeadOnIdle && rigidbody.velocity.magnitude == 0)){
				ha = 0f;
			}
			
			hq.eulerAngles = new Vector3(0,ha,0);
			// Slerps from the previous frame's result, so prevHead carries the smoothing across
			// frames.
			head.localRotation = Quaternion.Slerp(prevHead, head.localRotation * hq, 5f * Time.deltaTime);
			prevHead = head.localRotation;
		}
	}
	
	[RPC]
	void NetworkDestroyBoid(NetworkViewID viewID){
		// Only the peer whose view id matches destroys the whole root object.
		if(viewID == networkView.viewID){
			Destroy(transform.root.gameObject);
		}
	}
	
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
		// The write and read branches must keep the same order: speed, head angle, turn flag,
		// animation suspend flag, rooted flag.
		if(stream.isWriting){
			float serialLastKnownSpeed = lastKnownSpeed;
			stream.Serialize(ref serialLastKnownSpeed, 0.1f);
			
			float serialHeadAngle = headAngle;
			stream.Serialize (ref serialHeadAngle, 0.1f);
			
			bool serialTurnInProgress = turnInProgress;
			stream.Serialize (ref serialTurnInProgress);
			
			bool serialMoveAnimSuspended = suspendMovementAnimations;
			stream.Serialize (ref serialMoveAnimSuspended);
			
			bool serialIsRooted = isRooted;
			stream.Serialize (ref serialIsRooted);
		}
		else {
			
			float serialLastKnownSpeed = 0f;
			stream.Serialize(ref serialLastKnownSpeed, 0.1f);
			// The received speed is blended halfway toward the sent value instead of replacing it.
			lastKnownSpeed = Mathf.Lerp (lastKnownSpeed, serialLastKnownSpeed, 0.5f);
			
			float serialHeadAngle = 0;
			stream.Serialize(ref serialHeadAngle, 0.1f);
			headAngle = serialHeadAngle;
			
			bool serialTurnInProgress = false;
			stream.Serialize (ref serialTurnInProgress);
			turnInProgress = serialTurnInProgress;
			
			bool serialMoveAnimSuspended = false;
			stream.Serialize (ref serialMoveAnimSuspended);
			suspendMovementAnimations = serialMoveAnimSuspended;
			
			bool serialIsRooted = false;
			stream.Serialize (ref serialIsRooted);
			// When the rooted state changes, the current position becomes the pin point.
			if(isRooted != serialIsRooted){
				rootedPosition = transform.position;
			}
			isRooted = serialIsRooted;
			
			Debug.DrawRay(transform.position+(Vector3.up*10f), transform.TransformDirection(Vector3.forward)*serialLastKnownSpeed, Color.red);
			
			Debug.DrawRay(transform.position+(Vector3.up*9f), rigidbody.velocity, Color.green);
		}
	}
	
	
	// turning
	public string turnLeftName = "Turn_left_on_place"; 	// Name of the turning animation, to left
	public string turnRightName = "Turn_right_on_place"; 	// Name of the turning animation, to right
	public string idleAnimation = "Idle";				// Name of the animation for Idle
	/// <summary>
	/// Half-width of the dead zone around straight ahead within which TurnInPlace starts no turn.
	/// </summary>
	private float minTurnAngle = 5f; 						// do not invoke a turn unless the target is at least 5 degrees off facing, left or right
	public float headTurnMultiplier = 3f;
	private float turnAnimationRatio = 3.5f; 				// ... and its speed multiplier
	private float sustainedTurnAnimationRatio = 2.5f; 	// ... subsequent speed multipliers
	private float catchupRotationAngle = 5f; // amount to rotate by when catching pursuing a target at 90 degrees during a turn
	private float turnIntermediateAngle = 0; 				// While turning the corpus animation, turn the actual rigidbody this amount (because the animation doesn't move further). In degrees
	private bool turnInProgress = false;						// A flag to say whether the boid is in the middle of a turn
	private bool turningRight = false;
	private bool turningLeft = false;
	private Vector3 turnIntermediateDirection;
	private Quaternion turnCompleteRotation;				// The quaternion rotations to go between - start and end. We want to use the local space version
	private Quaternion turnStartRotation;
	private bool initialTurn = false;						// The turn is slow at the beginning. We distinguish it from sustained turning, which has faster ratio
	private bool settling = false;						// A flag that stops turning while the boid is settling after an in-place
	
	private bool lockHeadOnIdle = false;					// if this is set, it will stop the head turning in LateUpdate while it is waiting. Useful to stop it from trying to watch the player while they are idle resting
	
	private float originalMinTurnAngle = 0;
	
	// head
	public Transform head;
	private Quaternion prevHead;
	/// <summary>
	/// Negative when the heading or target is to the right of the boid.
	/// </summary>
	private float headAngle;
	public float groundHeight;
	/// <summary>
	/// Speed written to the rigidbody velocity and sent to remote peers.
	/// </summary>
	private float lastKnownSpeed;
	
}
