/*
 * Each frame aims the chain of transforms from below ikRoot down to this object at a target point,
 * limiting each link's turn by its child's local z offset.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class IK : MonoBehaviour {
	public Transform ikRoot;
	public Vector3 targetPoint;
	public float maxAnglePerUnit = 45f;
	public bool getPointFromTransform= true;
	public Transform ikTarget;
	public float weight = 1f;
	
	
	public void Update () {
		if( getPointFromTransform )
			targetPoint = ikTarget.position;
		
		CalculateTransforms();
	}

	public void CalculateTransforms () {
		var stack = new UnityScript.Lang.Array();

		Transform t = transform;
		// Walking up through the parents and unshifting each one leaves the array ordered
		// root-first, with ikRoot itself left out.
		while( t != null  && t != ikRoot )
		{
			stack.Unshift( t );
			t = t.parent;
		}
		
		// Reaching null means ikRoot was not an ancestor, so the topmost transform is shifted off
		// the array and becomes the root.
		if( t == null ) {
			ikRoot = stack.Shift() as Transform;
			print("ikRoot was not a direct ancestor of this object! Using the transform's root, " + ikRoot.gameObject.name + ".");
		}
		
		
		var curForward = ikRoot.forward;
		Transform childTransform;
		// The last element is this object, which has no child, so it is not rotated; curForward
		// carries over so that each link starts from its parent's direction.
		for(var idx = 0; idx < stack.length-1; ++idx ) {
			Transform curTransform = stack[idx] as Transform;
			childTransform = stack[idx+1] as Transform;
			
			var heading = targetPoint - curTransform.position;

			var length = childTransform.localPosition.z;
			// A child offset of 2 at 45 degrees per unit allows up to 90 degrees, about 1.57
			// radians, of turn for this link.
			curForward = Vector3.RotateTowards(curForward, heading, length * maxAnglePerUnit * Mathf.Deg2Rad, 0);
			curTransform.rotation = Quaternion.LookRotation( curForward );
		}
	}
	public void Main () {
	}
}
