/*
 * Flips the attached Animation component on or off each time theKey is pressed; the key defaults
 * to "1".
 */
using System;
using UnityEngine;

[Serializable]
public class OnKeyToggleAnimation : MonoBehaviour
{
	public string theKey;

	void InitializeFields()
	{
		theKey = "1";
	}

	public OnKeyToggleAnimation()
	{
		InitializeFields();
	}

	public void Update()
	{
		if (Input.GetKeyDown(theKey))
		{
			animation.enabled = !animation.enabled;
		}
	}

	public void Main()
	{
	}
}
