/*
 * Runs once in Awake and shifts the max health of a Physiology in its children, and the max speed
 * of a CrowdAgent on this object, by a random offset.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class ElkRandomizeStats : MonoBehaviour {
	
	public float randomizeHealth = 5;
	public float randomizeSpeed = 10;
	public float randomizeStaminaRate = 0.25f;
	public void Awake () {
		Physiology phys = GetComponentInChildren( typeof(Physiology) ) as Physiology;
		if(phys)
			phys.maxHealth += UnityEngine.Random.Range( randomizeHealth * -1, randomizeHealth );
		
		CrowdAgent ca = GetComponent(typeof(CrowdAgent)) as CrowdAgent;
		if(ca)
			ca.maxSpeed += UnityEngine.Random.Range( randomizeSpeed * -1, randomizeSpeed );
	}
	public void Main () {
	}
}
