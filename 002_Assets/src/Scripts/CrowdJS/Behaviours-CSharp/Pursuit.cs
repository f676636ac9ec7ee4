/*
 * Chases a predicted position of the AgentBehaviour's target rather than its current one, on a
 * staggered timer. It then applies the usual range rule: a unit vector away inside minRange,
 * toward the target beyond maxRange, and zero between.
 */
using UnityEngine;

[System.Serializable]

public class Pursuit : MonoBehaviour {
	
	public float minRange;
	
	public float maxRange;
	
	private AgentBehaviour beh;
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
		
		Vector3 target;
		
		Vector3 myvelocity;
		Vector3 targetVelocity;
		
		currentTarget = beh.getTarget();
		if(!currentTarget)return;
		if(currentTarget.rigidbody)targetVelocity = currentTarget.rigidbody.velocity;else targetVelocity = Vector3.zero;
		if(rigidbody) myvelocity = rigidbody.velocity;else myvelocity = Vector3.zero;
		
		float relativeSpeed = (myvelocity-targetVelocity).magnitude;
		// Lead time is distance divided by relative speed. For example, 10 units apart with
		// velocities (2,0,0) and (0,0,1) give a speed of √5 ≈ 2.24 and about 4.47 s. Equal
		// velocities give 0, so the target's current position is used.
		float timeStep = relativeSpeed > 0 ? Vector3.Distance(beh.agent.moveTransform.position,currentTarget.transform.position)/relativeSpeed : 0;
		
		Vector3 predictedPos = currentTarget.position + targetVelocity * timeStep;
		target = predictedPos - beh.agent.moveTransform.position;
		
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
