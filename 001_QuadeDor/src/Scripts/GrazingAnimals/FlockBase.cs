/*
 * Spawns a group of BoidBase creatures, keeps them in one shared list and moves this object along
 * with them. SpawnFlock places the spawner on the terrain, decides how many secondary creatures to
 * use, starts one pattern coroutine and polls until that coroutine sets spawnFinished. Only then
 * does it hand the flock to each member's SteeringBase components and to the subclass through
 * ProcessSpecialComponents. Each frame Update moves this object to the centre of the nearby
 * members, and can destroy its root once none remain in range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum SpawnPattern
{
	FiringSquad,
	Grid,
	Random
}

public abstract class FlockBase : MonoBehaviour
{
	public SpawnPattern spawnType;
	public bool spawnOnStart = true;
	public int flockSize = 8;
	public float groundStartHeight;
	public bool groundCreatures = true;
	public bool destroyOnEmpty = true;
	public float maxFlockDistance = 50f;
	public BoidBase creaturePrefab;
	public BoidBase secondaryPrefab;
	public int percentSecondaryCreatures = 20;
	protected ArrayList flockMembers = new ArrayList();
	protected Transform enemy;
	int secondaryMembersCount;
	public float healthCurveShape = 0.3f;
	public float healthLookupMin = -10f;
	public float healthLookupMax = -1f;
	public float addBackForEachKill = 0.02f;
	public float addBackCap = 0.9f;
	public float multiplayerHealthBonus;

	private bool spawnFinished;

	public void Start()
	{
		if (spawnOnStart)
		{
			StartCoroutine(SpawnFlock());
		}
	}
	
	/// <summary>
	/// Walks the list from the end so RemoveAt never shifts an entry not yet visited. A server
	/// sends a buffered RPC so clients that join later also drop the boid, an offline game destroys
	/// it locally, and a client only clears its own list.
	/// </summary>
	public void DestroyMembers()
	{
		for (int i=flockMembers.Count-1; i>=0; i--)
        {
			if (Network.isServer)
            {
				GameObject boidGo = ((BoidBase)flockMembers[i]).gameObject;
				print("Network server destroying boid flock member " + i + " at " + Time.time);
				boidGo.networkView.RPC("NetworkDestroyBoid", RPCMode.AllBuffered, boidGo.networkView.viewID);
            }
			else if (!Network.isClient)
			{
				if ((BoidBase)flockMembers[i] != null)
					Destroy(((BoidBase)flockMembers[i]).gameObject);
			}
			flockMembers.RemoveAt(i);
		}
	}
	
	//return the memebers of the flock
	public ArrayList GetMembers()
	{
		return flockMembers;
	}
	
	public abstract void ProcessSpecialComponents(Component comp);
	
	/// <summary>
	/// Links the boid back to this flock and copies the ground setting before storing it, so the
	/// list only holds boids already set up; always returns true.
	/// </summary>
	public bool AddTo(BoidBase boid)
	{
		boid.LinkIn(this);
		boid.constrainToGround = groundCreatures;
		flockMembers.Add(boid);
		return true;
	}
	
	public void RemoveFrom(BoidBase boid)
	{
		flockMembers.Remove(boid);
	}
	
	public void SetFlockEnemy(Transform enemy)
	{
		this.enemy = enemy;
	}
	
	public void SetMemberCount(int memberCount)
	{
		flockSize = memberCount;
	}
	
	
	/// <summary>
	/// Raises a spawn health fraction toward addBackCap. Offline, each cow/elk kill in the player
	/// stats adds addBackForEachKill; online, a flat multiplayerHealthBonus is added. Values at or
	/// above the cap come back unchanged, e.g. 0.999 stays 0.999, while 0.499 with 10 kills becomes
	/// 0.699.
	/// </summary>
	public float CalculateAddBack(float curr)
	{
		if ( curr < addBackCap)
		{	
			if (Network.peerType == NetworkPeerType.Disconnected)
			{
				curr += addBackForEachKill * MissionFSM.main.GetPlayerStats ().cowElkKilled;
			} 
			else 
			{
				curr += multiplayerHealthBonus;	
			}

			if (curr > addBackCap) curr = addBackCap;
		}
		
		return curr;
	}
	
	public IEnumerator SpawnPatternFiringSquad()
	{
		//non-random, boids line up at specified intervals
		BoidBase prefab;
		BoidBase boid = null;
		float distance_between_boids = 2f;
		// Boids are placed 2 units apart along world x, and the first secondaryMembersCount
		// indices use the secondary prefab.
		for (int i=0; i<flockSize; i++)
		{
			//create a boid at the desired spot
			if (i < secondaryMembersCount)
			{
				prefab = secondaryPrefab;
			}
			else 
			{
				prefab = creaturePrefab;
			}
			// Only a server or an offline game instantiates; on a client boid stays null and
			// nothing joins the list.
			if (Network.isServer)
			{
				boid = (BoidBase) Network.Instantiate(prefab, transform.position +  new Vector3(i * distance_between_boids, 0, 0), Quaternion.identity, 0);
			} else if (!Network.isClient) 
				boid = (BoidBase) Instantiate(prefab, transform.position + new Vector3(i * distance_between_boids, 0, 0), Quaternion.identity);
		
			//insert the boid into the flock
			if (boid)
			{
				AddTo(boid);

				//update health display
				float healthFrac = 0;
				if (flockSize > 1)
				{
					// The exponent runs linearly from healthLookupMin at the first boid to
					// healthLookupMax at the last, scaled by healthCurveShape. With the defaults
					// and 8 boids, i=0 gives 1-10^-3 ≈ 0.999 and i=7 gives 1-10^-0.3 ≈ 0.499,
					// before add-back.
					healthFrac = 1- Mathf.Clamp(Mathf.Pow(10, (healthLookupMin + i*(healthLookupMax - healthLookupMin) / (flockSize-1)) * healthCurveShape),0,1);
					healthFrac = CalculateAddBack(healthFrac);			
				}
				else 
				{
					healthFrac = 1f;
				}
				boid.SendMessage("SetHealthFraction", healthFrac);
			}
			
			// Spawns are spread 0.05 seconds apart, so spawnFinished is set only after the whole
			// loop has run.
			yield return new WaitForSeconds(0.05f);
		}
		spawnFinished = true;
	}
	
	
	public IEnumerator SpawnPatternGrid()
	{
		BoidBase prefab;
		BoidBase boid = null;
        float distance_between_boids = 2f;
		int column = 0;
		int lastRow = 0;
		for (int i = 0; i < flockSize; i++)
		{
			// Dividing by 2.5 and truncating groups indices 0-2, 3-4, 5-7 and 8-9, so rows
			// alternate between three and two boids; column restarts at 0 whenever the row
			// changes.
			int row = (int)(i / 2.5f);
			if (lastRow != row)
			{
				column = 0;
			}
			
			//create a boid at the desired spot
			if (i < secondaryMembersCount) 
			{
				prefab = secondaryPrefab;
			}
			else 
			{
				prefab = creaturePrefab;
			}
			
			if (Network.isServer)
			{
				boid = (BoidBase) Network.Instantiate(prefab, transform.position + new Vector3(column * distance_between_boids, 0, row * distance_between_boids), Quaternion.identity, 0);
			}
			else if (!Network.isClient) boid = (BoidBase) Instantiate(prefab, transform.position + new Vector3(column * distance_between_boids, 0, row * distance_between_boids), Quaternion.identity);
			
			//insert the boid into the flock
			if (boid)
			{
				AddTo(boid);

				//update health display
				float healthFrac = 0;
				if (flockSize > 1)
				{
					healthFrac = 1- Mathf.Clamp(Mathf.Pow(10,(healthLookupMin + i*(healthLookupMax - healthLookupMin) / (flockSize-1) )* healthCurveShape),0,1);
					healthFrac = CalculateAddBack(healthFrac);
				}
				else
				{
					healthFrac = 1f;
				}
				boid.SendMessage("SetHealthFraction", healthFrac);
			}

			column++;
			lastRow = row;

			yield return new WaitForSeconds(0.05f);
		}
		spawnFinished = true;
	}
	
	/// <summary>
	/// Spawns nothing; it only releases the wait in SpawnFlock.
	/// </summary>
	public IEnumerator SpawnPatternRandom()
	{
		spawnFinished = true;
		yield return new WaitForSeconds(0.0f);
	}

	public IEnumerator SpawnFlock()
	{
		//position this flock game object on the terrain if need be
		if (groundCreatures)
		{
			transform.position = new Vector3(transform.position.x, Terrain.activeTerrain.SampleHeight(transform.position), transform.position.z);
		}
		
		
		//set the number of secondary members
		secondaryMembersCount = (int)(flockSize * (percentSecondaryCreatures * 0.01f));

		//spawn our creatures based on our spawn pattern
		flockMembers = null;
		// Starts with a fresh list sized to flockSize. The secondary count just above truncates,
		// so 8 members at 20 percent gives 1.6, which becomes 1.
		flockMembers = new ArrayList(flockSize);
		
		// spawnFinished is cleared before the pattern coroutine starts, because the pattern sets
		// it true when done and the loop below checks it once per frame.
		spawnFinished = false;
		switch (spawnType)
		{
		case SpawnPattern.FiringSquad:
			StartCoroutine(SpawnPatternFiringSquad());
			break;
		case SpawnPattern.Grid:
			StartCoroutine(SpawnPatternGrid());
			break;
		case SpawnPattern.Random:
			StartCoroutine(SpawnPatternRandom());
			break;
		}
		while (!spawnFinished)
		{
			//we have to wait until the flock has spawned to process it; otherwise the flock members
			//might not be instantiated
			yield return new WaitForSeconds(0.0f);
		}
		
    	// Runs once after spawning. Each member's SteeringBase components that implement
    	// IFlockMember get this flock, and every component, linked or not, goes to the subclass to
    	// receive its targets.
    	for (int i = 0; i < flockMembers.Count; i++)
    	{
			//get the steering behaviour components of each boid
			BoidBase member = (BoidBase)flockMembers[i];
			Component[] components = member.GetComponents(typeof(SteeringBase));
			
			for (int j = 0; j < components.Length; j++)
			{
				//link flock members to this flock, then let the subclass handle the rest
				Component comp = components[j];
				if (comp is IFlockMember)
				{
					((IFlockMember)comp).SetFlock(this);
				}
				
				ProcessSpecialComponents(comp);
			}
        }
	}
	
	/// <summary>
	/// Returns the whole member list; sender is not used, so callers have to skip themselves.
	/// </summary>
	public ArrayList VisibleFriends(BoidBase sender)
	{
		return flockMembers;
	}
	
	
	public Transform GetFlockEnemy()
    {
        return enemy;
    }
	
	/// <summary>
	/// Destroyed members, and members farther than maxFlockDistance from the current centre, are
	/// left out of the average. When none are counted, the root object is destroyed if
	/// destroyOnEmpty is set.
	/// </summary>
	void Update()
	{
		if (flockMembers == null)
			return;
		Vector3 positionSum = Vector3.zero;
		int count = 0;
		for (int i = 0; i < flockMembers.Count; i++)
		{
			BoidBase boid = (BoidBase)flockMembers[i];
			if (boid)
			{
				if ((boid.transform.position - transform.position).magnitude > maxFlockDistance)
				{
					continue;
				}
				positionSum += ((BoidBase)flockMembers[i]).transform.position;
				count++;
			}
		}
		if (count > 0)
		{
			transform.position = positionSum / count;
		}
		else if (destroyOnEmpty)
		{
			Destroy(transform.root.gameObject);
		}
	}
	
	
}
