/*
 * Steers the agent relative to the transform its AgentBehaviour reports as its target, and writes
 * a unit direction into that behaviour's targetVector on a staggered timer. The direction points
 * away inside minRange, toward the target beyond maxRange, and is zero in between.
 */
using UnityEngine;

[System.Serializable]

public class FleeTarget : MonoBehaviour {
	
	public float minRange;
	
	public float maxRange;
	
	private AgentBehaviour beh;
	
	public TargetType SeekType = TargetType.Nearest;
	
	public Transform currentTarget;
	
	public float updateInterval = 1f;
	
	public void Start (){
		// The random first delay spreads agents that share an interval across different frames.
		InvokeRepeating("AIUpdate",Random.Range(0,updateInterval),updateInterval);
	}
	
	public void AIUpdate (){
		if(!gameObject.active)return;
		
		if(!beh){
			beh = GetComponent(typeof(AgentBehaviour)) as AgentBehaviour;
			if(!beh)return;
		}
		Vector3 target;
		
		
		currentTarget = beh.getTarget();
		if(!currentTarget)return;
		
		target = currentTarget.position - beh.agent.moveTransform.position;
		
		float d = target.magnitude;
		if(d < minRange){
			beh.targetVector = -(target.normalized);
		}else if(d > maxRange){
			beh.targetVector = target.normalized;
		}else{
			beh.targetVector = Vector3.zero;
		}
		
	}
	
	public void Main (){}
}
