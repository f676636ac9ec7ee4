using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class OnDeathDestroyCollider : MonoBehaviour
{
	public void Death()
	{
		UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(collider, typeof(UnityEngine.Object)));
	}

	public void Main()
	{
	}
}
