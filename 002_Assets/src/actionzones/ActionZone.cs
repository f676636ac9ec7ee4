/*
 * Marks an object as something a creature can act on, listing the allowed actions and supplying
 * the icon, health bar value and UI anchor point. On start it can switch itself off, falls back to
 * the GameObject name for its zone name, and moves onto the actionZones layer. The zone removes
 * itself when its object becomes inaccessible or, if allowed, when its creature dies.
 */
using System;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo;
using Boo.Lang;

[Serializable()]
public class ActionZone : MonoBehaviour
{
	public string[] actions = new string[] {"Bite","Greet"};
	public Texture2D hoverIcon;
	public bool showMenu;
	public string zoneName;
	public GameObject target;
	public float maxRange = 5f;
	public bool useBiteColliderForRange = true;
	public bool activeAtStart = true;
	public bool canTakeDamage = true;
	public bool destroyOnCreatureDeath = true;

	public void Start()
	{
		if (!activeAtStart)
		{
			// Deactivates the whole GameObject, not just this component.
			this.gameObject.active = false;
		}
		if (this.zoneName == string.Empty)
		{
			this.zoneName = this.gameObject.name;
			Debug.Log(global::Boo.Lang.Runtime.RuntimeServices.op_Addition(this.gameObject.name, "'s ActionZone does not have a zone name; using gameObject.name instead."));
		}
		this.gameObject.layer = Layers.actionZones;
	}

	public bool actionIsAvailable(string act)
	{
		// Linear, case-sensitive search. An empty actions array allows nothing.
		for (int i = 0; i < global::UnityScript.Lang.Extensions.get_length(this.actions); i++)
		{
			if (act == this.actions[global::Boo.Lang.Runtime.RuntimeServices.NormalizeArrayIndex(this.actions, i)])
			{
				return true;
			}
		}
		return false;
	}

	public Texture2D getIcon()
	{
		return this.hoverIcon;
	}

	public void OnObjectInaccessible()
	{
		// Removes both this component and the collider, so the zone can no longer be hit or
		// queried.
		GameObject.Destroy(this);
		GameObject.Destroy(this.collider);
	}

	public void Death()
	{
		if (this.destroyOnCreatureDeath)
		{
			GameObject.Destroy(this);
			GameObject.Destroy(this.collider);
		}
	}

	public float getLifebarValue()
	{
		// Prefers the health of a Physiology found under the target. Without one it falls back to
		// a Carcass on this object, and otherwise reports 0.
		Physiology phys = this.target ? ((Physiology)(this.target.GetComponentInChildren(typeof(Physiology)))) : null;
		if (phys)
		{
			return phys.getHealthFraction();
		}
		else if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(this.GetComponent(typeof(Carcass))))
		{
			return global::Boo.Lang.Runtime.RuntimeServices.UnboxSingle(global::Boo.Lang.Runtime.RuntimeServices.Invoke(this.GetComponent(typeof(Carcass)), "getLifebarValue", new object[0]));
		}
		else
		{
			return 0f;
		}
	}

	public Vector3 getUIHotpoint()
	{
		if (this.target)
		{
			// The UI anchor sits 1.5 units above the target, or 1 unit above the zone itself when
			// there is no target.
			return this.target.transform.position + Vector3.up * 1.5f;
		}
		else
		{
			return this.transform.position + Vector3.up;
		}
	}
}
