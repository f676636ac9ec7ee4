using UnityEngine;

[System.Serializable]  
public class CompassRotate : MonoBehaviour 
{
	
	public static CompassRotate main;				// The compass rotator is a singleton
	
	private Transform trackObject;					// Keep the compass parallel to the track by object
	
	//--------------------------------------------
	public void Awake()
	{
		// The last Awake to run wins. CompassController.Start parents its landmarks to this
		// transform.
		main = this;
	}
	
	//--------------------------------------------
	public void Update()
	{
		if(!trackObject) {
			return;
		}

		// Only the tracked object's yaw is copied; the compass keeps its own x and z tilt.
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, trackObject.eulerAngles.y, transform.eulerAngles.z);
	}
	
	//---------------------------------------------------
	public void SetTrackByObject(Transform tbo)
	{
		trackObject = tbo.transform;
	}
	
}
