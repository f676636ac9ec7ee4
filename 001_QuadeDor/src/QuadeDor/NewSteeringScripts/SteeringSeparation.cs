using UnityEngine;
using System.Collections;

public class SteeringSeparation : SteeringBase, IFlockMember {
	
	// the reference to the base flocking class
	private FlockBase flock;

	// How many friends this boid sees right now.
	// Gotten through a flock's VisibleFriends(boid) function call.
	private System.Collections.ArrayList visibleFriends;
	
	public override string GetName() {
		return "Separation";
	}
	
	public override void OnStart() {
	}
	
	#region IFlockMember implementation
	public void SetFlock(FlockBase flock) {
		this.flock = flock;
	}

	public FlockBase GetFlock ()
	{
		return flock;
	}
	#endregion
	
	public override Vector3 CalculateForce () {
		// skip joining a flock if I don't have one to join. thus avoid nasty null pointers
		if(!flock)
			return Vector3.zero;
		
		Vector3 calculatedForce = new Vector3();
		// get all visible flock members
		visibleFriends = flock.VisibleFriends(boid); 

		// Seek away from each friend in the list
		for(int i = 0; i < visibleFriends.Count; i++) {
			BoidBase friend = visibleFriends[i] as BoidBase;
			
			// no need to flock away from ourselves (boid) or from null boids (why can we have those??)
			if(friend != null && friend != boid) {					
				// find vector to the friend
				Vector3 vectTo = transform.position - friend.transform.position;
				
				// Each friend adds 1/distance away from it: 0.5 at 2 units, 0.25 at 4. The sum is
				// not capped, and a zero distance is skipped so there is no division by zero.
				if(vectTo.magnitude > 0)
					calculatedForce += vectTo.normalized / vectTo.magnitude;
			}
		}
		
		if(debug) {
			Debug.DrawRay(transform.position, calculatedForce * steeringWeight, Color.black);
		}
		
		return calculatedForce;
	}
}
