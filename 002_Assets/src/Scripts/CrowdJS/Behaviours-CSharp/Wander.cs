using UnityEngine;

[System.Serializable]

public class Wander : MonoBehaviour{
	
	
	private AgentBehaviour beh;
	public float maxAngleDelta = 45f;
	
	public float resetAngleEvery = 3f;
	
	private Vector3 currentVector = Vector3.zero;
	
	public void Start (){
		
		InvokeRepeating("ResetAngle",resetAngleEvery,resetAngleEvery);
		beh = GetComponent(typeof(AgentBehaviour)) as AgentBehaviour;
	}
	
	public void ResetAngle (){
		if(beh){
			// Picks a new heading within maxAngleDelta degrees (default 45) either side of the
			// current facing.
			beh.targetVector = Quaternion.AngleAxis(Random.Range(maxAngleDelta*-1,maxAngleDelta),Vector3.up) * beh.agent.moveTransform.forward;
		}
	}
	
	
	public void Main (){}
}
