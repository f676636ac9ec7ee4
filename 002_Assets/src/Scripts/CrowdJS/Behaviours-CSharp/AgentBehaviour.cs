using UnityEngine;
using UnityScript.Lang;

[System.Serializable]

public class AgentBehaviour : MonoBehaviour {
	
	// the steering script beside this one writes targetVector; the CrowdAgent above sums those of its active behaviours
	public CrowdAgent agent;
	
	public Vector3 targetVector = Vector3.zero;
	
	public Transform target;
	
	public void Start (){
		Transform agentT = transform;
		while(agentT && !agentT.GetComponent(typeof(CrowdAgent)))agentT = agentT.parent;
		if(agentT){
			agent = (CrowdAgent)agentT.GetComponent(typeof(CrowdAgent));
			agent.AddBehaviour(this);
		}
	}
	
	// the set target, else the player wolf
	public Transform getTarget (){
		return target ? target : LevelData.getPlayerWolf();
	}
	
	// the agents in this agent's cell of its crowd and the cells beside it
	public Array nearbyAgents (){
		return agent.crowd.getAgentsForCell(agent.moveTransform.position);
	}
	
	public void Main (){}
}
