using UnityEngine;

[System.Serializable]
public class Boid : MonoBehaviour
{ 
	//##################################################################################################################

	//Instance variables
	public BoidType boidType = BoidType.CubitBoid;
	public SteeringCalculation steeringType = SteeringCalculation.WeightedTruncatedSum;
	public bool slowMovementWithEnergyLoss = false;
	public bool slowMovementWithHealthLoss = true;
	public float wanderUpdateInterval = 10f;
	public float visibleFriendsUpdateInterval = 5f;
	public float visibleFriendsRadius = 30f;
	public bool cohesionTargetsFlockCenter = false;
	public bool constrainToGround = true;
	public float constrainHeight = 1f;
	public float forwardSensorRange = 10f;
	public float velocChange = 50f;
	public float maxTurnSpeed = 45f;
	public float maxSpeed = 5f;
	public float maxForce = 5f;
	public float minSpeed = 1f;
	float currentMaxSpeed = 5f;
	float alignmentWeight = 1f;
	float cohesionWeight = 1f;
	float wanderWeight = 1f;
	float separationWeight = 1f;
	float obstacleAvoidanceWeight = 1f;
	float fleeEnemiesWeight = 3f;
	float seekTargetWeight = 0f;
	public BoidFlock myFlock;
	public TextMesh debugText;

	//Instance variables not available in Unity editor
	Boid[] visibleFriends;
	float lastWanderTime = 0;
	Vector3 wanderVector = Vector3.zero;
	float lastVisibleFriendsUpdate = 0;
	Vector3 steeringForceAccumulator = Vector3.zero;
	Vector3 groundNormal;
	Physiology phys;
	bool boidDisabled = false;
	float angularChange = 0;
	bool enemySighted = false;
	Vector3 currentObstacleToAvoid = Vector3.zero;

	//Obstacle RayCast Variables
	int lookaheadAngle = 30;
	int lookaheadRays = 3;
	/// <summary>
	/// Literal copies of lookaheadAngle and lookaheadRays, because a field initializer cannot read
	/// other instance fields; change them together. Here 30/2 gives 15 degrees between rays.
	/// </summary>
	float angleBetweenRays = 30/(3 -1); //lookaheadAngle / (lookaheadRays - 1)
	Vector3 firstRayOffset = Quaternion.AngleAxis(-1 * (30 / 2), Vector3.up).eulerAngles;

	//##################################################################################################################

	//Accessor methods for instance variables not available in Unity editor
	public void SetMaxSpeed(float f) {maxSpeed = f;}
	public void SetCohesionWeight(float f) {cohesionWeight = f;}
	public void SetAlignmentWeight(float f) {alignmentWeight = f;}
	public void SetWanderWeight(float f) {wanderWeight = f;}
	public void SetSeparationWeight(float f) {separationWeight = f;}
	public void SetObstacleAvoidanceWeight(float f) {obstacleAvoidanceWeight = f;}
	public void SetFleeEnemiesWeight(float f) {fleeEnemiesWeight = f;}
	public void SetSeekTargetWeight(float f) {seekTargetWeight = f;}
	public void Death() {boidDisabled = true; LinkOut(); Destroy(this);}

	
	public void Start ()
	{
		//turn off debug text
		if(debugText)
		debugText.renderer.enabled = false;
		//instantiate an array that will hold these boids friends that are currently visible to this boid
		visibleFriends = new Boid[5];

	//find ground
		RaycastHit hit = new RaycastHit();
		// A mask of -5 sets every layer bit except layer 2. The boid is placed constrainHeight
		// above the hit, along the ground normal.
		if(Physics.Raycast(transform.position,Vector3.down, out hit, Mathf.Infinity, -5))
		{
			if(hit.distance != constrainHeight) transform.position = hit.point + (hit.normal * constrainHeight);
		}
		
		phys = GetComponent(typeof(Physiology)) as Physiology;
	}
	
	
	//Should be called as the first instruction in a boids Start() function
	//This sets up flocking for this boid
	public void LinkIn (BoidFlock flock) {myFlock = flock; }


	public void SetCohesionToFlockCenter(bool doSo) {cohesionTargetsFlockCenter = doSo;}
	
	//sends the location of the center of the flock this boid, or its parent, is in
	public void AnswerWithFlockCenter (GameObject sender){
	if(myFlock) sender.SendMessage("SetFlockCenter", myFlock.transform);
	}
	
