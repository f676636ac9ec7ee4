using UnityEngine;

/// <summary>
/// Switches to targetState on each AIUpdate tick in which the Physiology found above this object
/// reports damage.
/// </summary>
[System.Serializable]
public class OnAttacked : MonoBehaviour
{
	public State targetState;
	private State state;
	private Physiology phys;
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
		else //if we had a proper state component, check for a physiology script
		{
			//find the first transform above this that has a physiology script
			Transform p = transform.parent;
			// The search starts at the parent and stops at the first ancestor holding either a
			// Physiology or a CrowdAgent, so it never climbs past the agent root.
			while(p && !p.GetComponent(typeof(Physiology)) && !p.GetComponent(typeof(CrowdAgent)))
				p = p.parent;
			
			if(p)
			{
				// When the walk stopped on a CrowdAgent without a Physiology, its children are
				// searched as well.
				phys = p.GetComponent(typeof(Physiology)) as Physiology;
				if( !phys )
					phys = p.GetComponentInChildren(typeof(Physiology)) as Physiology;
			}
			else
			{
				// No matching ancestor was found before the root, so there is nothing to watch.
				print ("couldn't find a Physiology script!");
				enabled = false; //turn off this script component
			}
		}
	}
	
	//perform the ai update check to see if anything happens
	public void AIUpdate ()
	{
	    // phys stays null when Start disabled this component or found no Physiology, and the
	    // repeating invoke may still call in, so this test covers both cases.
	    if( phys && gameObject.active )
	    {
	        if( phys.wasDamaged() )
	        {
	            print(gameObject.name + " was Damaged");
				state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
	        }
	    }
	}
	
	public void Main ()
	{
	
	}//Main()

}//class OnAttacked

[System.Serializable]
public class OnEnterRefuge : MonoBehaviour
{
	public State targetState;
	private State state;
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
	}
	
	public void Main ()
	{
	
	}//Main()
}//class OnEnterRefuge

/// <summary>
/// With firstFrameOnly one press triggers once, from Update; otherwise a held key triggers once per
/// AIUpdate tick.
/// </summary>
[System.Serializable]
public class OnKeyPress : MonoBehaviour
{
	public State targetState;
	public string triggerKey;
	public bool firstFrameOnly = true;
	private State state;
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
			// Disabling does not stop an InvokeRepeating, so it is cancelled here too.
			CancelInvoke();
		}
		
	}
	
	//a key-down lasts one frame: look for it every frame
	public void Update ()
	{
		// GetKeyDown is true only in the frame the key went down, so this check cannot wait for
		// the slower AIUpdate tick.
		if( firstFrameOnly && triggerKey != string.Empty && Input.GetKeyDown(triggerKey) )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
	}
	
	//perform the ai update check to see if anything happens
	public void AIUpdate ()
	{
	    // An empty triggerKey never triggers.
	    if( triggerKey == string.Empty ) return;
		if( !firstFrameOnly && Input.GetKey (triggerKey) )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
	}
	
	public void Main ()
	{
	
	}//Main()
}//class OnKeyPress

[System.Serializable]
public class OnRandomTimedInterval : MonoBehaviour
{
	public State targetState;
	public float baseTime = 10.0f;
	public float randOffset = 5.0f;
	private State state;
	private GenericFSM fsm;
	
	//look for the attached state component
	public void Start ()
	{
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
		}
	}
	
	//do whatever the state provider to this script does
	public System.Collections.IEnumerator Activate ()
	{
		if( gameObject.active )
		{
			// With baseTime 10 and randOffset 5 the wait falls between 5 and 15 seconds.
			yield return new WaitForSeconds( baseTime + Random.Range(randOffset*-1, randOffset) );
			// ActivateState runs on the fsm's coroutine list, so Deactivate here cannot stop it
			// once started.
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
		}
		yield break;
	}
	
	//turn the mechanism off and remove all pending actions
	public void Deactivate ()
	{
		//just turn off the running behaviours, this likely won't be used outside of running a script, but this is like
		//the clean up method
		StopAllCoroutines();
	}
	
	public void Main ()
	{
	
	}//Main()

}//class OnRandomTimedInterval

