/*
 * Steers against a fixed list of targets instead of the behaviour's own target. A single target is
 * used directly, Nearest picks the closest by squared distance, and any other SeekType aims at the
 * average offset to all targets. The same range rule as the other steering behaviours turns the
 * result into the AgentBehaviour's targetVector.
 */
using UnityEngine;

[System.Serializable]

public class HerdFlee : MonoBehaviour {
	
	public Transform[] targets;
	
	public float minRange;
	
	public float maxRange;
	
	private AgentBehaviour beh;
	
	public TargetType SeekType = TargetType.Nearest;
	
	public Transform currentTarget;
	
	public float updateInterval = 1f;
	
	public void Start (){
		InvokeRepeating("AIUpdate",Random.Range(0,updateInterval),updateInterval);
	}
	
	public void AIUpdate (){
		if(!gameObject.active)return;
		
		if(!beh){
			beh = GetComponent(typeof(AgentBehaviour)) as AgentBehaviour;
			if(!beh)return;
		}
		// With nothing to steer against, targetVector keeps its last value.
		if(targets == null || targets.Length == 0)return;
		
		Vector3 target;
		
		
		if(targets.Length == 1){target = targets[0].position - beh.agent.moveTransform.position;}
		else if(SeekType == TargetType.Nearest){
			Vector3 closest = targets[0].position - beh.agent.moveTransform.position;
			for(int j = 0;j<targets.Length;j++){
				Transform t = targets[j];
				Vector3 delta = t.position - beh.agent.moveTransform.position;
				if(delta.sqrMagnitude < closest.sqrMagnitude){
					closest = delta;
					currentTarget = t;
				}
			}
			target = closest;
		}
		else{
			Vector3 center = Vector3.zero;
			for(int i = 0;i<targets.Length;i++){
				center += (targets[i].position - beh.agent.moveTransform.position);
			}
			// The mean offset equals the centroid minus the agent's own position; for example,
			// targets at +2 and +6 on x give +4.
			target = center / targets.Length;
		}
		
		
		float dist = target.magnitude;
		if(dist < minRange){
			beh.targetVector = -(target.normalized);
		}else if(dist > maxRange){
			beh.targetVector = target.normalized;
		}else{
			beh.targetVector = Vector3.zero;
		}
		
		
	}
	
	public void Main (){}
}
