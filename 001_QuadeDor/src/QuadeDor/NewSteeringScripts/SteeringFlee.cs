using UnityEngine;

/// <summary>
/// maxSpeed has no initializer, so the force stays zero until it is set in the Inspector.
/// </summary>
public class SteeringFlee : SteeringBase, IFlockTarget {

	// Maintains a reference to the creature from which to flee
	public Transform fleeTarget;

	// maintains speed cap
	public float maxSpeed;
	
	public override string GetName()
	{
		return "Flee";
	}

	// do nothing. this class is managed from the listing class
	// called after Start()
	public override void OnStart() {

	}
	
	#region IFlockTarget implementation
	public void SetTarget(Transform target) {
		fleeTarget = target;
	}
	
	public Transform GetTarget () {
		return fleeTarget;
	}
	#endregion
	
	/// <summary>
	/// Returns a vector of length maxSpeed pointing away from fleeTarget, or zero when both
	/// positions coincide. It always draws its ray, regardless of debug.
	/// </summary>
	public static Vector3 Flee(Vector3 fleeTarget, Transform me, float maxSpeed) {
		// flee from fleeTarget, so use exact opposite of seeking
		Vector3 calculatedForce = ((me.position - fleeTarget).normalized) * maxSpeed;
		Debug.DrawRay(me.position, calculatedForce, Color.yellow);
		return calculatedForce;
	}
	
	// if we don't have a target, return an empty vector.
	// else return a vector going opposite of the target.
	public override Vector3 CalculateForce () {
		if(!fleeTarget)
			return Vector3.zero;
		return Flee(fleeTarget.position, transform, maxSpeed);
	}
}
