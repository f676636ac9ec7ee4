using UnityEngine;
using System.Collections;

/// <summary>
/// Final state. It plays the death animation, swaps the live model for a carcass, strips the
/// creature's other behaviour, and can sink the body into the ground and destroy it.
/// </summary>
public class DeadState : CreatureStateBase {
	public GameObject initialCarcassObject;
	public GameObject carcassPrefab; // object to swap after animation completes
	public GameObject[] destroyOnDeath;
	
	public GameObject liveCreatureAnimationModel; // Required to play death animation
	public string deathAnimationName; // the death animation
	public float meltCarcassTime; // Time (from death) after which the body collapses into a heap, then it melts
	
	private Transform attacker;
	private GameObject carcassObject; // the dead creature gets... replaced by this.
	
	private Vector3 originalPosition = Vector3.zero;
	private Vector3 finishMeltVector = Vector3.down*2;
	
	private float timeOfDeath;
	private bool isDying = false;
	public bool carcassHasSwitched = false;
	
	private bool isElk = false;

	/// <summary>
	/// Waits for the death animation length plus 0.1 s so the swap follows the last frame. Without
	/// a model or animation name, the swap runs at once.
	/// </summary>
	IEnumerator ReplaceWithCarcass(Transform biter)
	{
		// all animals have this controller so it's safe to assume
		if (liveCreatureAnimationModel && deathAnimationName != "")
		{
			yield return new WaitForSeconds(liveCreatureAnimationModel.animation[deathAnimationName].length + 0.1f);
		}
		else
		{
			print("ERROR: live creature animation model or name is not set, death animation will not play for " + gameObject.name);
		}
		
		// Position is taken again after the wait; the melt target is measured from it.
		originalPosition = transform.position;
		
		Destroy (gameObject.transform.rigidbody);  // the rigidbody is physics based. this breaks it.

		// clean up stuff that won't be used
		for (int i = 0; i < destroyOnDeath.Length; i++)
			Destroy (destroyOnDeath[i]);
		
		if (carcassPrefab)			
		{
			// A network server spawns the carcass over the network. A client creates nothing here.
			// Offline play uses plain Instantiate and Destroy.
			if (Network.peerType == NetworkPeerType.Server) 
			{
				if (Network.peerType == NetworkPeerType.Server)
				{
					carcassObject = (GameObject)Network.Instantiate(carcassPrefab, transform.position, transform.rotation, 0);
					// Only the machine that owns the biter's networkView tells it about the new
					// carcass.
					if (biter.networkView.isMine) biter.SendMessage("RefreshCarcassObject", carcassObject);
					Network.Destroy(gameObject.transform.root.gameObject);
					
					if (isElk)
					{
						MissionFSM.main.RegisterElkCarcass(carcassObject.transform);
					}
				}
			}
			else if (!Network.isClient)
			{
				carcassObject = (GameObject)Instantiate(carcassPrefab, transform.position, transform.rotation);
				biter.SendMessage ("RefreshCarcassObject", carcassObject, SendMessageOptions.DontRequireReceiver);
				Destroy (gameObject.transform.root.gameObject);
					
				if (isElk)
				{
					MissionFSM.main.RegisterElkCarcass(carcassObject.transform);
				}			
			}
			
			// Enter checks this flag, so the swap is not started a second time.
			carcassHasSwitched = true;
		}
		
	}
	
	public bool IsDying()
	{
		return isDying;
	}
	
	public override string StateName()
	{
		return "Dead";
	}
	
	public void Bite(Transform biter)
	{
		attacker = biter;
		
		// carcassObject stays empty until the swap has run on this machine.
		if (!carcassObject) // if we haven't switched out yet, stop the other wolf from biting
		{
			biter.SendMessage("StopBitingMe", transform);
		}
	}
	
	public void SetLastAttacker(Transform biter)
	{
		attacker = biter;
	}
	
	public void SwitchToCarcass(Transform biter)
	{
		// With no known attacker, the first WolfFSM found takes its place as the biter.
		if (!biter)
		{
			WolfFSM wfsm = (WolfFSM)FindObjectOfType(typeof(WolfFSM));
			biter = wfsm.transform;
		}
		
		StartCoroutine("ReplaceWithCarcass", biter);
	}

	/// <summary>
	/// base.Enter must run first: it sets up the boid and steering components that are destroyed at
	/// the end of this method.
	/// </summary>
	public override void Enter(GameObject go)
	{
		// rip out some components
		
		isDying = true;
		
		timeOfDeath = Time.time;
		originalPosition = transform.position;
	
		base.Enter(go); // boid and steering gets destroyed at the end
		
		// play death animation
		if (deathAnimationName != "")
		{
			gameObject.SendMessage ("ChangeAnimation", deathAnimationName);
		}
		
		if (transform.rigidbody)
		{
			Destroy(transform.rigidbody);
		}
		
		// because the elk gets replaced with carcass, we can't rely on it
		// knowing where it died
		if (GetComponent(typeof(ElkFSM)))
		{
			isElk = true;
		}
		
		if (!carcassHasSwitched)
		{
			// transition from live to carcass model
			SwitchToCarcass(attacker);
		}
				
		// go away, wolf!
		if (GetComponent(typeof(WolfFSM)))
		{
			boid.GrowRoots();
		}
		else
		{
			Destroy (boid);
		}
		
		Destroy(collider);
		// Every other state is removed so only this one can run.
		foreach (CreatureStateBase state in GetComponents(typeof(CreatureStateBase)))
		{
			if (state != this)
				Destroy (state);
		}
		foreach (SteeringBase force in GetComponents(typeof(SteeringBase)))
		{
			Destroy (force);
		}
		Destroy (GetComponent(typeof(GaitController)));
		Destroy (GetComponent(typeof(SteeringForceBase)));
	}

	public override void Exit(GameObject go)
	{
		base.Exit(go);
	}

	public override void Execute(GameObject go)
	{
		base.Execute(go);
		
		// cool stuff about melting into the ground
		if (meltCarcassTime > 0.0f && (Time.time - timeOfDeath) > meltCarcassTime)
		{
			if (gameObject.collider)
			{
				Destroy (gameObject.collider);
			}
			
			// We want to get rid of things that are attached to the body, like the little emoticon
			// that says what the carcass is doing
			BroadcastMessage("OnObjectInaccessible", SendMessageOptions.DontRequireReceiver);
			
			// With t = 0.05*deltaTime the gap shrinks by about 5% per second. Sinking from 2 units
			// down to the 0.1 cutoff takes roughly a minute at any frame rate.
			transform.position = Vector3.Lerp(transform.position, originalPosition + finishMeltVector, 0.05f * Time.deltaTime);
			if ((transform.position - (originalPosition + finishMeltVector)).magnitude < 0.1)
			{
				// Only the server or an offline game destroys the body; clients leave it alone
				// here.
				if (Network.isServer)			
				{
					Network.Destroy (transform.root.gameObject);
				}
				else if (!Network.isClient)
				{
					Destroy (transform.root.gameObject);
				}
			}
		}
	}
}
