using UnityEngine;
using System.Collections;

/// <summary>
/// One landmark is built per entry in missions.fixedMissions, parented under CompassRotate.main so
/// the whole set turns with the compass.
/// </summary>
[System.Serializable]
public class CompassController : MonoBehaviour
{
	
	public Texture2D[] iconTextures;						// Textures to be used in Compass mission landmarks.
	public GameObject landmarkPrefab;						// Landmarks appear on the compass for different activities

	public GUITexture activeMissionIcon;					// Tracks the landmark for the active mission.
	public GUITexture iconBG;								// Background for the active mission icon.
	public GUITexture compassOverlay;						// Reference to the compass overlay graphic.
	public int compassTopPaddingPixels = 20;				// Pixels between the top of the overlay and the compass cam.
	public Camera compassCam;								// This camera captures the compass overlay and mission landmarks.
	public Camera mateLocatorCam;							// Sister camera, tracks the mate icon on the compass.
	
	public GameObject mateIconPrefab;						// The heart displayed on the compass
	private GameObject mateIcon;							// The actual infatuated wolf-lovin' limited edition icon.
	private Transform mateTransform;
	
	public static CompassController main;					// Makes the compass controller a singleton
	
	private Transform trackByObject;						// The compass follows the player's movements
	private Missions missions;								// Reference to the global missions directory
	/// <summary>
	/// landmarks and landmarkRenderers share indices with missions.fixedMissions; LateUpdate,
	/// SetActiveMissionIcon and HideActiveMissionIcon index all three with the same i.
	/// </summary>
	private ArrayList landmarks;								// Mission landarks on the compass
	private ArrayList landmarkRenderers;					// The renderers are used to alter their opacity
	
	//------------------------------------------------------------------------------------------------------
	public void Start()
	{
		// Singleton
		if(!main) 
			main = this;
		
		// Setup the compass cam so that it is confined to the overlay graphic.
		Rect compassRect = compassOverlay.GetScreenRect();
		// The padding comes off in pixels, before the divisions below turn the rect into 0-1
		// viewport fractions; for example, xMax 400 on an 800 wide screen becomes 0.5.
		compassRect.yMax -= compassTopPaddingPixels;	// The compass graphic is a bit too big, so resize it to fit inside the frame.

		// Gotta convert pixels to floats in a 0-1.0 range
		compassRect.xMax = (compassRect.xMax) / Screen.width;
		compassRect.xMin = (compassRect.xMin) / Screen.width;
		compassRect.yMax = (compassRect.yMax) / Screen.height;
		compassRect.yMin = (compassRect.yMin) / Screen.height;
		compassCam.rect = compassRect;
		
		// Now do the same for the mate locator cam. Start with the compass area...
		Rect mateLocatorRect = compassOverlay.GetScreenRect();
		
		// This cam will only show the mate heart.
		mateLocatorRect.yMax -= (compassTopPaddingPixels + compassCam.rect.height * Screen.height);	// Just view the bottom bit of the compass
		// This reads compassCam.rect, so the compass cam must be assigned first. For example, with
		// a 120 px tall overlay and 20 px padding, the compass cam is 100 px tall. This rect then
		// ends at the overlay's yMin and is 116 px tall.
		mateLocatorRect.yMin -= (compassCam.rect.height * Screen.height + 16);							// Go all the way to the edge of the icon, plus a little extra
		
		// Gotta convert pixels to floats in a 0-1.0 range
		mateLocatorRect.xMax = (mateLocatorRect.xMax) / Screen.width;
		mateLocatorRect.xMin = (mateLocatorRect.xMin) / Screen.width;
		mateLocatorRect.yMax = (mateLocatorRect.yMax) / Screen.height;
		mateLocatorRect.yMin = (mateLocatorRect.yMin) / Screen.height;
		mateLocatorCam.rect = mateLocatorRect;

		// Hide the active mission indicator since there isn't one
		iconBG.enabled = false;
		// These stay hidden until SetActiveMissionIcon gets a mission whose type isn't None.
		activeMissionIcon.enabled = false;
		
		// Grab the room's mission zone directory
		missions = (Missions)FindObjectOfType(typeof(Missions));
		
		// Setup icons for the various landmarks
		landmarks = new ArrayList();		// Put en a list of stuff so we can control visibility.
		landmarkRenderers = new ArrayList(); // We use the renderers to set transparency for icons when offscreen.

		GameObject landMark = null;
		Renderer rend = null;
		
		// Setup landmarks for the fixed missions
		for(var i = 0; i < missions.fixedMissions.Length; i++)
		{
			// CompassRotate.main is set in its Awake, which Unity runs before any Start. Every
			// fixed mission needs a MissionZone among its children for the texture lookup below.
			landMark = (GameObject)Instantiate(landmarkPrefab);
			landMark.transform.parent = CompassRotate.main.transform.gameObject.transform;
			landMark.transform.localPosition = Vector3.zero;
			landMark.transform.localScale = Vector3.one;		// In case the prefab is off, reset the scaling
			
			rend = (Renderer)landMark.GetComponentInChildren(typeof(Renderer));
			landmarkRenderers.Add(rend);		// We use the renderers to set transparency for icons when offscreen.
			rend.material.mainTexture = getIconTextureFromMissionType(((MissionZone)missions.fixedMissions[i].GetComponentInChildren(typeof(MissionZone))).myMissionType);

			landmarks.Add(landMark);
		}

		// Create the GUI element for the mate icon
		mateIcon = (GameObject)Instantiate(mateIconPrefab);
		mateIcon.transform.parent = CompassRotate.main.transform.gameObject.transform;
		mateIcon.transform.localPosition = Vector3.zero;
		mateIcon.transform.localScale = Vector3.one;		// In case the prefab is off, reset the scaling
		
	}
	
