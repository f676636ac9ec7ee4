using UnityEngine;
using UnityScript.Lang;

[System.Serializable]

public class CrowdAgent : MonoBehaviour{
	public Crowd crowd;
	
	public Array behaviours;
	public Transform moveTransform;
	// main movement controls
	public float maxSpeed = 1;
	public float minSpeed = .1f;
	public float velocChange = 50.0f;
	public float maxTurnSpeed = 45;
	public bool canReverse = true;
	// constraint control
	public bool constrainToGround = true;
	public Vector3 constrainHeight = new Vector3(0,.5f,0);
	public LayerMask groundCastMask;
	public bool allowGravity = true;
	// debugging
	public bool showDebugLines = false;
	public string debugString;
	public Vector3 targetVector = Vector3.zero;
	public Vector3 colorRandomization = Vector3.zero;
	
	public Vector3 prevPos;
	
	public void Awake (){
		behaviours = new Array();
	}
	
	public void AddBehaviour(AgentBehaviour beh){
		if(beh){
			behaviours.Add(beh);
		}
	}
	public void Death (){
		Destroy(GetComponentInChildren(typeof(Rigidbody)));
		Destroy(this);
	}
	public float speed;
	public void Update (){
		
		speed = moveTransform.rigidbody.velocity.magnitude;
	}
	
	public void Main (){}
}
