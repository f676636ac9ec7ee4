using UnityEngine;

public class SteeringAvoidObstacles : SteeringBase {

	// Layer that obstacles belong to
	public LayerMask obstacleLayers;
	
	// The obstacle we are currently avoiding
	private Vector3 currentObstacleToAvoid;
	
	// How many rays to shoot off with. Should be uneven and >= 3.
	public int lookaheadRays = 3;
	
	// how wide of an angle our agent should look ahead with
	public float lookaheadAngle = 30;
	
	// How far we look ahead
	public float forwardSensorRange = 20f;
	
	//the absolute speed cap
	public float maxSpeed = 1f;
	
	public override string GetName()
	{
		return "AvoidObstacles";
	}

	// called after Start()
	public override void OnStart() {

	}
	
	// move to the right between obstacles. target between rock and cliff. default to right.
	public override Vector3 CalculateForce () {
		Vector3 calculatedForce = Vector3.zero;
		Vector3 rayDirection;
		
		
		// Rays fan evenly from -lookaheadAngle/2 to +lookaheadAngle/2: with 3 rays and 30 degrees
		// they sit at -15, 0 and +15. The spacing divides by lookaheadRays - 1, so at least 2 rays
		// are needed.
		for(int i = 0; i < lookaheadRays; i++) {
			// calculate ray location
			rayDirection = transform.rotation * Quaternion.AngleAxis(-1 * lookaheadAngle / 2 + i * lookaheadAngle / (lookaheadRays - 1), Vector3.up) * Vector3.forward;

			// for debugging
			if(debug) {
				Debug.DrawRay(transform.position, rayDirection * forwardSensorRange, Color.black);
			}

			RaycastHit hitInfo;			
			// Every hit overwrites the point, so the highest-index ray that hits decides the
			// obstacle this frame.
			if(Physics.Raycast(transform.position, rayDirection, out hitInfo, forwardSensorRange, (int)obstacleLayers)) {
				currentObstacleToAvoid = hitInfo.point;
				
				// test angle between ray to the right to the obstacle, to see which side of the obstacle the collision side is on
				if(Vector3.Angle(rayDirection, transform.TransformDirection(-Vector3.right)) < 89f) {
					currentObstacleToAvoid += transform.TransformDirection(-Vector3.right) * 4f;
				}
				// test collision to the left of the obstacle
				else if(Vector3.Angle(rayDirection, transform.TransformDirection(Vector3.right)) < 89f) {
					currentObstacleToAvoid += transform.TransformDirection(Vector3.right) * 4f;
				}
				// default to right
				else {
					currentObstacleToAvoid += transform.TransformDirection(Vector3.right) * 3f;
				}
			}
		}
		
		

		// when our obstacle is too far away, remove it
		if((currentObstacleToAvoid - transform.position).magnitude > forwardSensorRange) {
			// The point persists across frames and Vector3.zero doubles as "no obstacle", so a
			// stale point is dropped once it lies beyond sensor range.
			currentObstacleToAvoid = Vector3.zero;
		}
		
		// if we got something
		if(currentObstacleToAvoid != Vector3.zero) {
			// return a force to one of the sides
			calculatedForce = SteeringFlee.Flee(currentObstacleToAvoid, transform, maxSpeed);
			
			if(debug) {
				Debug.DrawLine(transform.position, currentObstacleToAvoid, Color.red);
			}
		}
		
		// debug by drawing lines
		if(debug) {
			Debug.DrawRay(transform.position, calculatedForce * steeringWeight, Color.yellow);
		}
		
		return calculatedForce;
	}
}
