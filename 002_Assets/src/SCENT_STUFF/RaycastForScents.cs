/*
 * While WolfCamera.scentToggle is on, casts a ray each frame from the Scent Camera, out to its far
 * clip plane, against the scent layer. OnGUI shows the last scent description in a box near the
 * top right.
 */
using UnityEngine;

[System.Serializable]
public class RaycastForScents : MonoBehaviour {

	public float holdDuration = 1;
	public GUISkin guiSkin;
	private string scentText;
	
	public int windowWidth = 100;
	public int windowHeight = 50;
	public int screenMargin = 30;
	private Rect windowRect;
	public bool doGUIStuff = false;
	private GameObject scentCam;
	private float maxDist;
	private float holdTimer = 0;
	
	private WolfCamera wolfCamera;
	
	public void SetWolfCamera (GameObject player) {
		wolfCamera = player.GetComponent(typeof(WolfCamera)) as WolfCamera;
	}
	

	public void Start() {
 		// Anchored to the top right: an 800 pixel wide screen gives x = 800 - 100 - 30 = 670.
 		windowRect = new Rect(Screen.width - windowWidth - screenMargin,
 		screenMargin, windowWidth, windowHeight);
 		scentCam = GameObject.Find("Scent Camera");
 		maxDist = ((Camera)scentCam.GetComponent(typeof(Camera))).farClipPlane;
	}
	
	public void Update () {
		
		ScentInfo scentScript = null;
		
		if(WolfCamera.scentToggle)
		{
			doGUIStuff=true;
		
			RaycastHit hit;
			
			Vector3 playerDir = scentCam.transform.TransformDirection(Vector3.forward);
			
			if (Physics.Raycast (scentCam.transform.position, playerDir, out hit, maxDist, Layers.CreateInclusiveMask(new int[]{Layers.scent})))
			{
				scentScript = hit.collider.GetComponent(typeof(ScentInfo)) as ScentInfo;
				
				// A hit without ScentInfo still resets the timer and keeps the old text.
				if(scentScript)
					scentText = scentScript.GetDescriptionString();
					
				holdTimer = holdDuration;
			}
			else
			{
					
					// The last text stays for holdDuration seconds after the ray leaves a scent,
					// then becomes "No Scent".
					holdTimer -= Time.deltaTime;
					if(holdTimer <= 0)
						scentText = "No Scent";
			}
		}
		else
			doGUIStuff = false;
		
		
	}
	
	public void OnGUI () {
		if(doGUIStuff) {
			GUI.skin = guiSkin;
			GUI.Box (windowRect, scentText);
			
		}
	}
	
}
