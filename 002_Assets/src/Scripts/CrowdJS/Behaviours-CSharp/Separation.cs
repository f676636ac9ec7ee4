/*
 * Pushes the agent away from nearby agents closer than minRange, on a staggered timer. Each close
 * neighbour adds its unit offset, and the negated, normalized sum becomes the AgentBehaviour's
 * targetVector.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]

public class Separation : MonoBehaviour {
	
	private AgentBehaviour beh;
	
	public float minRange = 1f;
	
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
		
		Array agts = beh.nearbyAgents();
		
		Vector3 aggregate = Vector3.zero;
		for(int i = 0;i<agts.length;i++){
			Component other = agts[i] as Component;
			if(other && other != this){
				Vector3 delta = other.transform.position - beh.agent.moveTransform.position;
				float dist = delta.magnitude;
				if(dist < minRange){
					aggregate += delta.normalized;
				}
			}
		}
		
		// With no neighbour in range the sum is zero, which normalizes to zero, so the push is
		// cleared.
		beh.targetVector = -(aggregate.normalized);
	}
	
	public void Main (){}
	
}
