using UnityEngine;

[System.Serializable]
public class IsInHazard : MonoBehaviour
{
	public State targetState;
	private State state;
	/// <summary>
	/// Seconds between AIUpdate calls. The first call comes after a random 0 to updateInterval
	/// seconds.
	/// </summary>
	public float updateInterval = 1f;
	
	//look for an attached state component
	public void Start ()
	{
		
		//schedule ai update
		InvokeRepeating("AIUpdate", Random.Range(0f, updateInterval), updateInterval );
		
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
		}
	}
	
	//perform the ai update check to see if anything happens
	public void AIUpdate ()
	{
	    //do nothing in this class
	}

	public void Main ()
	{
	
	}//Main()

}//class IsInHazard
