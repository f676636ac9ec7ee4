/*
 * Passes the flock's enemy to each flee steering component as its target; other components are
 * left unchanged.
 */
using UnityEngine;

public class ElkFlock : FlockBase {
	
	public override void ProcessSpecialComponents(Component comp){
		
		if(comp is SteeringFleeEnemies){
			SteeringFleeEnemies f = (SteeringFleeEnemies)comp;
			f.SetTarget(enemy);
		}
		else if(comp is SteeringFlee){
			SteeringFlee f = (SteeringFlee)comp;
			f.SetTarget(enemy);
		}
	}
}