[System.Serializable]
public class OnOutOfRange : MonoBehaviour
{
	public State targetState;
	private State state;
	private PredatorRangeWeighted ranger;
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
		else //if we had a proper state component, check for a predator range script
		{
			//find the first transform above this that has a predator range script
			Transform p = transform.parent; //start at first one up
			while(p && !p.GetComponent(typeof(PredatorRangeWeighted)) && !p.GetComponent(typeof(CrowdAgent)))
				p = p.parent; //go up more
			
			if(p)
			{
				ranger = p.GetComponent(typeof(PredatorRangeWeighted)) as PredatorRangeWeighted;
				if( !ranger )
					ranger = p.GetComponentInChildren(typeof(PredatorRangeWeighted)) as PredatorRangeWeighted;
			}
			else
			{
				print ("couldn't find a Predator Range script!");
				enabled = false; //turn off this script component
			}
		}
	}
	
	//perform the ai update check to see if anything happens
	public void AIUpdate ()
	{
		// ranger.isInRange is set by the ranger's own tick, so this reading may be up to one of
		// its intervals old. While no target is in range this switches again on every tick.
		if( ranger  && gameObject.active && !ranger.isInRange )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
	}
	
	public void Main ()
	{
	
	}//Main()

}//class OnOutOfRange

[System.Serializable]
public class OnTakeDamage : MonoBehaviour
{
	public State targetState;
	private State state;
	private Physiology phys;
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
		else //if we had a proper state component, check for a physiology script
		{
			//find the first transform above this that has a physiology script
			Transform p = transform.parent;
			while(p && !p.GetComponent(typeof(Physiology)) && !p.GetComponent(typeof(CrowdAgent)))
				p = p.parent;
			
			if(p)
			{
				phys = p.GetComponent(typeof(Physiology)) as Physiology;
				if( !phys )
					phys = p.GetComponentInChildren(typeof(Physiology)) as Physiology;
			}
			else
			{
				print ("couldn't find a Physiology script!");
				enabled = false; //turn off this script component
			}
		}
	}
	
	//perform the ai update check to see if anything happens
	public void AIUpdate ()
	{
	    if( phys && gameObject.active && phys.wasDamaged() )
	        state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
	}
	
	public void Main ()
	{
	
	}//Main()

}//class OnTakeDamage

[System.Serializable]
public class OnTimedInterval : MonoBehaviour
{
	public State targetState;
	public float baseTime = 10.0f;
	private State state;
	
	//look for the attached state component
	public void Start ()
	{
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
		}
	}
	
	//do whatever the state provider to this script does
	public System.Collections.IEnumerator Activate ()
	{
		if( gameObject.active )
		{
			yield return new WaitForSeconds( baseTime );
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
		}
		yield break;
	}
	
	//turn the mechanism off and remove all pending actions
	public void Deactivate ()
	{
		//just turn off the running behaviours, this likely won't be used outside of running a script, but this is like
		//the clean up method
		StopAllCoroutines();
	}
	
	public void Main ()
	{
	
	}//Main()

}//class OnTimedInterval

[System.Serializable]
public class PredatorRangeWeighted : MonoBehaviour
{
//class vars and constants
	public State targetState;
	/// <summary>
	/// Range at full weighting. Targets off to the side or behind must be closer, see
	/// distWeighting.
	/// </summary>
	public float maxRange = 25;
	public Transform[] targets;
	public bool traverseChildren = false;
	/// <summary>
	/// Null until FindRealTargets runs one frame after Start, and AIUpdate returns early until
	/// then.
	/// </summary>
	private Transform[] realTargets; //to get around issues of not being able to set it
	public bool printDebugs = false;
	public Transform HeadObject;
	/// <summary>
	/// Sets how far the facing angle shrinks the range. 0 ignores the angle, and Mathf.Lerp clamps
	/// anything above 1 to 1.
	/// </summary>
	public float weight = 0.5f;
	/// <summary>
	/// Reset each tick while active and read by OnOutOfRange.
	/// </summary>
	public bool isInRange = false;
	private State state;
	public float updateInterval = 1f;

//main semi-constructor
	public System.Collections.IEnumerator Start ()
	{
		//schedule ai update
		InvokeRepeating("AIUpdate", Random.Range(0f, updateInterval), updateInterval );
		
		//set up head if we don't have one
		if(!HeadObject) 
			HeadObject = transform;
		
		//look for an attached state component
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
			yield break;
		}
		
		//wait for other scripts in the idle state loop to register themselves with the FSM
		yield return null;
		
