using UnityEngine;

/// <summary>
/// Base for creature states. On Enter it finds or adds each steering component on this object and
/// loads this state's weights and priorities into them. Switching states therefore retunes the
/// shared components instead of stacking new ones.
/// </summary>
abstract public class CreatureStateBase : StateBase
{
	protected BoidBase boid;
	protected SteeringAlignment alignment;
	protected SteeringCohesion cohesion;
	protected SteeringWander wander;
	protected SteeringSeparation separation;
	protected SteeringAvoidObstacles avoidObstacles;
	protected SteeringFleeEnemies fleeEnemies;
	protected SteeringSeek seek;
	
	public float maxSpeedForState = 10.0f; // Set this in the inspector
	
	// Steering forces affect the velocity of the stalker.
	// These are the steering force weights for each state
	public float alignmentWeight;
	public float cohesionWeight;
	public float wanderWeight;
	public float separationWeight;
	public float obstacleAvoidanceWeight;
	public float fleeEnemiesWeight;
	public float flockTargetWeight;
	
	public bool disableBoidOnEnter;
	
	// As above, but to set priorities. Lower numbers are HIGHER priority, and will never share a timeslice with other forces.
	// You can set priorities higher than 10 to dominate the force magnitude, but you'll most likely need to change the maxSpeed on the BoidBase.
	public int alignmentPriority = 5;
	public int cohesionPriority = 5;
	public int wanderPriority = 10;
	public int separationPriority = 1;
	public int obstacleAvoidancePriority;
	public int fleeEnemiesPriority = 1;
	public int flockTargetPriority = 3;

	public override void Enter(GameObject go)
	{
		// A BoidBase is required. If it is missing, the editor is paused here.
		boid = (BoidBase)gameObject.GetComponent(typeof(BoidBase));
		if (!boid)
		{
			Debug.Break();
		}
		
		// Get references to all our potential steering types, if they
		// don't exist, then we add one.
		alignment = (SteeringAlignment)gameObject.GetComponent(typeof(SteeringAlignment));
		if (alignment == null)
		{
			alignment = (SteeringAlignment)gameObject.AddComponent(typeof(SteeringAlignment));
		}
		// We can set the weight and priority of the force here
		alignment.SetWeight(alignmentWeight);
		alignment.SetPriority(alignmentPriority);
		
		cohesion = (SteeringCohesion)gameObject.GetComponent(typeof(SteeringCohesion));
		if (cohesion == null)
		{
			cohesion = (SteeringCohesion)gameObject.AddComponent(typeof(SteeringCohesion));
		}
		cohesion.SetWeight(cohesionWeight);
		cohesion.SetPriority(cohesionPriority);
		
		wander = (SteeringWander)gameObject.GetComponent(typeof(SteeringWander));
		if (wander == null)
		{
			wander = (SteeringWander)gameObject.AddComponent(typeof(SteeringWander));
		}
		wander.SetWeight(wanderWeight);
		wander.SetPriority(wanderPriority);
		
		separation = (SteeringSeparation)gameObject.GetComponent(typeof(SteeringSeparation));
		if (separation == null)
		{
			separation = (SteeringSeparation)gameObject.AddComponent(typeof(SteeringSeparation));
		}
		separation.SetWeight(separationWeight);
		separation.SetPriority(separationPriority);
		
		avoidObstacles = (SteeringAvoidObstacles)gameObject.GetComponent(typeof(SteeringAvoidObstacles));
		if (avoidObstacles == null)
		{
			avoidObstacles = (SteeringAvoidObstacles)gameObject.AddComponent(typeof(SteeringAvoidObstacles));
		}
		avoidObstacles.SetWeight(obstacleAvoidanceWeight);
		avoidObstacles.SetPriority(obstacleAvoidancePriority);
		
		fleeEnemies = (SteeringFleeEnemies)gameObject.GetComponent(typeof(SteeringFleeEnemies));
		if ( fleeEnemies == null)
		{
			fleeEnemies = (SteeringFleeEnemies)gameObject.AddComponent(typeof(SteeringFleeEnemies));
		}
		fleeEnemies.SetWeight(fleeEnemiesWeight);
		fleeEnemies.SetPriority(fleeEnemiesPriority);
		
		seek = (SteeringSeek)gameObject.GetComponent(typeof(SteeringSeek));
		if ( seek == null)
		{
			seek = (SteeringSeek)gameObject.AddComponent(typeof(SteeringSeek));
		}
		seek.SetWeight(flockTargetWeight);
		seek.SetPriority(flockTargetPriority);
		
		// Each state has its own top speed, so it is applied on every Enter.
		boid.SetMaxSpeed(maxSpeedForState);
		
		
		// all this funky "physics rotation" stuff
		// this is used for when the animal is puppeted and should
		// not _e_accidentally push other animals around.
		if (disableBoidOnEnter)
		{
			if (transform.rigidbody)
			{
				transform.rigidbody.useGravity = false;
				transform.rigidbody.velocity = Vector3.zero;
			}
			boid.SetBoidDisabled(true);
		}
	}

	public override void Execute(GameObject go)
	{
		// Turns toward the seek target only while seek has a non-zero weight.
		if (seek.GetTarget() && seek.GetWeight() != 0.0f)
		{
			boid.TurnInPlace(seek.GetTarget().position, true);			
		}
		
		
		// While disabled, physics motion is cleared every frame. Otherwise max speed is reapplied
		// every frame, so runtime changes to maxSpeedForState take effect (EscapeState changes
		// it).
		if (disableBoidOnEnter && transform.rigidbody)
		{
			transform.rigidbody.velocity = Vector3.zero;
			transform.rigidbody.angularVelocity = Vector3.zero;
		}
		else
		{
			boid.SetMaxSpeed(maxSpeedForState);
		}
	}

	public override void Exit(GameObject go)
	{
		// Gravity is set back on whatever its value was before Enter.
		if (disableBoidOnEnter)
		{
			if (transform.rigidbody)
			{
				transform.rigidbody.useGravity = true;
			}
			boid.SetBoidDisabled(false);
		}
	}
}
