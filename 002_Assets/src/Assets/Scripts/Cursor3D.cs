using System.Collections;
using UnityEngine;

[System.Serializable]
public class Cursor3D : MonoBehaviour 
{
	public static Cursor3D singleton;
	public static Physiology hoverCreature;					// The creature the cursor is on
	public static Transform autopilotTarget;				// The zone the wolf locks onto once the cursor settles

	public ActionZone activeActionZone;						// The zone the cursor is on
	public float mouseMovedTime = 1.0f;						// After the mouse moves, the cursor follows it this long
	[HideInInspector]
	public float mouseMovedTimer = -100;					// When the mouse last moved (set by Cursor2D)
	public float pickRadius = 40;							// Pixels around the 2D cursor in which a zone is picked

	private GameObject wolf;
	private PlayerControlState pc;
	private bool wasAiming = false;
	private ArrayList lockDisabled = new ArrayList();		// Creatures the cursor may not lock (an elk standing its ground)

	//-----------------------------------------------
	public void Awake()
	{
		singleton = this;
	}

	//-----------------------------------------------
	public void SetPlayerWolf(GameObject wolf)
	{
		this.wolf = wolf;
		pc = (PlayerControlState)wolf.GetComponent(typeof(PlayerControlState));
	}

	//-----------------------------------------------
	public bool IsTrackingCreature()
	{
		return hoverCreature && activeActionZone;
	}

	//-----------------------------------------------
	public void Update()
	{
		if (!wolf)
			return;

		// While the mouse moves the player is aiming: take the zone under the 2D cursor, or none.
		bool aiming = Time.time < mouseMovedTimer + mouseMovedTime;
		if (aiming)
		{
			activeActionZone = PickZone();
			hoverCreature = activeActionZone ? (Physiology)activeActionZone.transform.root.GetComponent(typeof(Physiology)) : null;
			autopilotTarget = activeActionZone ? activeActionZone.transform : null;
		}
		else if (wasAiming && autopilotTarget && pc && !lockDisabled.Contains(autopilotTarget.root))
		{
			// The cursor settled on a zone: lock on, the wolf turns to it (an elk standing its ground is aimed at, not locked).
			pc.SetLock(autopilotTarget);
		}
		wasAiming = aiming;

		// The reticle sits on the zone.
		if (activeActionZone)
			transform.position = activeActionZone.transform.position;
	}

	//-----------------------------------------------
	// The nearest action zone under the 2D cursor on screen (within the pick radius).
	private ActionZone PickZone()
	{
		ActionZone picked = null;
		float nearest = Mathf.Infinity;
		foreach (ActionZone zone in FindObjectsOfType(typeof(ActionZone)))
		{
			Transform root = zone.transform.root;
			if (root == wolf.transform)
				continue;

			Vector3 screenPos = Camera.main.WorldToScreenPoint(zone.transform.position);
			if (screenPos.z <= 0)
				continue;

			// The 2D cursor moves sideways only, a bearing: of the zones on it, the nearest is in front.
			if (Mathf.Abs(screenPos.x - Cursor2D.position.x) < pickRadius && screenPos.z < nearest)
			{
				nearest = screenPos.z;
				picked = zone;
			}
		}
		return picked;
	}

	//-----------------------------------------------
	// Sent by an elk in standing defense: the wolf may face it, the cursor may not lock it.
	public void DisableLock(Transform creature)
	{
		lockDisabled.Add(creature.root);
		if (activeActionZone && activeActionZone.transform.root == creature.root)
		{
			activeActionZone = null;
			hoverCreature = null;
			autopilotTarget = null;
		}
	}

	public void EnableLock(Transform creature)
	{
		lockDisabled.Remove(creature.root);
	}
}