	//Should be called in a boids OnDisable function
	//Removes this boid from the flock
	public void LinkOut(){myFlock.RemoveMe(this); myFlock = null;}
	
	//returns an array of boids that this boid can see
	public Boid[] VisibleFriends()
	{
		//variables that are used to find the visible friends of this boid
		int myLayer = -5; //this layer was selected because the boids excludes obstacles
		int visibleFriendCount = 0; //number of visible friends found
		
		//can't find friends if you don't know your flock
		if(myFlock == null)
		  return null;
		
		//if the visible friend update interval is past, then update the list of visible friends
		if(((Time.time - lastVisibleFriendsUpdate) > visibleFriendsUpdateInterval))
		{
			//clear array out of old content
			int i = 0;
			foreach(Boid oldFriend in visibleFriends)
			{
				visibleFriends[i] = null;
				i++;
			}
			
			//find the new batch of visibleFriends
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, visibleFriendsRadius,myLayer);
			int j = 0;
			Boid boid;
			while (j < hitColliders.Length) {
				boid = null;
				boid = (Boid)hitColliders[j].gameObject.GetComponent(typeof(Boid));
				if (boid != null && hitColliders[j].gameObject != gameObject)
				{
					// Only the first five distinct boids found are kept; the scan stops once the
					// array is full.
					bool alreadyInArray = false;
					foreach(Boid alreadyFound in visibleFriends)
					  if(boid == alreadyFound)
					    alreadyInArray = true; //so we don't add the same boid twice
					if(!alreadyInArray)
					  for (int k = 0; k < visibleFriends.Length; k++)
					    if(visibleFriends[k] == null)
					    {
					        visibleFriends[k] = boid;
					        visibleFriendCount++;
					        break ;
					    }
				}
				if(visibleFriendCount == visibleFriends.Length)//visibleFriends array is full
					break ;
				j++;
			}
			//reset the updating interval
			lastVisibleFriendsUpdate = Time.time;
		}
		//send results
		return visibleFriends;
    }//end VisibleFriends
	
	/// <summary>
	/// Caps the running total at a budget of maxForce. With maxForce 5 and 3 already used, a force
	/// of 4 is cut to length 2 along its direction. Returns false only when the budget was already
	/// spent before this call, so a truncated add still returns true.
	/// </summary>
	public bool AccumulateForce(Vector3 forceToAdd)
	{
		float magnitudeSoFar = steeringForceAccumulator.magnitude;
		float magnitudeRemaining = maxForce - magnitudeSoFar;
		if(magnitudeRemaining <= 0.0) return (false); //whoa momma! the fully weighted steering behaviors are too stromg forward (:-> do not add)
	    float magnitudeToAdd = forceToAdd.magnitude;
	    if(magnitudeToAdd < magnitudeRemaining) steeringForceAccumulator = steeringForceAccumulator + forceToAdd; //Add it all
	    else steeringForceAccumulator += (forceToAdd.normalized * magnitudeRemaining); //Add it but only the part that does not push us beyond maxForce (:->
	    return (true); //Add the steering component... as you have found the power somewhere inside you (:->, looks like a strong district...there is still room
	}
  
	/// <summary>
	/// Behaviours are added in priority order and stop once the maxForce budget is used, so earlier
	/// entries can crowd out later ones. Reordering them changes the result.
	/// </summary>
	public Vector3 WTRSwP() //alt WeightedTruncatedSum
	{
		steeringForceAccumulator = Vector3.zero;

	  //Priority 1: obstacleAvoidance
	  Vector3 Fsteering;
	  Fsteering = AvoidObstacles () * obstacleAvoidanceWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->
	  
	  //Priority 2: separation
	  Fsteering = Separation () * separationWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->
	  
	  //Priority 3: Flee Enemies
	  Fsteering = FleeEnemies () * fleeEnemiesWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->
	  
	  //Priority 4: Cohesion
	  Fsteering = Cohesion () * cohesionWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->
	  
	  //Priority 5: Alignment
	  Fsteering = Alignment () * alignmentWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->
	  
	  //Priority 6: Wander
	  Fsteering = Wander() * wanderWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->
	  
	  //Priority 7: Seek Target
	  Fsteering = SeekTarget() * seekTargetWeight;
    if(!AccumulateForce (Fsteering)) return steeringForceAccumulator; //Or return the accumulated steering force (:->

	  //Where is your God now? (:->
	  return steeringForceAccumulator;
  }
  
  public Vector3 WeightedTruncatedSum () {//Calculate the steering force to apply to this boid
	  Vector3 Fsteering = Wander()*wanderWeight + AvoidObstacles()*obstacleAvoidanceWeight;
	  // Terms that read myFlock are added only when a flock is set. The sum is clamped afterwards:
	  // a total of length 10 with maxForce 5 is halved.
	  if(myFlock)
	   Fsteering = Fsteering + Cohesion() * cohesionWeight
	 						 + Alignment() * alignmentWeight
	  						 + Separation() * separationWeight
		  					 + FleeEnemies() * fleeEnemiesWeight
		  					 + SeekTarget() * seekTargetWeight;
	  
	  if(Fsteering.magnitude > maxForce) Fsteering = Fsteering.normalized * maxForce;
	  return Fsteering;
  }
  
  	public void OnDisableBoid(){boidDisabled = true;}
	
	public void OnEnableBoid(){boidDisabled = false; enemySighted = false;}
	
	public void ToggleDebugText()
	{
		// Debug text can be toggled only when running in the editor.
		if(debugText && Application.isEditor)
			debugText.renderer.enabled = (debugText.renderer.enabled != true);
	}

  	public float GetAngularChange() { return(angularChange);}
	
	public void Update () {
				
		if(Input.GetKeyDown("[*]"))
		ToggleDebugText();

		// Everything below relies on a rigidbody. Without one the boid is left untouched.
		if(!rigidbody) return;

		if(debugText) debugText.text = string.Empty; //reset debug text.

//handle constrainToGround.
		if(constrainToGround)
		{
			Vector3 dir = Vector3.down;
			//set up a ray that hits the scenery.
			RaycastHit hit = new RaycastHit();
			// If the ray misses, the last known groundNormal is kept.
			if(Physics.Raycast(transform.position,dir, out hit, Mathf.Infinity, Layers.CreateInclusiveMask(Layers.scape)))//found howto special layermask usage from http://answers.unity3d.com/questions/8715/how-do-i-use-layermasks.html
			  groundNormal = hit.normal; //assign last know surface normal (:->

			//keep the boid facing in a constant direction.
			Vector3 forward = transform.TransformDirection(Vector3.forward);
			// OrthoNormalize normalizes groundNormal and makes forward perpendicular to it, so the
			// rotation keeps the heading and stands up on the ground.
			Vector3.OrthoNormalize(ref groundNormal, ref forward);

			Quaternion rotation = new Quaternion();
			rotation.SetLookRotation(forward, groundNormal);
			transform.rotation = rotation;
				
			Debug.DrawRay(transform.position, (transform.up*10),Color.grey);
		}
//set up variables to gather info from unity sensors


		//find out which direction we are going
		float vel= transform.rigidbody.velocity.magnitude;
		// Uses the facing direction scaled by current speed, not the velocity direction.
		Vector3 currentDirection = transform.TransformDirection(Vector3.forward) * vel; //Find the direction and magnitude we are moving in
		Debug.DrawRay(transform.position,currentDirection,Color.green);
		
		//which way is forward?
  		Vector3 desiredDirection = transform.TransformDirection(Vector3.forward); //Find the direction we are trying to move in

		//find the Truncated Weighted Sum of steering forces
		switch(steeringType)
  		{		
			case SteeringCalculation.WeightedTruncatedSum:
			desiredDirection = desiredDirection + WeightedTruncatedSum();
			break ;
			
			case SteeringCalculation.WTRSwP:
			desiredDirection = desiredDirection + WTRSwP();
			break ;
		}

		//make sure resulting vectors are perpendicular to ground normal
		if(constrainToGround)
		 {
		 	Vector3 newGroundNormal = transform.TransformDirection(Vector3.up);
		 	float desiredMagnitude = desiredDirection.magnitude;
		 	// OrthoNormalize returns unit vectors, so each length is saved first and restored
		 	// afterwards.
		 	Vector3.OrthoNormalize(ref newGroundNormal, ref desiredDirection);
		 	desiredDirection *= desiredMagnitude;

		 	float currentMagnitude = currentDirection.magnitude;
		 	Vector3.OrthoNormalize(ref newGroundNormal, ref currentDirection);
		 	currentDirection *= currentMagnitude; 
		 }

  //apply the truncated(vector magnitude clamping) weighted sum of moveToward calculations to the current movement
  		if(!boidDisabled)
  		{
			Debug.DrawRay(transform.position, desiredDirection,Color.blue);//draw straightline direction (:->
			if(debugText) debugText.text += " / " + desiredDirection.magnitude; //write current magnitude before normalization
			
			// 57.29578 is 180/pi, turning degrees into radians. The turn limit applies per call
			// and is not scaled by deltaTime, while the length change is.
			currentDirection = Vector3.RotateTowards( currentDirection, desiredDirection, maxTurnSpeed / 57.29578f,velocChange*Time.deltaTime);
		
			// LookRotation runs before the zero check, but the result is applied only for a
			// non-zero direction. The 0.7 blend is per frame.
			Quaternion rotation = Quaternion.LookRotation(currentDirection);
			if(currentDirection != Vector3.zero)
				transform.localRotation = Quaternion.Lerp(transform.localRotation,rotation,0.7f);
				
			Debug.DrawRay(transform.position, -currentDirection,Color.green);
			
			
//set up movement. Energy level and health level effect how fast a boid can move.
			float magnitude = currentDirection.magnitude;
			// Example: maxSpeed 5 with health fraction 0.1 gives 0.5, which is raised to minSpeed
			// 1. Clamp with itself as the upper bound can only raise the value.
			currentMaxSpeed = maxSpeed;
			
			if(slowMovementWithEnergyLoss && phys)
			{
				currentMaxSpeed *= phys.getEnergyFraction();
				if(debugText) debugText.text += " ( "+phys.getEnergyFraction()+" ) ";
			}
			
			if(slowMovementWithHealthLoss && phys)
			{
				currentMaxSpeed *= phys.getHealthFraction();
				if(debugText) debugText.text += " ( "+phys.getHealthFraction()+" ) ";
			}
			
			currentMaxSpeed = Mathf.Clamp(currentMaxSpeed, minSpeed, currentMaxSpeed);
			if(debugText) debugText.text += " / " + magnitude; //write current magnitude before clamping and acceleration

			// Final speed stays between minSpeed and currentMaxSpeed.
			magnitude = Mathf.Clamp(magnitude, 0.0f, currentMaxSpeed);
      		if(magnitude < minSpeed) magnitude = minSpeed;
      		if(debugText) debugText.text += " / " + magnitude; //0write current magnitude after clamping and acceleration (:->
			
			
			if(rigidbody)
				rigidbody.velocity = (transform.rotation * Vector3.forward * magnitude);
			else
				transform.position = transform.position + currentDirection;
		}//end if(!boidDisabled)

		if(constrainToGround)
		{
			//fix height above the ground
			RaycastHit hit = new RaycastHit();
			if(Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down),out hit, Mathf.Infinity, Layers.CreateInclusiveMask(Layers.scape))){
				if(hit.distance != constrainHeight)
				transform.position = Vector3.Slerp(transform.position, hit.point + (hit.normal * constrainHeight), 0.85f * Time.deltaTime);
			}
		
			//y rotation only
			Quaternion rot = transform.rotation;
			// Clears roll (z) so the boid does not bank.
			var eulerAngles = rot.eulerAngles;
			eulerAngles.z = 0f;
			rot.eulerAngles = eulerAngles;
			transform.rotation = rot;
		}
	} //End Update() //Vector3.RotateTowards() was used to acheive limited turn velocity per my need  help from http://answers.unity3d.com/questions/507668/speed-for-towards-function.html //And many thanks to the Unity community for all the (hope to be)great posts like this that are helping me avoid the crippling problems I would have incurred in trying to debug on my own (:->
	
	/// <summary>
	/// Pushes each visible friend out to at least 2 units from this boid. This boid stays put. A
	/// pair can be pushed from both sides in the same frame.
	/// </summary>
	public void EnforceNonPenetrationConstraint () {
		//go find this boids visible allies
		visibleFriends = VisibleFriends();
		int nearbyFriends = 0;
		
		
		//find out how many allies it saw
		foreach (var b in visibleFriends)
		 if(b != null) nearbyFriends++;

		//if it is my friend keep it that way. make sure that we aren't penetrating each others bounding spheres.  Each set of friends reprositions itself to exert its own presure on the others.  The forces exerted are equal and opposite, but they aren't calculated that way...because it causes an exception error
		if(nearbyFriends != 0){
			foreach(var b in visibleFriends) if(b != null){
				Vector3 penVector = b.transform.position - transform.position;	// see if the bounding spheres are trying to occupy the same space
				float magPenVec = penVector.magnitude;							//find out how far apart they are
				// Example: friends 1.5 apart get pushed 0.5 further. At 2 or more apart, depth is
				// 0 or negative and nothing moves.
				float penetrationDepth = 1 + 1 - magPenVec;						//make sure they can't be further apart than should be according to friendship (:-> Sheesh, what kind of crazy committment are these guys (:-< anyhoo, may they get respect for how close they want to be (:->
				// The magPenVec > 0 check avoids dividing by zero for coincident boids.
				if(penetrationDepth >= 0 && magPenVec > 0){
					b.transform.position += (penVector / magPenVec) * penetrationDepth;	//separate the boids in the direction of their separation vector (:->
				}
			}//end foreach a
		}
	}
	
	/// <summary>
	/// Runs after every Update has moved the boids, so the separation sees final positions for the
	/// frame.
	/// </summary>
	public void LateUpdate () {
		if(!boidDisabled && myFlock) EnforceNonPenetrationConstraint ();
	}

  
  //The steering behavior equations below that are derived from the 3 movement and rotation equations are 
  //from the seminar presentation, page 6, equations 2, 3, and 5
	public Vector3 Seek (Vector3 target){
		// The steering force is desired velocity minus current velocity, so it is zero when
		// already moving at maxSpeed toward the target.
		Vector3 desiredVelocity = (target-transform.position).normalized * maxSpeed;
		return (desiredVelocity - rigidbody.velocity);
	}//end Seek()

	public Vector3 Flee (Vector3 target) {
		Vector3 desiredVelocity = (transform.position-target).normalized * maxSpeed;
		return (desiredVelocity - rigidbody.velocity);
	}//end Flee()
  
  public Vector3 SeekTarget () {
	if(myFlock.flockTarget)
		return Seek(myFlock.flockTarget.position);
	return Vector3.zero;
  }
  
  //Wander() variables
  //returns a jaunty (not directed) steering force
  public Vector3 Wander () {			
  float wanderAngle = 45;

		// Outside maxFlockRadius from the start point, this returns a unit vector back toward it,
		// overriding the random heading.
		if(myFlock && (myFlock.StartPoint() - transform.position).magnitude > myFlock.maxFlockRadius)
			wanderVector = (myFlock.StartPoint() - transform.position).normalized; //Steer in direction of the center of the map if outside flocking sphere
		else if((Time.time - lastWanderTime) > wanderUpdateInterval)
		{
   			wanderVector = Quaternion.AngleAxis(Random.Range(wanderAngle*-1, wanderAngle), Vector3.up)
    			* transform.forward;
			// Pitch and roll offsets are added only when not held to the ground.
			if(!constrainToGround)
			{
			wanderVector = Quaternion.AngleAxis(Random.Range(wanderAngle*-1, wanderAngle), Vector3.right)
				* wanderVector;
			wanderVector = Quaternion.AngleAxis(Random.Range(wanderAngle*-1, wanderAngle), Vector3.forward)
				* wanderVector;
			}
  			lastWanderTime = Time.time;
  		}
  		Debug.DrawRay(transform.position, wanderVector * wanderWeight, Color.blue);
		return wanderVector;
  }

