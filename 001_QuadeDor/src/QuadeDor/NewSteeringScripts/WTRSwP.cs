using UnityEngine;
using System;

public class WTRSwP : SteeringForceBase {
	
	public float maxForce = 250f;
	private Vector3 steeringForceAccumulator = Vector3.zero;
	
	void ListBehaviors() {
		for(int i = 0; i < behaviors.Count; i++) {
			print((behaviors[i] as SteeringBase).GetName() + " (pri: " + (behaviors[i] as SteeringBase).GetPriority() + ")" );
		}
	}
	
	void PrioritizeBehaviors() {
		// Sorts by CompareTo into ascending priority. ArrayList.Sort does not keep the order of
		// equal priorities.
		behaviors.Sort();		
	}
	
	void Start() {		
		base.Start();
		
		PrioritizeBehaviors();
	}
	
	/// <summary>
	/// Returns false only when the budget is already used up. Example: maxForce 250, 240
	/// accumulated, adding 30 adds just 10 along its direction.
	/// </summary>
	bool AccumulateForce(Vector3 forceToAdd) {
		// how long is the vector
		float magnitudeSoFar = steeringForceAccumulator.magnitude;
		
		// how much more can we add
		float forceLeft = maxForce - magnitudeSoFar;
		
		if(forceLeft <= 0d) {
			return false;
		}
		
		// how long is the potential addition
		float force2Add = forceToAdd.magnitude;
		
		// if we can add it
		if(force2Add < forceLeft) {
			steeringForceAccumulator += forceToAdd;
		}
		else { // we can't fit the whole vector
			// forceLeft compares lengths, not directions, so the sum can end below maxForce.
			steeringForceAccumulator += forceToAdd.normalized * forceLeft;
		}
		
		return true;
	}
	
	// add forces until our limit is reached.
	public override Vector3 Calculate() {
		steeringForceAccumulator = Vector3.zero;		
		Vector3 potentialForce;
		
		for(int i = 0; i < behaviors.Count; i++){
			SteeringBase currentBehavior = behaviors[i] as SteeringBase;
			potentialForce = currentBehavior.CalculateForce() * currentBehavior.GetWeight();
			// Once the budget is full, lower-ranked behaviours are not asked for a force at all.
			if(!AccumulateForce(potentialForce)) {
				return steeringForceAccumulator;
			}
		}
			
		return steeringForceAccumulator;
	}
}
