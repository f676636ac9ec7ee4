using UnityEngine;

public class SteeringWander : SteeringBase {
	
	///////
	// how frequently our wander vector updates in seconds
	///////
	public float wanderUpdateInterval = 1f;
	
	////
	// time of the last wander vector update
	////
	private float lastWanderTime = 0f;

	// When true, the wandering force works across the X and Z axes only.
	// When false, it works in a 3D space.
	// Access this from the Inspector tab.
	public bool constrainToGround = true;
	
	// remembers the current wander vector
	private Vector3 wanderVector = Vector3.zero;
	
	
	public override string GetName() {
		return "Wander";
	}
	
	// do nothing
	public override void OnStart() {
		
	}
	
	/// <summary>
	/// The vector only changes once wanderUpdateInterval has passed since the last update. It
	/// starts at zero, so there is no wander force until Time.time first exceeds the interval.
	/// </summary>
	public override Vector3 CalculateForce () {
		
		/////
		// Find Wander vector
		/////
		// this is the maximum degree of wandering. So we can only wander between [-angle..angle].
		float angle = 45; 

		// update our wander vector only every couple frames/seconds/%
		if(Time.time - lastWanderTime > wanderUpdateInterval) {
			// show update line
			if(debug) {
				print("Update wander vector");
			}

			// rotate our forward vector around the Y axis by a random angle in either direction
			wanderVector = Quaternion.AngleAxis(Random.Range(-angle, angle), Vector3.up) * transform.forward;
			
			// if we are in 3D space
			if(!constrainToGround) {	
				// rotate around right and forward axes also, making the behavior work in 3D
				wanderVector = Quaternion.AngleAxis(Random.Range(-angle, angle), Vector3.right) * wanderVector;
				// The extra rotations use world right and forward axes, not the agent's local
				// ones.
				wanderVector = Quaternion.AngleAxis(Random.Range(-angle, angle), Vector3.forward) * wanderVector;
			}
		
			// remember the time we last wandered
			lastWanderTime = Time.time;
		}
		
		// for debugging
		if(debug) {
			Debug.DrawRay(transform.position, wanderVector * steeringWeight, Color.blue);
		}
		
		// Unit length, since it is a rotated forward vector; the same vector repeats every frame
		// until the next update.
		return wanderVector;
	}
}