//Cohesion() variables
  public Vector3 Cohesion () {
	Vector3 Fcohere = Vector3.zero;

  	if(cohesionTargetsFlockCenter)
  	    Fcohere = Seek(myFlock.transform.position);
  	else
  	{
	  //go find this boids visible allies
	  visibleFriends = VisibleFriends();
	  int nearbyFriends=0;
	  
	  foreach (var b in visibleFriends)
	  {
	    if(b != null)
	      nearbyFriends++;
	   }
	   
	  //if it is my friend and we are near each other flock with neighbors
    if(nearbyFriends != 0){
      Vector3 groupCenter = Vector3.zero;
      foreach(var b in visibleFriends){
        if(b != null) groupCenter += b.transform.position;
      }//end foreach
	  //if there is a visible friend, then flock with it
      groupCenter /= nearbyFriends;
      Fcohere = Seek(groupCenter);
    }//end if nearbyFriends
    else
      Fcohere = Seek(myFlock.transform.position); //Head for the flock center if no allies in sight
    }//end else

	  Debug.DrawRay(transform.position, Fcohere * cohesionWeight, Color.yellow);
    return Fcohere;
  }

//FleeEnemies() variables 
  public Vector3 FleeEnemies() {
   Vector3 Ffleer;
  if (!myFlock.flockEnemy) return Vector3.zero;
	  
  if ((myFlock.flockEnemy.position - transform.position).magnitude < myFlock.enemyPanicDistance) {
  
    Debug.DrawRay(transform.position, Flee(myFlock.flockEnemy.position) * fleeEnemiesWeight, Color.red);
  
	// OnEnemyDetected fires once each time the enemy enters panic distance. Leaving the distance,
	// or OnEnableBoid, re-arms it.
	if(!enemySighted)
	 {
		SendMessage("OnEnemyDetected", myFlock.flockEnemy);
		enemySighted = true;
	 }
	 
     Ffleer = Flee(myFlock.flockEnemy.position);
     
   }//end if near
   else{
   enemySighted = false;
    Ffleer = Vector3.zero;
    }
    return Ffleer;
  }//end FleeEnemies()

