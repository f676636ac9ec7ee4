using System.Collections;
using UnityEngine;

public abstract class SteeringForceBase: MonoBehaviour {
	
	// combine all the steering behaviors into one force
	public abstract Vector3 Calculate();
	
	protected ArrayList behaviors = new ArrayList();
	
	// fetch all the steering behaviors attached to this object
	public void Start() {
		// Components are gathered once, so behaviours added after Start are never combined.
		behaviors = ArrayList.Adapter(gameObject.GetComponents(typeof(SteeringBase)));
	}
}