		// Targets are gathered one frame late, after the other scripts have registered with the
		// FSM.
		FindRealTargets();
	}
	
	public void FindRealTargets ()
	{
		if(traverseChildren)
		{
			var realList = new System.Collections.Generic.List<Transform>();
			
			//go through all the targets defined by the designer
			for(var i=0; i < targets.Length; i++)
			{
				//to determine whether or not we travers the down the children
				if(!traverseChildren)
				{
					if(targets[i]) //skip if null
						realList.Add(targets[i]);
				}
				
				//if we are traversing the child list check if we have a child, if so, add it to the list, otherwise
				//do nothing
				if(traverseChildren && targets[i] && targets[i].childCount > 0)
				{
					// Only the direct children of each target are collected, not the target
					// itself. The broadcast makes any of these scripts on a child and its
					// descendants rebuild their own lists.
					foreach(Transform chld in targets[i])
					{
						if( chld ) //skip if nothing
						{
							realList.Add(chld); //we need to check the first child explcitly
												//elements done node return themselves
							chld.BroadcastMessage("FindRealTargets", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			// Without traverseChildren the designer's array is used as it is, and null entries are
			// skipped in AIUpdate.
			realTargets = realList.ToArray();
		}
		else	realTargets = targets; //set the real targets as the designer set tragets
	}	

//update loop to determine if we're in a range or not
	public void AIUpdate ()
	{
	    // An inactive object returns before the reset, so isInRange keeps its last value.
	    if( !gameObject.active ) return; //return early if the game object is our of play
		
		isInRange = false;

		//if we have no targets or fsm or phys component no update should be done ;/
		if( realTargets == null || !state || !state.fsm || !state.fsm.phys) return;
		
		for(var i=0; i < realTargets.Length; i++) //foreach lop has a bug and won't do this on typed array :-/
		{
			if(!realTargets[i]) continue; //skip if null
			// Distance is measured from the fsm's Physiology transform, while the angle is taken
			// from HeadObject's forward.
			var lookTarget = realTargets[i].position - state.fsm.phys.transform.position;
			var dist = lookTarget.magnitude;
			
			//print debugging if we're doing that
			if(printDebugs) 
				print(gameObject.name + " is evaluating distance to " + realTargets[i].gameObject.name + ": " + dist);

			//check the angle to the objedct and determine the distance weighting we should use
			var targetAngle = 1 - Vector3.Angle(HeadObject.forward, lookTarget)/180; //get how the angle fits in front segment
			// The angle maps 0, 90 and 180 degrees to 1, 0.5 and 0. With weight 0.5 a target at 90
			// degrees gets 0.75, so maxRange 25 becomes 18.75, and a target straight behind gets
			// 12.5.
			var distWeighting = Mathf.Lerp(1, targetAngle, weight); //how much say the weightign is going to play in our calculation
			
			//if we're in range, set the flag and break out of the checking loop
			if( dist < maxRange * distWeighting)
			{
				isInRange = true;
				// The first target in range ends the loop, so each tick starts at most one switch.
				break;
			}//if maxRange
		}//target checking for lop
		
		//switch states if we're in range
		if( isInRange )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
		
	}//AIUpdate()

	public void Main ()
	{
	
	}//Main()
}//class PredatorRangeWeighted

/// <summary>
/// Switches when any target lies strictly between minRange and maxRange from the fsm's Physiology.
/// </summary>
[System.Serializable]
public class WithinRange : MonoBehaviour
{
//class vars and constants
	public State targetState;
	public float minRange = 1f;
	public float maxRange = 2f;
	public Transform[] targets;
	public bool traverseChildren = false;
	private Transform[] realTargets; //to get around issues of not being able to set it
	public bool printDebugs = false;
	private State state;
	public float updateInterval = 1f;
	
//main semi-constructor
	public System.Collections.IEnumerator Start ()
	{
		//schedule ai update
		InvokeRepeating("AIUpdate", Random.Range(0f, updateInterval), updateInterval );
		
		//look for an attached state component
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
			yield break;
		}
		
		//wait for other scripts in the idle state loop to register themselves with the FSM
		yield return null;
		
		FindRealTargets();
	}
	
	public void FindRealTargets ()
	{
		if(traverseChildren)
		{
			var realList = new System.Collections.Generic.List<Transform>();
			
			//go through all the targets defined by the designer
			for(var i=0; i < targets.Length; i++)
			{
				//to determine whether or not we travers the down the children
				if(!traverseChildren)
				{
					if(targets[i]) //skip if null
						realList.Add(targets[i]);
				}
				
				//if we are traversing the child list check if we have a child, if so, add it to the list, otherwise
				//do nothing
				if(traverseChildren && targets[i] && targets[i].childCount > 0)
				{
					foreach(Transform chld in targets[i])
					{
						if( chld ) //skip if nothing
						{
							realList.Add(chld); //we need to check the first child explcitly
												//elements done node return themselves
							chld.BroadcastMessage("FindRealTargets", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			realTargets = realList.ToArray();
		}
		else	realTargets = targets; //set the real targets as the designer set tragets
	}	

//update loop to determine if we're in a range or not
	public void AIUpdate ()
	{
		var inRange = false;
		
		//if we have no targets or fsm or phys component no update should be done
		if( realTargets == null || !state || !state.fsm || !state.fsm.phys) return;
		
		for(var i=0; i < realTargets.Length; i++) //foreach lop has a bug and won't do this on typed array :-/
		{
			if(!realTargets[i]) continue; //skip if null
			var lookTarget = realTargets[i].position - state.fsm.phys.transform.position;
			var dist = lookTarget.magnitude;
			
			//print debugging if we're doing that
			if(printDebugs) 
				print(gameObject.name + " is evaluating distance to " + realTargets[i].gameObject.name + ": " + dist);
			
			//if we're in range, set the flag and break out of the checking loop
			if( dist > minRange && dist < maxRange)
			{
				// Both bounds are exclusive: with the defaults a distance of exactly 1 or 2 does
				// not count.
				inRange = true;
				break;
			}
		}
		
		//switch states if we're in range
		if( inRange )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
		
	}
	
	public void Main ()
	{
	
	}//Main()
}//class WithinRange

/// <summary>
/// Same as WithinRange, but both bounds shrink with the angle off HeadObject's forward.
/// </summary>
[System.Serializable]
public class WithinRangeWeighted : MonoBehaviour
{
//class vars and constants
	public State targetState;
	public float minRange = 1f;
	public float maxRange = 2f;
	public Transform[] targets;
	public bool traverseChildren = false;
	private Transform[] realTargets; //to get around issues of not being able to set it
	public bool printDebugs = false;
	public Transform HeadObject;
	public float weight = 0.5f;
	private State state;
	public float updateInterval = 1f;
	
//main semi-constructor
	public System.Collections.IEnumerator Start ()
	{
		//schedule ai update
		InvokeRepeating("AIUpdate", Random.Range(0f, updateInterval), updateInterval );
		
		//set up head if we don't have one
		if(!HeadObject) 
			HeadObject = transform;
		
		//look for an attached state component
		state = gameObject.GetComponent(typeof(State)) as State;
		if( !state )
		{
			print("No state script attached!");
			enabled = false; //turn off this script component
			yield break;
		}
		
		//wait for other scripts in the idle state loop to register themselves with the FSM
		yield return null;
		
		FindRealTargets();
	}
	
	public void FindRealTargets ()
	{
		if(traverseChildren)
		{
			var realList = new System.Collections.Generic.List<Transform>();
			
			//go through all the targets defined by the designer
			for(var i=0; i < targets.Length; i++)
			{
				//to determine whether or not we travers the down the children
				if(!traverseChildren)
				{
					if(targets[i]) //skip if null
						realList.Add(targets[i]);
				}
				
				//if we are traversing the child list check if we have a child, if so, add it to the list, otherwise
				//do nothing
				if(traverseChildren && targets[i] && targets[i].childCount > 0)
				{
					foreach(Transform chld in targets[i])
					{
						if( chld ) //skip if nothing
						{
							realList.Add(chld); //we need to check the first child explcitly
												//elements done node return themselves
							chld.BroadcastMessage("FindRealTargets", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			realTargets = realList.ToArray();
		}
		else	realTargets = targets; //set the real targets as the designer set tragets
	}	

//update loop to determine if we're in a range or not
	public void AIUpdate ()
	{
		var inRange = false;
		
		//if we have no targets or fsm or phys component no update should be done ;/
		if( realTargets == null || !state || !state.fsm || !state.fsm.phys) return;
		
		
		for(var i=0; i < realTargets.Length; i++) //foreach lop has a bug and won't do this on typed array :-/
		{
			if(!realTargets[i]) continue; //skip if null
			var lookTarget = realTargets[i].position - state.fsm.phys.transform.position;
			var dist = lookTarget.magnitude;
			
			//print debugging if we're doing that
			if(printDebugs) 
				print(gameObject.name + " is evaluating distance to " + realTargets[i].gameObject.name + ": " + dist);

			//check the angle to the objedct and determine the distance weighting we should use
			var distWeighting = 1f;
			// A weight of 0 or below skips the angle and keeps the plain band.
			if(weight > 0f)
			{
				var targetAngle = 1 - Vector3.Angle(HeadObject.forward, lookTarget)/180; //get how the angle fits in front segment
				// With weight 0.5 a target straight behind gets 0.5, so the default band 1 to 2
				// becomes 0.5 to 1.
				distWeighting = Mathf.Lerp(1, targetAngle, weight); //how much say the weightign is going to play in our calculation
			}
			
			//if we're in range, set the flag and break out of the checking loop
			if( dist > minRange * distWeighting && dist < maxRange * distWeighting)
			{
				inRange = true;
				break;
			}
		}
		
		//switch states if we're in range
		if( inRange )
			state.fsm.StartCoroutine( state.fsm.ActivateState( targetState ) );
		
	}
	
//stock class functions
	public void Main ()
	{
	
	}//Main()
}//class WithinRangeWeighted