//Separation() Variables

    //Desire to give this boid extra space so that it doesn't get cloe to any other boid, avoid and avoid...(:->
   public Vector3 Separation() {//Calculate the steering force that will serve to separate the boid from its neighbors

    Vector3 Fsep = Vector3.zero;
    visibleFriends = VisibleFriends ();
    
    foreach (var b in visibleFriends){
      if(b != null && b != this){ 
		Vector3 currentBoidToOtherBoid = transform.position - b.transform.position; //find if they are penetrating each other
        if(currentBoidToOtherBoid.magnitude > 0)
        Fsep += currentBoidToOtherBoid.normalized / currentBoidToOtherBoid.magnitude; //attribute desire to accelerate away from that fella (:->
        }
      }

    Debug.DrawRay(transform.position, Fsep * separationWeight, Color.black);
    return Fsep;
   }//end Separation()

//Alignment() Variables
 
   public Vector3 Alignment() {//Calculate the steering force that will orient the boid in the direction of its neighbors
    Vector3 Falign;
	Falign = Vector3.zero;
    int numAllies=0;
	
	
	visibleFriends = VisibleFriends ();
	Falign = Vector3.zero;
	
	//Look at it from the direction of other boids (:->
      foreach(var b in visibleFriends){
        if(b != null && b != this){
          Falign += b.transform.TransformDirection(Vector3.forward); //Add the forward vector of my allies to my count so that I can find out what the average direction is and come close to orienting my self there
          numAllies++;
        }
      } //end foreach
      
   	// Average heading minus own heading. With no allies the result stays zero.
   	if(numAllies>0) { //if I found some allies that are around me
        Falign /= numAllies; //find their average forward vector, their heading
        Falign -= transform.TransformDirection(Vector3.forward); //subtract from it the forward vector I am going in, to find out what direction I need to turn in to go in the same direction (:->
        }
     Debug.DrawRay(transform.position, Falign * alignmentWeight, Color.white);
   return Falign;
  }//end Align()

  public Vector3 AvoidObstacles () {
	Vector3 Favoid = Vector3.zero;
	
	Vector3 rayVector = Vector3.zero;
	// Rays go at -15, 0 and +15 degrees of yaw from facing. Only the first ray that hits an
	// obstacle is used.
	for (var i = 0; i < lookaheadRays; i++) { 
		//Cast out three rays at a time to look for obstacles
		//Figure out direction of outside rays based on center ray
		rayVector = transform.rotation * Quaternion.AngleAxis(-1 * lookaheadAngle / 2  + i*angleBetweenRays, Vector3.up) * Vector3.forward;		
		switch(i)
		{
			case 0:
			Debug.DrawRay(transform.position, rayVector * 100, Color.black);
			break ;
			case 1:
			Debug.DrawRay(transform.position, rayVector * 100, Color.black);
			break ;
			case 2:
			Debug.DrawRay(transform.position, rayVector * 100, Color.black);
			break ;
		}

		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(transform.position,rayVector, out hit, forwardSensorRange, Layers.CreateInclusiveMask(Layers.obstacles))){
			currentObstacleToAvoid = hit.point; //save point of hit for later. Avoiding obstacles comes second, as it should (:->
			break;
		}//end if found obstacle in a ray
	}//end for each lookahead ray
	
	//Only avoid if you are close
	if((currentObstacleToAvoid - transform.position).magnitude > 5)
		currentObstacleToAvoid = Vector3.zero;
		
	//Assign directionality and direction but only if there is an obstacle
	if(currentObstacleToAvoid != Vector3.zero){
		Favoid = Flee(currentObstacleToAvoid);
		Debug.DrawLine(transform.position, currentObstacleToAvoid, Color.yellow);
	}
	Debug.DrawRay(transform.position, Favoid * obstacleAvoidanceWeight, Color.yellow);

	return Favoid;
  }
}//end boid class get it (:->
