using UnityEngine;
using System.Collections;

public class SteeringCohesion : SteeringBase, IFlockMember {
	// move towards mass center
	
	// the reference to the base flocking class
	private FlockBase flock;
	
	public float maxSpeed = 1f;

	public bool cohesionTargetsFlockCenter = false;
	
	// How many friends this boid sees right now.
	// Gotten through a flock's VisibleFriends(boid) function call.
	private System.Collections.ArrayList visibleFriends;
	
	public override string GetName() {
		return "Cohesion";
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

		// Flock-centre mode ignores visibility and always seeks the flock's own transform.
		if(cohesionTargetsFlockCenter) {
			calculatedForce = SteeringSeek.Seek(flock.transform.position, transform, maxSpeed);			
		}
		else {				
			// get all visible flock members
			visibleFriends = flock.VisibleFriends(boid); 

			// calculate center of mass of all visible friends
			int fCount = 0;
			// Null entries are skipped so fCount counts only real friends.
			for(int i = 0; i < visibleFriends.Count; i++) {
				if(visibleFriends[i] != null) { 
					fCount++;
				}
			}

			// if this guy can't see anyone or if he's the first one,					
			if(fCount == 0) {
				
				// seek to the center of the flock
				calculatedForce = SteeringSeek.Seek(flock.transform.position, transform, maxSpeed);
			}
			/////
			// else, find coordinates of center of mass of visible friends
			/////
			else {
				// Example: friends at (0,0,0) and (4,0,2) give a centre of (2,0,1).
				Vector3 flockMassCenter = Vector3.zero;
				for(int i = 0; i < visibleFriends.Count; i++) {
					if(visibleFriends[i] != null && visibleFriends[i] as BoidBase != null) {
						flockMassCenter += (visibleFriends[i] as BoidBase).transform.position;
					}
				}
				// fCount is at least 1 here, since the zero case took the other branch.
				flockMassCenter /= fCount;
				// still not my "center", seek for now...
				calculatedForce = SteeringSeek.Seek(flockMassCenter, transform, maxSpeed);
			}
		}
		if(debug) {
			Debug.DrawRay(transform.position, calculatedForce * steeringWeight, Color.yellow);
		}
		return calculatedForce;
	}
}
