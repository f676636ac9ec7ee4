/*
 * Flock that hands the flock enemy to flee components and seekTarget to seek components while
 * spawning.
 */
using UnityEngine;

public class HareFlock : FlockBase {
	
	public Transform seekTarget;
	
	public override void ProcessSpecialComponents(Component comp)
	{
		if (comp is SteeringFleeEnemies)
		{
			SteeringFleeEnemies sfe = (SteeringFleeEnemies)comp;
			sfe.SetTarget(enemy);
		}
		else if (comp is SteeringFlee)
		{
			SteeringFlee sf = (SteeringFlee)comp;
			sf.SetTarget(enemy);
		}
		else if (comp is SteeringSeek)
		{
			SteeringSeek ss = (SteeringSeek)comp;
			ss.SetTarget(seekTarget);
		}
	}

	/// <summary>
	/// Points every member's SteeringSeek at the new enemy; each member must carry that component.
	/// </summary>
	public void SetFlockEnemy(Transform enemy)
	{
		base.SetFlockEnemy(enemy);
		for (int i = 0; i < flockMembers.Count; i++)
		{
			BoidBase boid = (BoidBase)flockMembers[i];
			SteeringSeek ss = (SteeringSeek)boid.GetComponent(typeof(SteeringSeek));
			ss.SetTarget(enemy);
		}
	}
}
