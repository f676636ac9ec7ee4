/*
 * Produces a steering force away from enemies that come within the boid's enemyPanicDistance. The
 * enemies are every scene object of each FSM type ticked in EnemyTypes. The list is built at start
 * and rebuilt after about three seconds of accumulated frame time. For each enemy in range,
 * CalculateForce sends OnEnemyDetected on first sighting and every two seconds after, and adds an
 * away vector at most twice a second. The flee vector builds up across calls and goes back to zero
 * only when no enemy is in range.
 */
using System.Collections;
using UnityEngine;
using System;

public class SteeringFleeEnemies : SteeringBase, IFlockTarget, IFlockMember {
	// the flock this member belongs to
	public FlockBase flock;
	
	// Our current fleeing target
	private Transform enemy;

	// if we have a current enemy
	private bool enemySighted;

	// the speed cap
	public float maxSpeed = 1f;


	/// <summary>
	/// Serializable so the flags can be ticked in the inspector. Each flag selects the class of the
	/// same name that UpdateEnemies searches for.
	/// </summary>
	[Serializable]
	public class EnemyTypes {
		public bool WolfFSM = false;
		public bool CoyoteFSM = false;
		public bool ElkFSM = false;
		public bool HareFSM = false;
		public bool GrizzlyFSM = false;
	}

	// time interval to update enemies
	private float updateInterval = 3f;

	// timer
	private float updateCounter = 0f;

	// temporary list of enemies
	private ArrayList enemies = null;
	
	// need some memory to keep track of our changes
	private Vector3 currentFleeVector = Vector3.zero;

	// next update time in seconds
	private float nextUpdateTime = 0f;

	// interval
	private float updateFleeInterval = 0.5f; // twice per second
	
	/// <summary>
	/// The time after which an enemy still in range is announced again.
	/// </summary>
	private float nextEnemyReminderAt = 0f;
	
	public EnemyTypes enemyTypes = new EnemyTypes();
	
	// called after Start()
	public override void OnStart() {
		UpdateEnemies();
	}
	
	/// <summary>
	/// Replaces the list outright. Enemies destroyed since the last rebuild stay in the list, and
	/// the truthiness check in CalculateForce skips them.
	/// </summary>
	public void UpdateEnemies() {
		// reinitialize enemies list
		enemies = new ArrayList();
		
		Array a = null;
		if(enemyTypes.WolfFSM) {
			a = FindObjectsOfType(typeof(WolfFSM));
			for(int i = 0; i < a.Length; i++) {
				enemies.Add((a.GetValue(i) as WolfFSM).transform);
			}
		}
		if(enemyTypes.CoyoteFSM) {
			a = FindObjectsOfType(typeof(CoyoteFSM));
			for(int i = 0; i < a.Length; i++) {
				enemies.Add((a.GetValue(i) as CoyoteFSM).transform);
			}
		}
		if(enemyTypes.ElkFSM) {
			a = FindObjectsOfType(typeof(ElkFSM));
			for(int i = 0; i < a.Length; i++) {
				enemies.Add((a.GetValue(i) as ElkFSM).transform);
			}
		}
		if(enemyTypes.HareFSM) {
			a = FindObjectsOfType(typeof(HareFSM));
			for(int i = 0; i < a.Length; i++) {
				enemies.Add((a.GetValue(i) as HareFSM).transform);
			}
		}
		if(enemyTypes.GrizzlyFSM) {		
			a = FindObjectsOfType(typeof(GrizzlyFSM));
			for(int i = 0; i < a.Length; i++) {
				enemies.Add((a.GetValue(i) as GrizzlyFSM).transform);
			}
		}
	}
	
	public override string GetName()
	{
		return "FleeEnemies";
	}

	#region IFlockTarget implementation
	public void SetTarget(Transform target) {
		enemy = target;
	}
	
	public Transform GetTarget () {
		return enemy;
	}
	#endregion
	
	#region IFlockMember implementation
	public void SetFlock (FlockBase flock)
	{
		this.flock = flock;
	}

	public FlockBase GetFlock ()
	{
		return flock;
	}
	#endregion
	
	public override Vector3 CalculateForce () {
		
		// refresh the enemy list every updateInterval seconds
		if(updateCounter > updateInterval) {
			UpdateEnemies();
			updateCounter = 0f;
		}	
		else {
			updateCounter += Time.deltaTime;
		}
		
		bool foundEnemy = false;
		// Read once per call, so every enemy in range adds its vector on the same frame before
		// nextUpdateTime moves half a second ahead.
		bool updateFlee = Time.time > nextUpdateTime;
		for(int i = 0; i < enemies.Count; i++) {
			Transform enemy = enemies[i] as Transform;
			
			if(enemy) {
				Vector3 dist = enemy.position - transform.position;
				if(dist.magnitude < boid.enemyPanicDistance) {
					foundEnemy = true;
					// For example, an enemy first seen at t=10 is announced then, and announced
					// again on the first call after t=12.
					if(!enemySighted || nextEnemyReminderAt < Time.time) {
						SendMessage("OnEnemyDetected", enemy);
						enemySighted = true;
						nextEnemyReminderAt = Time.time + 2f;
					}
					
					if(updateFlee) {
						// The new vector is added, not replaced. With maxSpeed 1 and one unmoving
						// enemy in range from t=10 to 11.5, unit vectors are added near 10, 10.5,
						// 11 and 11.5, giving a length of up to 4.
						currentFleeVector += (transform.position - enemy.position).normalized * maxSpeed;
						nextUpdateTime = Time.time + updateFleeInterval;
					}
				}
			}
		}
		
		// Runs only on the first call with nothing in range, and drops the built-up vector.
		if(enemySighted && !foundEnemy) {
			enemySighted = false;
			currentFleeVector = Vector3.zero;
		}
		
		if(debug) {
			Debug.DrawRay(transform.position, currentFleeVector * steeringWeight, Color.red);
		}
			

		// Returned without the weight; WeightedTruncatedSum and WTRSwP multiply by GetWeight.
		return currentFleeVector;
	}
}
