using UnityEngine; 

// the abstract base class for all steering behaviors. 
// provides a skeleton for the steering behaviors


public abstract class SteeringBase : MonoBehaviour, System.IComparable {

	// if true, debug rays and other information will be displayed
	public bool debug = false;
	// component competition goes here
	protected int priority = 0;
	// the reference to the BoidBase object containing this script.
	protected BoidBase boid;
	
	// ABSTRACT METHODS
	public abstract Vector3 CalculateForce();
	public abstract string GetName();
	
	/// <summary>
	/// Combiners multiply CalculateForce by this; the default of 1 leaves the force unchanged.
	/// </summary>
	protected float steeringWeight = 1f;
		
	// ABSTRACT METHODS
	public abstract void OnStart();

	
	// the Start method should handle all connections to the components
	private void Start() {
		// connect to the base and obtain a reference
		boid = GetComponent(typeof(BoidBase)) as BoidBase;
		// call the OnStart method of the concrete behavior
		OnStart();

	}

	#region IComparable implementation
	/// <summary>
	/// Orders by ascending priority, so Sort puts lower numbers first and WTRSwP accumulates those
	/// first. Throws InvalidCastException if x is not a SteeringBase.
	/// </summary>
	public int CompareTo (object x)
	{
	    if (this.priority > ((SteeringBase)x).priority) return 1;
    	if (this.priority < ((SteeringBase)x).priority) return -1;
	    return 0;
	}
	#endregion

	#region Methods for priority stuff
	public int GetPriority() {
		return priority;
	}
	
	public void SetPriority(int priority) {
		this.priority = priority;
	}
	#endregion
	
	
	#region Weighting methods
	public float GetWeight() {
		return steeringWeight;
	}
	
	public void SetWeight(float weight) {
		steeringWeight = weight;
	}
	#endregion

}
