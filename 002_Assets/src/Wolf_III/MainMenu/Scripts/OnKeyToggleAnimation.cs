using System;
using UnityEngine;

[Serializable]
public class OnKeyToggleAnimation : MonoBehaviour
{
	public string theKey;

	void __initialize_fields()
	{
		theKey = "1";
	}

	public OnKeyToggleAnimation()
	{
		__initialize_fields();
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
