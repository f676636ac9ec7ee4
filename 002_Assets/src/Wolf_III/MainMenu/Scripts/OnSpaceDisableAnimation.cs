/*
 * Toggles the enabled state of the attached Animation component on each press of space.
 */
using System;
using UnityEngine;

[Serializable]
public class OnSpaceDisableAnimation : MonoBehaviour
{
	public void Update()
	{
		if (Input.GetKeyDown("space"))
		{
			animation.enabled = !animation.enabled;
		}
	}

	public void Main()
	{
	}
}
