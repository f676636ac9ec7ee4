using UnityEngine;
using UnityScript.Lang;

[System.Serializable]

public class CrowdAgent : MonoBehaviour{
	/// <summary>
	/// Set by Crowd.AddAgent when the agent registers.
	/// </summary>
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
		// Removes the first rigidbody on this object or its children, then this component, so the
		// crowd drops the agent on its next pass.
		Destroy(GetComponentInChildren(typeof(Rigidbody)));
		Destroy(this);
	}
	public float speed;
	public void Start (){
		// prevPos is set before registering, so the first RemoveFromCell finds the cell AddAgent
		// used.
		prevPos = moveTransform.position;
		if(crowd)crowd.AddAgent(this);
	}
	public void Update (){
		// steer by the summed vectors of the active behaviours: turn to them at maxTurnSpeed (backing up to one behind if canReverse),
		// at the part of the wanted speed along the facing (slowing to turn) clamped between minSpeed and maxSpeed
		targetVector = Vector3.zero;
		for(int i = 0;i<behaviours.length;i++){
			AgentBehaviour beh = behaviours[i] as AgentBehaviour;
			// Only enabled behaviours on active objects count. Vectors are summed, not averaged,
			// so several can push beyond unit length.
			if(beh && beh.enabled && beh.gameObject.active)targetVector += beh.targetVector;
		}
		Vector3 wanted = targetVector * maxSpeed;
		if(constrainToGround)wanted.y = 0;
		float ahead = Vector3.Dot(wanted,moveTransform.forward);
		bool back = canReverse && ahead < 0;
		// When reversing, the flipped vector keeps the body facing away from the goal while it
		// backs up.
		if(back){wanted = -wanted;ahead = -ahead;}
		if(wanted != Vector3.zero)moveTransform.rotation = Quaternion.RotateTowards(moveTransform.rotation,Quaternion.LookRotation(wanted),maxTurnSpeed*Time.deltaTime);
		// With minSpeed 0.1 and maxSpeed 1, an ahead value of 0.05 still gives 0.1, so a turning
		// agent keeps creeping.
		float wantedSpeed = wanted == Vector3.zero ? 0 : Mathf.Clamp(ahead,minSpeed,maxSpeed);
		speed = Mathf.MoveTowards(speed,back ? -wantedSpeed : wantedSpeed,velocChange*Time.deltaTime);
		Vector3 velocity = moveTransform.forward * speed;
		// hold the ground under constrainToGround, else fall if gravity is allowed
		RaycastHit hit = new RaycastHit();
		// The ray starts 100 above the agent, so ground slightly above its feet is still found.
		bool grounded = constrainToGround && Physics.Raycast(moveTransform.position+Vector3.up*100,Vector3.down,out hit,Mathf.Infinity,groundCastMask);
		if(grounded)moveTransform.position = hit.point+constrainHeight;
		Rigidbody body = moveTransform.rigidbody;
		if(body){
			body.useGravity = allowGravity;
			// While falling, physics keeps the vertical speed and only the horizontal part is
			// driven.
			if(allowGravity && !grounded)velocity.y = body.velocity.y;
			body.velocity = velocity;
		}else moveTransform.position += velocity*Time.deltaTime;
		// Refiles the agent every frame; this must run before prevPos is updated.
		if(crowd){crowd.RemoveFromCell(this);crowd.AddToCell(this);}
		prevPos = moveTransform.position;
	}
	
	public void Main (){}
}
