/*
 * Steering force that turns a boid toward the mean heading of the other members of its flock, once
 * SpawnFlock has linked it through SetFlock.
 */
using UnityEngine;
using System.Collections;

public class SteeringAlignment : SteeringBase, IFlockMember
{
	private FlockBase flock;
	private ArrayList visibleFriends;
	
	public override string GetName()
	{
		return "Alignment";
	}

	// Use this for initialization
	public override void OnStart()
	{
	}
	
	public void SetFlock(FlockBase flock)
	{
		this.flock = flock;
	}
	
	public FlockBase GetFlock()
	{
		return flock;
	}
	

	/// <summary>
	/// Averages the forward vectors of the other live members and subtracts this boid's own
	/// forward. If all face the same way the result is zero, and it is also zero with no flock or
	/// no other members.
	/// </summary>
	public override Vector3 CalculateForce()
	{
		
		if (!flock)
			return Vector3.zero;
		
		visibleFriends = flock.VisibleFriends(boid);
		
		//find the average direction of all the boids we can see
		Vector3 dir = Vector3.zero;
		int count = 0;
		for (int i=0; i<visibleFriends.Count; i++)
		{
			BoidBase member = (BoidBase)visibleFriends[i];
			
			if (member != null && member != boid)
			{
				dir += member.transform.TransformDirection(Vector3.forward);
				count++;
			}
		}
		
		//steer to parallel that heading
		if (count > 0)
		{
			dir /= count;
			

			dir -= transform.TransformDirection(Vector3.forward);
		}
		
		if (debug)
			Debug.DrawRay(transform.position, dir * steeringWeight, Color.white);
		
		
		
		return dir;
	}
}
