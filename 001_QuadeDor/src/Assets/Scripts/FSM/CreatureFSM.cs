using UnityEngine;

public class CreatureFSM : StateMachine{
	
	[HideInInspector]
	public Animation anim; // The creature's animation object. This should be a child of the prefab; this is done for Unity's reasons. Every creature should have one.
	
	//=======BEHAVIOR VARIABLES
	public float biteEnergyDrainMultiplier = 1.0f; //How much energy biting this creature costs.
	
	//=============================================================================
	// Finds the creature's Animation component among its children.
	// 
	// Called at the beginning of a child's existence. A missing animation
	// component indicates a problem with the creature prefab and is reported.
	// ============================================================================
	protected void Initialize() {
		anim = (Animation)GetComponentInChildren( typeof(Animation) );
		if( !anim ) {
			print("No anim for "+gameObject.name+" at "+Time.time);
		}
	}
	
	//===============================================================
	// Searches for the nearest carcass of any type. Returns nearest
	// carcass or null if there is none to be found.
	// ===============================================================
	
	public Transform FindNearestCarcass() {
		GameObject[] gos = GameObject.FindGameObjectsWithTag ("Carcass");
		// Any carcass 99999 or more units away is never picked; with no "Carcass"-tagged objects
		// the result is null.
		float distance = 99999.0f;
		
		Transform closest = null;
		for( int i = 0 ; i < gos.Length ; i++ ) {
			Transform t = gos[i].transform;
			float cdist = (transform.position - t.position).magnitude;
			if( cdist < distance ) {
				distance = cdist;
				closest = t;
			}
		}
		return closest;
	}
	
	//===============================================================
	// Finds the nearest critter of the given type in the scene.
	// Returns the nearest critter or null if none are alive and findable.
	// ===============================================================
	public Transform ClosestCritterOfType( System.Type critterType, out float closestDistance ) {
		Vector3 pos = transform.position;
		Transform closestCritter = null;
		// Candidates start at 999, so creatures 999 or more units away are ignored, and the out
		// value stays 999 when none is found.
		closestDistance = 999.0f;
		float cdist = 999;
		// critterType must be CreatureFSM or a type derived from it for this cast to hold.
		CreatureFSM[] critters = (CreatureFSM[])FindObjectsOfType(critterType);
		for( int i = 0 ; i < critters.Length ; i++ ) {
			cdist = (critters[i].transform.position - pos).magnitude;
			// Creatures with no current state or in the "Dead" state are skipped, and so is this
			// creature itself.
			if( critters[i] && critters[i].CurrentState() && 
				critters[i].CurrentState().StateName() != "Dead" && cdist < closestDistance &&
				transform != critters[i].transform ) {
				closestDistance = cdist;
				closestCritter = critters[i].transform;
			}
		}
		return closestCritter;
	}
	
	//===============================================================
	// Determines if any creature is within the given distance.
	// ===============================================================
	public bool CreatureWithinDistance( float maxDistance ) {
		Vector3 pos = transform.position;
		float cdist = 999.0f;
		CreatureFSM[] crits = (CreatureFSM[])FindObjectsOfType( typeof( CreatureFSM ) );
		
		for( int i = 0 ; i < crits.Length ; i++ ) {
			cdist = (crits[i].transform.position - pos).magnitude;
			// Same filter as ClosestCritterOfType, but it returns at the first match instead of
			// searching for the nearest.
			if( crits[i] && crits[i].CurrentState() && 
				crits[i].CurrentState().StateName() != "Dead" && cdist < maxDistance &&
				transform != crits[i].transform ) {
				return true;
			}
		}
		return false;
	}
	
	
	
	//======================ANIMATION UTILITIES WITH NETWORKING SUPPORT==================================
	/// <summary>
	/// Animates the specified character using Unity's Animation component
	/// </summary>
	/// <param name='nm'>
	/// The name of the animation clip to play
	/// </param>
	/// <param name='speed'>
	/// The speed at which to run the animation
	/// </param>
	[RPC]
	public void Animate( string nm, float speed ) {
		// A creature with no Animation child ignores every animation call, including ones arriving
		// by RPC.
		if( !anim ) return;
		anim[nm].speed = speed;
		anim.CrossFade( nm );
		// Only the server forwards the call, so clients play it without re-sending. Buffering lets
		// clients that connect later receive it too.
		if( Network.isServer ) {
			networkView.RPC("Animate",RPCMode.OthersBuffered, nm, speed );
		}
	}
	
	/// <summary>
	/// Sets the timestamp of the given animation to 0.
	/// </summary>
	/// <param name='nm'>
	/// A valid animation clip name
	/// </param>
	[RPC]
	public void AnimationResetTime( string nm ) {
		if( !anim ) return;
		anim[nm].time = 0;	
		if( Network.isServer ) {
			networkView.RPC("AnimationResetTime", RPCMode.OthersBuffered, nm );
		}
	}
	
	[RPC]
	public float AnimationLength( string nm ) {
		// Returns 0 when there is no Animation component, so callers timing clips get zero-length
		// waits.
		if( !anim ) return 0.0f;
		return anim[nm].length;
	}
	
	
}
