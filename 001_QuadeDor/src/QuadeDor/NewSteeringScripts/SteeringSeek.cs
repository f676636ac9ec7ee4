using UnityEngine;

public class SteeringSeek : SteeringBase, IFlockTarget {

	// Maintains a reference to the creature to seek
	public Transform target;
	
	// maintains speed cap
	public float maxSpeed = 1f;

	/// <summary>
	/// Holds default(SeekBehavior) until SetBehavior is called.
	/// </summary>
	private SeekBehavior behavior;
	
	// controls how close we need to get to our target
	private float arriveDistance = 1f;


	// for use with arrive
	private float slowDistance = 15f;
	
	public override string GetName()
	{
		return "Seek";
	}

	public override void OnStart() {
		
	}
	
	#region IFlockTarget implementation
	public void SetTarget(Transform target) {
		this.target = target;
	}
	
	public Transform GetTarget () {
		return target;
	}
	#endregion
	
	public void SetBehavior(SeekBehavior beh) {
		behavior = beh;
	}

	/// <summary>
	/// Unit direction times maxSpeed, whatever the distance.
	/// </summary>
	public static Vector3 Seek(Vector3 seekPosition, Transform me, float maxSpeed) {
		Vector3 calculatedForce = ((seekPosition - me.position).normalized) * maxSpeed;
		return calculatedForce;
	}
	
	public static Vector3 Arrive(Transform seekTarget, BoidBase me, float maxSpeed, float arriveDistance, float slowDistance) {
		Vector3 calculatedForce = Vector3.zero;

		Vector3 vectorToTarget = seekTarget.position - me.transform.position;
		float distanceToTarget = vectorToTarget.magnitude;

		float ourSpeed = 1f;

		// Within arriveDistance (1 unit) the force is zero.
		if(distanceToTarget < arriveDistance) { // if we're close to the target, stop
			return Vector3.zero;
		}
		
		if(distanceToTarget > slowDistance) {
			Debug.DrawRay(me.transform.position, Vector3.up * 10f, Color.red);
			ourSpeed = maxSpeed;
		}
		else { // slow to speed is distance/slowdistance * maxspeed.. bad names
			// Linear ramp: maxSpeed 1, slowDistance 15 and distance 6 give 0.4.
			ourSpeed = (maxSpeed * distanceToTarget)/slowDistance;
			Debug.DrawRay(me.transform.position, Vector3.up * ourSpeed, Color.yellow);
		}

		Vector3 dv = vectorToTarget;
		dv = dv.normalized * ourSpeed ;
		
		calculatedForce = dv;
		
		// Arrive is scaled by 0.07, so the 0.4 above becomes 0.028, and full speed is 0.07 x
		// maxSpeed instead of Seek's maxSpeed.
		calculatedForce = calculatedForce * 0.07f;
		
		return calculatedForce;
	}

	
	// if we don't have a target, return an empty vector.
	// else return a vector going towards the target.
	public override Vector3 CalculateForce () {
		Vector3 calculatedForce = Vector3.zero;
		
		if(!target)
			return calculatedForce;
		
		// Any other behaviour value leaves the force at zero.
		switch(behavior) {
		case SeekBehavior.SEEK:
			calculatedForce = Seek(target.position, transform, maxSpeed);
			break;
		case SeekBehavior.ARRIVE:
			calculatedForce = Arrive(target, boid, maxSpeed, arriveDistance, slowDistance);
			break;
		}
		
		if(debug) {
			Debug.DrawRay(transform.position, calculatedForce, Color.blue);
		}

		return calculatedForce;
	}
}
