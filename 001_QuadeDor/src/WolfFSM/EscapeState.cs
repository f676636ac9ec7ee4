using UnityEngine;
using System.Collections;

// Applies to all animals. This is the state responsible for fleeing from predators.
// The external removal of this state AND addition of a FleeEnemies SteeringForce would
// create similar but different prey behavior.

public class EscapeState : CreatureStateBase {
	/// <summary>
	/// Enemies are never removed. Destroyed ones stay listed and are skipped by the null test in
	/// EnemyInRange.
	/// </summary>
	ArrayList enemyTransforms = new ArrayList();
	
	Transform enemyTransform;
	
	public float safeDistance = 30.0f;
	public float criticalPanicDistance = 20.0f; // below this distance, wolf becomes "panicked". Wolf acts in EWD-esque manner.
	
	private bool panickedLastFrame = false;
	
	// Panic numbers to make fast decisions, until the wolf is out of critical distance range.
	float panic_alignmentWeight;
	float panic_cohesionWeight;
	float panic_wanderWeight;
	float panic_separationWeight;
	float panic_obstacleAvoidanceWeight;
	float panic_fleeEnemiesWeight = 10.0f;
	float panic_flockTargetWeight;
	
	private Transform cachedClosestEnemy;
	private float cachedClosestDistance;
	
	public override string StateName()
	{
		if (!panickedLastFrame)
		{
			return "Escape";
		}
		else
		{
			return "Escape (PANIC)";
		}
	}
	
	public void AddEnemy(Transform e)
	{
		// don't store internal references to gameobjects, as they may be destroyed
		// and we don't want to throw an exception.
		
		if (!enemyTransforms.Contains(e))
		{
			enemyTransforms.Add(e);
		}
		
		// The enemy added last becomes the current one until EnemyInRange picks the closest.
		enemyTransform = null;
		if (!enemyTransform)
		{
			enemyTransform = e;
		}
	}
	
	public Transform GetEnemy()
	{
		return enemyTransform;
	}
	
	public ArrayList GetEnemies()
	{
		return enemyTransforms;
	}
	
	/// <summary>
	/// Only enemies nearer than safeDistance count, and the nearest of those becomes
	/// enemyTransform. If none are in range, enemyTransform keeps its old value and the cached
	/// distance is 999.
	/// </summary>
	public bool EnemyInRange()
	{
		bool inRange = false;
		Transform currentCandidate;
		float closestEnemyDistance = 999;
		float currentCandidateDistance = 999;
		
		for (int i=0; i < enemyTransforms.Count; i++)
		{
			currentCandidate = (Transform)enemyTransforms[i];
			
			if (currentCandidate)
			{
				currentCandidateDistance = (currentCandidate.position - transform.position).magnitude;
				if (currentCandidateDistance < safeDistance)
				{
					if (currentCandidateDistance < closestEnemyDistance)
					{
						enemyTransform = currentCandidate;
						closestEnemyDistance = currentCandidateDistance;
					}
					inRange = true;
				}
			}
		}
		
		// Cached so Execute can reuse this frame's scan.
		cachedClosestEnemy = enemyTransform;
		cachedClosestDistance = closestEnemyDistance;
		
		return inRange;
	}
	
	public Transform GetCachedEnemy()
	{
		return cachedClosestEnemy;
	}
	public float GetCachedDistance()
	{
		return cachedClosestDistance;
	}

	public override void Enter(GameObject go)
	{
		base.Enter (go);
	}

	public override void Exit(GameObject go)
	{
		base.Exit(go);
	}
	
	public override void Execute(GameObject go)
	{
		
		// Lowers maxSpeedForState; base.Execute applies it this frame.
		if (Input.GetKeyDown("[/]"))
		{
			maxSpeedForState = 4.0f;
		}
		
		base.Execute (go);
		
		// if we're above safe distance, return to (paused3) state
		if (!EnemyInRange())
		{
			fsm.RevertToPreviousState();
		}
				
		// okay - we're in range. Do the sheep panic.
		// calculate if we are in range
		else if (!panickedLastFrame && (cachedClosestDistance < criticalPanicDistance))
		{
			alignment.SetWeight(panic_alignmentWeight);
			alignment.SetPriority(100); // We change these to very low priority so we get a HFV.
			
			cohesion.SetWeight(panic_cohesionWeight);
			cohesion.SetPriority(100);
			
			wander.SetWeight(panic_wanderWeight);
			wander.SetPriority(100);
			
			separation.SetWeight(panic_separationWeight);
			separation.SetPriority(100);
			
			avoidObstacles.SetWeight(panic_obstacleAvoidanceWeight);
			
			fleeEnemies.SetWeight(panic_fleeEnemiesWeight);
			fleeEnemies.SetPriority(1);
			
			seek.SetWeight(panic_flockTargetWeight); // seek the last target
			seek.SetPriority(100);
			
			// Latches so panic values are written once, not every frame.
			panickedLastFrame = true;
		}
		
		else if (panickedLastFrame)
		{
			// Calm values return only beyond criticalPanicDistance. Between 20 and 30 the creature
			// stays panicked. They come from the same inspector fields that base Enter uses.
			if ((cachedClosestEnemy.position - transform.position).magnitude > criticalPanicDistance)
			{
				alignment.SetWeight(alignmentWeight);
				alignment.SetPriority(alignmentPriority);
				
				cohesion.SetWeight(cohesionWeight);
				cohesion.SetPriority(cohesionPriority);
				
				wander.SetWeight(wanderWeight);
				wander.SetPriority(wanderPriority);
				
				separation.SetWeight(separationWeight);
				separation.SetPriority(separationPriority);

				avoidObstacles.SetWeight(obstacleAvoidanceWeight);
				avoidObstacles.SetPriority(obstacleAvoidancePriority);
				
				fleeEnemies.SetWeight(fleeEnemiesWeight);
				fleeEnemies.SetPriority(fleeEnemiesPriority);
				
				seek.SetWeight(flockTargetWeight);
				seek.SetPriority(flockTargetPriority);
				
				panickedLastFrame = false;
			}
		}
	}
}
