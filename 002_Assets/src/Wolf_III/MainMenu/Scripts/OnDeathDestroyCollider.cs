/*
 * Destroys this object's collider when Death is called and leaves the object itself in place.
 */
using System;
using UnityEngine;

[Serializable]
public class OnDeathDestroyCollider : MonoBehaviour
{
	public void Death()
	{
		UnityEngine.Object.Destroy(collider);
	}

	public void Main()
	{
	}
}
