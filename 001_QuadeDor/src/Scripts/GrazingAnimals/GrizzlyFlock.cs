/*
 * Flock that gives the flock enemy to its members' flee components and seekTarget to their seek
 * component, and can retarget every member's seeking while running.
 */
using UnityEngine;

public class GrizzlyFlock : FlockBase {
	public Transform seekTarget;

	public void Start()
	{
		base.Start();
		print("GrizzlyFlock Start");
	}
	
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
	/// Each member is expected to carry SteeringSeek, since the lookup is used directly. The enemy
	/// becomes the seek target, so members head toward it.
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
	
	 /// <summary>
	 /// seekTarget is stored as well, so members processed later by ProcessSpecialComponents get
	 /// the same target. SeekState is updated alongside SteeringSeek.
	 /// </summary>
	 public void SetFlockTarget(Transform target)
    {
		seekTarget = target;
        for (int i = 0; i < flockMembers.Count; i++)
        {
            BoidBase boid = (BoidBase)flockMembers[i];

            SteeringSeek ss = (SteeringSeek)boid.GetComponent(typeof(SteeringSeek));
			ss.SetTarget(target);

			SeekState seekState = (SeekState)boid.GetComponent(typeof(SeekState));
			seekState.SetSeekTarget(target);
        }
    }
	
	
}
