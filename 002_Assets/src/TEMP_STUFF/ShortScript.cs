/*
 * Each press of C turns the main camera 90 degrees about its local y axis.
 */
using UnityEngine;

[System.Serializable]
public class ShortScript : MonoBehaviour
{
	public void Update()
	{
		if(Input.GetKeyDown("c"))
		Camera.main.transform.Rotate(0,90,0);
	}
}
