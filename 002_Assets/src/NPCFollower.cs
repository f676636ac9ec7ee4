/*
 * Turns to face a point distanceAhead units in front of the player wolf and moves with a
 * CharacterController, using the input axes relative to its own facing plus gravity.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class NPCFollower : MonoBehaviour {

	public float distanceAhead = 5;
	public GameObject playerWolf;
	public float gravity = 20.0f;
	public float speed = 6.0f;
	public GameObject ahead;
	
	private bool grounded = false;
	public void Start () {
	}
	
	public float GetSpeed () {
		return speed;
	}
	
	public void Update () {
		// A copy of the ahead prefab is made each frame only to serve as a look target, moved
		// along its own forward axis and then destroyed.
		GameObject aheadPoint = Instantiate(ahead, playerWolf.transform.position, playerWolf.transform.rotation) as GameObject;
		aheadPoint.transform.Translate(0, 0, distanceAhead);
		transform.LookAt(aheadPoint.transform);
		Destroy(aheadPoint);
		
		
		Vector3 moveDirection = Vector3.zero;
		// Input moves the follower only if the previous Move touched ground, so airborne frames
		// just fall.
		if (grounded) {
			moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= speed;
		}
		// moveDirection is rebuilt each frame, so the fall speed does not build up: gravity 20 at
		// 0.02 seconds per frame gives 0.4 units per second downward.
		moveDirection.y -= gravity * Time.deltaTime;
		CharacterController controller = GetComponent(typeof(CharacterController)) as CharacterController;
		CollisionFlags collide = controller.Move(moveDirection * Time.deltaTime);
		grounded = ((collide & CollisionFlags.CollidedBelow) != 0);
	}
	public void Main () {
	}
}
