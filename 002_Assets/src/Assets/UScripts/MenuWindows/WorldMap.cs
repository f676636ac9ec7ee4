using UnityEngine;

// The full-screen world map (GUI window 5), seen through its own overhead camera.
[System.Serializable]
public class WorldMap : MonoBehaviour
{
	public bool doGUIStuff = false;
	public GameObject mapCam;

	public void Update()
	{
		if (mapCam) mapCam.active = doGUIStuff;
	}

	public void OnGUI()
	{
		if (doGUIStuff)
			GUI.Window(5, new Rect(0, 0, Screen.width, Screen.height), MapWindow, "Map");
	}

	void MapWindow(int id)
	{
		if (GUILayout.Button("Close Map"))
			doGUIStuff = false;
	}
}
