/*
 * Spawns a carcass at a ground point when a player enters this trigger, and hands the carcass to
 * the mission manager so that a coyote or grizzly threat can follow. Start puts the spawn point on
 * the terrain surface. The mission manager is told about entry through OnCarcassAreaTrigger and is
 * expected to start DoInstantiate. The coroutine creates or reuses the carcass, clears the preview
 * plume, waits a random delay, picks the creature type and registers the carcass unless the player
 * has left. Trigger events are ignored on network clients.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo;
using Boo.Lang;

[Serializable()]
public class CarcassTrigger : MonoBehaviour
{
	public GameObject triggerCreature;
	public GameObject carcassPrefab;
	public float lifetimeCheckInterval = 20;
	public float maxStayAliveDistance = 30;
	public bool spawnsCoyote = false;
	public bool spawnsGrizzly = false;
	public float chanceOfGrizzly = 0.25f;
	public float maxCoyoteSpawnDelay = 10f;
	public float minCoyoteSpawnDelay = 0;
	public float destroyCoyoteOnEnemyDistance = 50;
	public GameObject previewPlume;
	/// <summary>
	/// Blocks a second spawn once DoInstantiate has run.
	/// </summary>
	private bool carcassIsActive = false;
	private GameObject carcassInstance;
	private Collider storedCollider;
	private MissionFSM missionManager;
	private GameObject coyotesFlockInstance;
	private TerrainData terrainData;
	/// <summary>
	/// The trigger's position, with y replaced by the terrain height, used for both the preview
	/// plume and the carcass.
	/// </summary>
	private Vector3 spawnPos;

	public bool playerExited = false;

	public void Start()
	{
		this.missionManager = ((MissionFSM)(GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM))));
		if (!(this.terrainData) && Terrain.activeTerrain)
		{
			this.terrainData = Terrain.activeTerrain.terrainData;
		}	
		this.spawnPos = this.transform.position;
		// GetInterpolatedHeight takes normalized 0 to 1 coordinates, so the world x and z are
		// divided by the terrain size.
		this.spawnPos.y = this.terrainData.GetInterpolatedHeight(this.spawnPos.x/this.terrainData.size.x, this.spawnPos.z/this.terrainData.size.z);
		this.previewPlume.transform.position = spawnPos;
	}

	public IEnumerator DoInstantiate(bool doit)
	{
		if (doit && !carcassIsActive)
		{
			if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && Network.isServer)
			{
				// A carcass that already exists, for example one set through ReplaceCarcassObject,
				// is kept rather than spawned again.
				this.carcassInstance = ((GameObject)global::Boo.Lang.Runtime.RuntimeServices.Coerce((((((!((carcassInstance == null))) ? carcassInstance : Network.Instantiate(this.carcassPrefab, this.spawnPos, Quaternion.identity, 0))))), typeof(GameObject)));
			}
			else if (!Network.isClient)
			{
				this.carcassInstance = ((GameObject)global::Boo.Lang.Runtime.RuntimeServices.Coerce((((((!((carcassInstance == null))) ? carcassInstance : GameObject.Instantiate(this.carcassPrefab, this.spawnPos, Quaternion.identity))))), typeof(GameObject)));
			}
			// Set on clients as well, even though they create nothing here.
			this.carcassIsActive = true;
			yield return new WaitForSeconds(5);

			GameObject.Destroy(this.previewPlume);
			yield return new WaitForSeconds(UnityEngine.Random.Range(minCoyoteSpawnDelay, maxCoyoteSpawnDelay));
			if (spawnsCoyote && spawnsGrizzly)
			{
				// When both creatures are enabled, one is chosen. With chanceOfGrizzly at 0.25,
				// about one run in four picks the grizzly. The choice overwrites both flags, so it
				// stays fixed for this trigger.
				if (UnityEngine.Random.value < chanceOfGrizzly)
				{
					spawnsCoyote = false;
					spawnsGrizzly = true;
				}
				else
				{
					spawnsCoyote = true;
					spawnsGrizzly = false;
				}
			}
			if (spawnsCoyote || spawnsGrizzly)
			{
				// No threat is registered if the player left the area during the delays.
				if (!playerExited)
				{
					this.missionManager.RegisterStandaloneCarcass(this.carcassInstance.transform, this.destroyCoyoteOnEnemyDistance, this.gameObject, (((this.spawnsCoyote) ? CreatureType.Coyote : CreatureType.Grizzly)));
				}
			}
		}
	}

	public void RegisterCoyotes(GameObject coyotes)
	{
		this.coyotesFlockInstance = coyotes;
	}

	public void SetTriggerCreature(GameObject trig)
	{
		this.triggerCreature = trig;
	}

	public void SetCollider(Collider coll)
	{
		this.storedCollider = coll;
	}

	public void ReplaceCarcassObject(GameObject carc)
	{
		this.carcassInstance = carc;
		this.transform.position = carc.transform.position;
	}

	public void OnTriggerEnter(Collider coll)
	{
		if (Network.isClient) return;
		if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(coll.tag, "Player"))
		{
		    // Clears the exit flag so that a later DoInstantiate can still register the threat.
		    playerExited = false;
			this.triggerCreature = coll.gameObject;
			this.storedCollider = coll;
			this.missionManager.OnCarcassAreaTrigger(this.gameObject);
		}
	}

    public void OnTriggerExit(Collider coll)
    {
		if (Network.isClient) return;

        if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(coll.tag, "Player"))
        {
            playerExited = true;
            // Leaving while the mission is in the DefendCarcass state cancels that objective.
            if (this.missionManager.CurrentState().StateName() == "DefendCarcass")
            {
                this.missionManager.CancelDefendCarcass();
            }
        }
    }
}