	//-------------------------------------------------------------------------------------------------------------
	public void ShowHideCompassCams(bool flag)
	{
		
		// Turn the rendering cams on or off
		if(flag)
		{
			// The mate cam is only touched once a mate is registered; before that it keeps
			// whatever state it has.
			compassCam.enabled = true;
			if(mateTransform)
				mateLocatorCam.enabled = true;
		}
		else
		{
			compassCam.enabled = false;
			if(mateTransform)
				mateLocatorCam.enabled = false;
		}
	}
	
	//----------------------------------------------------------------------------------------------------------------------
	public void LateUpdate()
	{
		
		// No target to track!
		if(!trackByObject) {
			// Nothing rotates or fades until SetTrackByObject has been called.
			return;
		}
		
		// Rotate landmarks
		Vector3 lookDir;
		for(var i = 0; i < missions.fixedMissions.Length; i++)
		{
			// Destroyed missions are skipped, so their landmark keeps its last rotation and
			// colour.
			if(missions.fixedMissions[i])
			{
				// Get the direction from the target to the landmark
				lookDir = missions.fixedMissions[i].transform.position - trackByObject.position;
				// Alpha fades with distance, with a floor at 1000 units. For example, 500 units
				// gives 0.7, and 1000 or more gives 0.4.
				Color col = new Color(1, 1, 1, 1.0f - (Mathf.Clamp(lookDir.magnitude, 0.0f, 1000.0f) * 0.0006f));
				((Renderer)landmarkRenderers[i]).material.color = col;

				lookDir.y = 0;							// We want the landmark locked flat on the xz plane.
				lookDir.x = lookDir.x * -1;				// Need to flip-flop coordinates to get "up" to be the right direction.
	
				// Rotate the marker to face us...
				Quaternion lookRotate = Quaternion.LookRotation(lookDir);
				// The -45 degree yaw is applied after the look rotation, in the landmark's local
				// frame. If the tracked object is level with the target in xz, lookDir is zero
				// here.
				Quaternion amendedRotation = lookRotate * Quaternion.Euler(0, -45, 0);
				((GameObject)landmarks[i]).transform.localRotation = amendedRotation;
			}
		}
		
		// Just do this in late update to sync it with the other landmarks
		if(mateTransform) 
		{
			// This uses the same mirroring and offset as the landmarks, so the heart lines up with
			// them.
			lookDir = mateTransform.position - trackByObject.position;
			lookDir.y = 0;							// We want the heart locked flat on the xz plane.
			lookDir.x = lookDir.x * -1;				// Need to flip-flop coordinates to get "up" to be the right direction.
	
			// Rotate the marker to face us...
			Quaternion lookRotate = Quaternion.LookRotation(lookDir);
			Quaternion amendedRotation = lookRotate * Quaternion.Euler(0, -45, 0);
			mateIcon.transform.localRotation = amendedRotation;
		}

	}
			
	//----------------------------------------------------
	public void RegisterMate(Transform theTransform)
	{
		mateTransform = theTransform;
		// This enables the heart cam even if ShowHideCompassCams last turned the cams off.
		mateLocatorCam.enabled = true;
	}
	
