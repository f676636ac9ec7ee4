/*
 * Keeps a list of colliders inside this trigger and damages them while attacking is set. Colliders
 * on the scape or obstacles layers, and children of ignoreChildrenOf, are never added. Update
 * sends a Damage message to each stored collider every frame, and exit events remove entries
 * again.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo;
using Boo.Lang;

[Serializable()]
public class AttackZone : MonoBehaviour
{
	public float damageOnEntrance = 5f;
	public float damagePerSecond = 3f;
	public bool attacking = false;
	private bool wasAttacking = false;
	public UnityScript.Lang.Array threats;
	public Collider[] threatsEcho;
	public Transform ignoreChildrenOf;

	public void Awake()
	{
		this.threats = new UnityScript.Lang.Array();
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!(col.gameObject.layer == Layers.scape) && !(col.gameObject.layer == Layers.obstacles) && !(this.ignoreChildrenOf && col.transform.IsChildOf(this.ignoreChildrenOf)))
		{
			this.threats.Add(col);
		}
	}

	public void Update()
	{
		if (this.attacking)
		{
			for (int i = 0; i < this.threats.length; i++)
			{
				if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(this.threats[i]))
				{
					// The first attacking frame sends damageOnEntrance. Later frames send a
					// per-second rate scaled by frame time, so 3 per second at 60 fps is 0.05 per
					// frame. Entries whose collider has been destroyed test false and are skipped.
					global::UnityScript.Lang.UnityRuntimeServices.Invoke(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(this.threats[i], "gameObject"), "BroadcastMessage", new object[]{"Damage", ((!this.wasAttacking) ? this.damageOnEntrance : ((this.damagePerSecond * Time.deltaTime))), SendMessageOptions.DontRequireReceiver}, typeof(MonoBehaviour));
				}
			}
			this.wasAttacking = true;
		}
		else
		{
			// Resetting here makes the next attack start with the entrance damage again.
			this.wasAttacking = false;
		}
		if (this.rigidbody)
		{
			this.rigidbody.detectCollisions = true;
		}
	}

	public void OnTriggerExit(Collider col)
	{
		for (int i = 0; i < this.threats.length; i++)
		{
			if (((global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.threats[i], col))))
			{
				// Removes only the first matching entry, so a collider added twice stays listed
				// once.
				this.threats.RemoveAt(i);
				break;
			}
		}
	}

	public bool isOverlapping(Collider col)
	{
		for (int i = 0; i < this.threats.length; i++)
		{
			if (((global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.threats[i], col))))
			{
				return true;
			}
		}
		return false;
	}
}
