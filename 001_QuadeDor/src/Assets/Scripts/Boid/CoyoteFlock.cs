using UnityEngine;

public class CoyoteFlock : FlockBase {
	
	public Transform seekTarget;
	
	// Use this for initialization
	public void Start () {
		base.Start();
	}
	
	// Sets the state in cases where the Coyote isn't the enemy itself - this takes
	// care of behaviours for teh targets
	public override void ProcessSpecialComponents(Component comp){
		if(comp is SteeringFleeEnemies){
			SteeringFleeEnemies f = (SteeringFleeEnemies)comp;
			f.SetTarget(enemy);
		}
		else if(comp is SteeringFlee){
			SteeringFlee f = (SteeringFlee)comp;
			f.SetTarget(enemy);
		}
		else if(comp is SteeringSeek){
			SteeringSeek f = (SteeringSeek)comp;
			f.SetTarget(seekTarget);	
		}
	}
	
	/// <summary>
	/// Every member must have a SteeringSeek component, which is pointed at the enemy.
	/// </summary>
	public void SetFlockEnemy(Transform enemy){
		base.SetFlockEnemy(enemy);
		for(int i = 0; i < flockMembers.Count; i++){
			SteeringSeek fe = (SteeringSeek)((BoidBase)(flockMembers[i])).GetComponent(typeof(SteeringSeek));
			fe.SetTarget(enemy);
		}
	}
	
	/// <summary>
	/// Every member must have both SteeringSeek and SeekState components.
	/// </summary>
	public void SetFlockTarget(Transform target){
		seekTarget = target;
		for(int i = 0; i < flockMembers.Count; i++){
			BoidBase boid = (BoidBase)flockMembers[i];
			SteeringSeek fe = (SteeringSeek)boid.GetComponent(typeof(SteeringSeek));
			fe.SetTarget(target);
			SeekState fs = (SeekState)boid.GetComponent(typeof(SeekState));
			fs.SetSeekTarget(target);
		}
	}
	
}