	//----------------------------------------------------
	public bool HasMate()
	{
		// Unity's bool test also reports a destroyed mate transform as missing.
		if(mateTransform)
			return true; 
		else 
			return false;		
	}
	
	//-----------------------------------------------------------
	// Call this to pop the cams out for portrait & pause menu
	public void BringCompassCamsForward()
	{
		// Bring forth the cams
		float mainCamDepth = ((Camera)GameObject.Find("Main Camera").GetComponent(typeof(Camera))).depth;
		// This needs an object named "Main Camera" with a Camera. A higher depth renders later, so
		// the compass draws over the mate locator, and both draw over the main view.
		compassCam.depth = mainCamDepth + 10.0f;
		mateLocatorCam.depth = mainCamDepth + 9.0f;
		
		// Only display the heart if there is a wolf available
		if(mateTransform)
			mateLocatorCam.enabled = true;
		else
			mateLocatorCam.enabled = false;
	}
	
	//-------------------------------------------------------------
	// Call this when you're done with the pause menu
	public void SendCompassCamsBack()
	{
		// Depths go to an absolute 0, not back to the values they had before
		// BringCompassCamsForward.
		compassCam.depth = 0;
		mateLocatorCam.depth = 0;
	}
	
	//----------------------------------------------------
	public Texture2D getIconTextureFromMissionType(FixedMissionType missionType)
	{
		// iconTextures needs at least three entries: 0 for any other type, 1 for ElkHunt and 2 for
		// TerritoryChallenge.
		var iconTexture = iconTextures[0];

		switch(missionType)
		{
			case FixedMissionType.ElkHunt:
				iconTexture = iconTextures[1];
				break;
			case FixedMissionType.TerritoryChallenge:
				iconTexture = iconTextures[2];
				break;
			default:
				iconTexture = iconTextures[0];
				break;
		}
		
		return iconTexture;
	}
	
	//---------------------------------------------------------------------
	public void SetActiveMissionIcon(GameObject mission)
	{
		FixedMissionType missionType = ((MissionZone)mission.GetComponentInChildren(typeof(MissionZone))).myMissionType;
		// The mission must share its name with a fixed mission. Otherwise GetMissionNum returns
		// null and the int unbox below throws.
		if(missionType != FixedMissionType.None)
		{
			iconBG.enabled = true;
			activeMissionIcon.enabled = true;
			activeMissionIcon.texture = getIconTextureFromMissionType(missionType);
			
			// Take the active mission's landmark off the compass to reduce visual clutter.
			HideLandmark(landmarks[(int)GetMissionNum(mission)]);

		}
	}
	
	//---------------------------------------------------------------------
	public void HideActiveMissionIcon(GameObject mission)
	{
		// There is no None check here; the landmark is always shown again, under the same name
		// rule as SetActiveMissionIcon.
		activeMissionIcon.enabled = false;
		iconBG.enabled = false;
		
		// Put back the active mission's landmark on the compass.
		ShowLandmark(landmarks[(int)GetMissionNum(mission)]);
	}
	
	//---------------------------------------------------------------------
	public object GetMissionNum(GameObject mission)
	{
		// Scan the fixed missions and get our landmark for the mission
		for(var i = 0; i < missions.fixedMissions.Length; i++)
		{
			// Matching is by name, so with duplicate names the first index wins. The result is a
			// boxed int, or null when nothing matches.
			if(mission.name == missions.fixedMissions[i].name)
			{
				return i;		// Found it.
			}
		}
		
		// Failed?
		return null;
	}
	
	//----------------------------------------------------
	// The compass tracks this object.
	public void SetTrackByObject(GameObject go)
	{
		trackByObject = go.transform;
	}
	
	//----------------------------------------------------
	// Kills the destination arrow.
	public void DestroyLandmark(object marker)
	{
		Destroy((Object)marker);
	}
	
	//----------------------------------------------------
	// Hide the destination arrow.
	public void HideLandmark(object marker)
	{
		((Renderer)((GameObject)marker).GetComponentInChildren(typeof(Renderer))).enabled = false;
	}
	
	//----------------------------------------------------
	// Show the destination arrow.
	public void ShowLandmark(object marker)
	{
		((Renderer)((GameObject)marker).GetComponentInChildren(typeof(Renderer))).enabled = true;		
	}
}
