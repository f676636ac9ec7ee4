/*
 * Shows a name and health bar for whatever Cursor3D reports as its active action zone, refreshed
 * every frame. Start registers the static singleton and records the bar's full pixel span. Update
 * picks one of three cases, and SetLifeBar eases the bar toward the new value.
 */
using UnityEngine;

[System.Serializable]
public class PreyData : MonoBehaviour {
	
	public GUIText nameText;
	public GUITexture lifeMeter;
	private float LMXMin;
	private float LMXMax;
	public GameObject currentTargetArrow;
	public float animationTime=.5f;

	private GUIObject gui;

	public static PreyData singleton;	
	public void Start () {
		singleton = this;
		gui = (GUIObject)GetComponent(typeof(GUIObject));
		if(lifeMeter)
		{
			LMXMin = lifeMeter.pixelInset.xMin;
			LMXMax = lifeMeter.pixelInset.xMax;
		}
	}
	
	public void Update () {
		ActionZone at = Cursor3D.singleton.activeActionZone;
		
		
		// Zones whose parent is tagged SocialWolf use that creature's Physiology health; only
		// wolves get a label, so other creatures show a null name.
		if(at && at.transform.parent && at.transform.parent.tag == "SocialWolf")
		{
			currentTargetArrow.active = false;

			Physiology physScript = (Physiology)at.transform.parent.GetComponent(typeof(Physiology));
			if(!physScript)
				return;

			
			
			string convName = null;
			if(physScript.creatureType == CreatureType.Wolf)
				convName=physScript.packName+" "+physScript.sex;
			SetLifeBar(convName, physScript.getHealthFraction());
			gui.visible = true;
		}
		else if(at)
		{
			SetLifeBar(at.zoneName, at.getLifebarValue());
			gui.visible = true;
			
			currentTargetArrow.active = true;
			// Viewport coordinates run 0..1 across the screen; the depth that WorldToViewportPoint
			// puts in z is then replaced with a fixed -10.
			currentTargetArrow.transform.position = Camera.main.WorldToViewportPoint(at.getUIHotpoint());
			
			float z = -10;
			Vector3 arrowPosition = currentTargetArrow.transform.position;
			arrowPosition.z = z;
			currentTargetArrow.transform.position = arrowPosition;
		}
		else
		{
			gui.visible=false;
			currentTargetArrow.active = false;
		}
	}
	
	public void SetLifeBar(string myName, float myAmount) {
		nameText.text = myName;
		float newInsetMax = Mathf.Lerp(LMXMin, LMXMax, myAmount);
		// Moves 20% of the way to the target on each call, so the bar animates over frames: with
		// min 0 and max 100, an amount of 0.5 gives a target of 50, and a bar at 100 becomes 90.
		float finalInsetMax = Mathf.Clamp(Mathf.Lerp(lifeMeter.pixelInset.xMax, newInsetMax, .2f),LMXMin, LMXMax);
		Rect inset = lifeMeter.pixelInset;
		inset.xMax=finalInsetMax;
		lifeMeter.pixelInset = inset;
	}
	
}
