using UnityEngine;

// The world map on "Map Plane": whether it is open (GUI window 5) and its overhead camera, as its callers read them.
[System.Serializable]
public class WorldMap : MonoBehaviour
{
	public bool doGUIStuff = false;
	public GameObject mapCam;
}
