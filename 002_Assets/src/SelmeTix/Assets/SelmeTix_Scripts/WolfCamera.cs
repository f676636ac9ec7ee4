/*
 * Drives a chase camera for the wolf. Start finds the scene cameras and unparents `cameraTarget`,
 * so the target can trail the wolf instead of moving with it. Each Update moves the target toward
 * the wolf and reads input for zoom, orbit, reset and scent view. It also decides whether to swing
 * the target back toward the `cameras` rig. LateUpdate then places the rig from the target through
 * SmoothCamera, or pins it to POV in scent view, and keeps it above the terrain. The
 * FlyCameraToPlayer coroutine clears `cameraTargetIsOn` and the static `flyingCamera` so this
 * per-frame placement pauses, and sets them back when the flight ends.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class WolfCamera : MonoBehaviour
{
	/// <summary>
	/// The rig that LateUpdate and the coroutines move; when unassigned, Start takes it from
	/// LevelData.getCameras().
	/// </summary>
	public Transform    cameras;
	/// <summary>
	/// The point the rig follows. Start detaches it from its parent, and Update pulls it back
	/// toward the wolf each frame.
	/// </summary>
	public Transform    cameraTarget;

	/// <summary>
	/// Update returns at once while this is false. FlyCameraToPlayer and MoveCameraToObserver clear
	/// it, and ResetCamera and the end of FlyCameraToPlayer set it.
	/// </summary>
	public bool cameraTargetIsOn = false;
	
	public float        zoomSpeed = 1.0f;

	/// <summary>
	/// Clamped to the min and max below on every Update; SmoothCamera uses it as the distance from
	/// the target to the rig along the target's yaw.
	/// </summary>
	private float       cameraDistance = 3.0f;
	public float        minCameraDistance = 1.0f;
	public float        maxCameraDistance = 30.0f;

	/// <summary>
	/// Recomputed from cameraDistance on every Update, so TiltTarget's increments hold only until
	/// the next Update.
	/// </summary>
	public float        cameraHeight = 0.0f;
	public float        minCameraHeight = 1.0f;
	public float        maxCameraHeight = 10.0f;
	
	/// <summary>
	/// Both dampings are used directly as lerp fractions, not scaled by frame time; at 1 the rig
	/// snaps to the wanted height and yaw.
	/// </summary>
	public float        heightDamping = 1.0f;
	public float        rotationDamping = 1.0f;

	public Vector3      cameraTargetSpaceOffset = new Vector3(0, 1.0f, 0);

	public float        cameraRotateSpeed = 2.0f;
	public float        mouseSensitivity = 10.0f;
	/// <summary>
	/// Converted to pixels in Start: at 10 percent on a 1920-pixel-wide screen, each edge band is
	/// 192 pixels.
	/// </summary>
	public int          edgeBorderPercentWhenChasing = 10;
	private int         edgeBorderPixels = 0;
	
	private Vector3     cameraTilt;
	
	private Quaternion  defaultCamera;
	
	private bool        resetToggle = false;
	private bool        mouseOrbit = false;

	public float        yMinLimit = 5.0f;
	public float        yMaxLimit = 50.0f;
	private float       x = 0.0f;
	private float       y = 0.0f;
	private bool        wasInAttackRange;
	
	private Camera      scentCam;
	private Camera      scentPlumeCam;

	public Transform    POV;
	public float        scentCameraTiltAngle = 25f;
	private float       normalizedCameraHeight;
	public float        cameraAdditiveRotateIntensity = 0.0f;
	public float        cameraVerticalTiltMultiplier = 4f;
	private bool        mouseRotate = false;
	public float        autoRotateSpeed = 5f;
	private Vector3     prevMousePosition;
	private float       autoRotateTimer = 0f;
	private WolfWalker  wolfWalker;

	public static bool  scentToggle = false;

	private static GameObject	uiCam;			// kept: a wolf spawned while a window hides the HUD cannot find it

	private bool        openingFlyby = false;
	private QuestAlert  dialogs;

	/// <summary>
	/// Static, so it is shared by every WolfCamera; LateUpdate skips camera placement while it is
	/// true.
	/// </summary>
	public static bool  flyingCamera = false;	
	public float        cameraTargetJitterReduction = 0.8f;
	private float       lastCamMotion = 0;
	private float    	catchupModifier;
	private bool        orbitOn = false;
	private PlayerControlState pc;

	public float cameraJitterReduction = 0.7f;

	private TerrainData terrainData;

	/// <summary>
	/// Multiplies Time.deltaTime in SmoothCamera's slerp: at 5 and 60 fps the target turns about 8%
	/// of the way toward the wolf each frame.
	/// </summary>
	private float trackingRigidity = 5;

	public Transform customCameraDestination;
	public float flyingSpeed = 0.8f;
	public float flyingHeight = 10;
	
	public void Start ()
	{
		if (!cameras) 
			cameras = LevelData.getCameras();
		
		if (!uiCam) uiCam = GameObject.Find("UI Camera");
		scentCam = (Camera)GameObject.Find("Scent Camera").GetComponent(typeof(Camera));
		scentPlumeCam = (Camera)GameObject.Find("Scent Plume Camera").GetComponent(typeof(Camera));
			
			// Only an offline wolf, or the networked wolf owned by this client, resets scent view,
			// detaches the target and reads the screen width.
			if(!NetworkController.main.doNetworking ||
				(NetworkController.main.doNetworking && networkView.isMine)){
		ToggleScentView(false);
		
		if (cameraTarget)
		{
			defaultCamera = cameraTarget.localRotation;
			cameraTarget.parent = null;
		}
		
		// Uses Camera.main's width at start; a later resize does not update it.
		edgeBorderPixels = (int)(Camera.main.pixelWidth * (edgeBorderPercentWhenChasing * .01f));
		
		if(GameObject.Find("QuestDialogs"))
			dialogs = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
		}
		
		// Camera fly-in at beginning
		if(!NetworkController.main.doNetworking){
			GameObject startFlyby = GameObject.Find("Cam Start Pos");
			if(startFlyby){
				// The flyby counts as an opening flyby unless MissionFSM reports a respawn.
				openingFlyby = ! ((MissionFSM)FindObjectOfType(typeof(MissionFSM))).GetRespawnStatus();
				StartCoroutine(FlyCameraToPlayer(startFlyby.transform));				
			}
		}
		else if(networkView.isMine){
			((CompassController)FindObjectOfType(typeof(CompassController))).BringCompassCamsForward();		
			// An owned networked wolf gets no flyby. The UI camera is pushed to depth 50 and both
			// flyby flags are cleared here.
			uiCam.GetComponent<Camera>().depth = 50;
			flyingCamera = false;
			openingFlyby = false;
		}
		
		wolfWalker = (WolfWalker)GetComponent(typeof(WolfWalker));
	}

	public bool CameraAtStart(){
		// True when the rig is within one unit of the "Cam Start Pos" marker.
		if((GameObject.Find("Cam Start Pos").transform.position - cameras.position).magnitude < 1)
			return true;
		
		return false;
	}
	
	public bool CameraOrbiting()
	{
		return orbitOn;
	}
	
	public void Update ()
	{
		if(wolfWalker.GetIsDead())
			return;
		
		if(!cameraTargetIsOn) return;

		if(!pc && WolfWalker.singleton)
			pc = (PlayerControlState)WolfWalker.singleton.GetComponent(typeof(PlayerControlState));

		// delta is the target's lag behind the wolf. The target is reset onto the wolf, then
		// offset by a blend from cameraTargetSpaceOffset toward that old lag. At 60 fps the
		// fraction is 0.8/60 ≈ 0.013, so the offset is about 98.7% the fixed offset.
		Vector3 delta = cameraTarget.position - transform.position;
		cameraTarget.position = transform.position;
		cameraTarget.position += Vector3.Lerp(cameraTargetSpaceOffset, delta, 
		                                      cameraTargetJitterReduction * Time.deltaTime);
		
		// Zoom with joystick
		cameraDistance = Mathf.Clamp(
									cameraDistance -= zoomSpeed * Input.GetAxis("CameraZoom") * Time.deltaTime,
									minCameraDistance, 
									maxCameraDistance);
		
		// Zoom with mousewheel
		cameraDistance = Mathf.Clamp(
									cameraDistance -= zoomSpeed * Input.GetAxis("Mouse ScrollWheel"),
									minCameraDistance, 
									maxCameraDistance);

		mouseRotate = false;
		
		// cameraDistance has just been clamped twice: joystick zoom is scaled by frame time and
		// wheel zoom is not. With distance 3 and max 30 the ratio is 0.1, so the height is Lerp(1,
		// 10, 0.1) × 0.1 = 0.19. At distance 30 it reaches 10.
		normalizedCameraHeight = cameraDistance / maxCameraDistance;
				
		cameraHeight = Mathf.Lerp(minCameraHeight, maxCameraHeight, 
								normalizedCameraHeight) * normalizedCameraHeight;
		
		// Toggle camera reset
		if (!ChatWindow.chatActive && Input.GetKeyDown("f")) 
			ResetCamera();
		
		
		// Orbit with axis from the arrow keys
		float cameraSpin = Input.GetAxis("Camera Orbit");
		// Spin works only while orbit is on. With axis 1, speed 2 and 60 fps, Lerp(1, 2, 0.0167)
		// gives about 1.02 degrees of yaw per frame.
		if(cameraSpin != 0 && orbitOn){
			float speedMod = cameraSpin * cameraRotateSpeed;
			speedMod = Mathf.Lerp(cameraSpin, speedMod, Time.deltaTime);
			
			cameraTarget.Rotate(Vector3.up * speedMod);
			// Strips pitch and roll, so orbiting only ever changes yaw.
			cameraTarget.eulerAngles = new Vector3(0, cameraTarget.eulerAngles.y, 0);
		}	
		
		
		// Determine if the camera should reset to a place behind the target.
		bool shouldReset = false;
		
		// && binds tighter than ||. A reset is wanted while galloping or trotting outside an
		// action zone. It is also wanted when the cursor tracks a creature whose screen x lies
		// within edgeBorderPixels of either edge.
		if(wolfWalker &&
			(wolfWalker.currentAction == WolfAction.Gallop ||
			   wolfWalker.currentAction == WolfAction.Trot) && 
			   !Cursor3D.singleton.activeActionZone
			||
			(Cursor3D.singleton.IsTrackingCreature() && 
			 (Camera.main.WorldToScreenPoint(
			              Cursor3D.singleton.transform.position).x < edgeBorderPixels ||
			  Camera.main.WorldToScreenPoint(
			              Cursor3D.singleton.transform.position).x 
			                > Camera.main.pixelWidth - edgeBorderPixels)))
		{	
			shouldReset = true;
			catchupModifier = 1;
		}
		else if(wolfWalker.GetIdleTime() > 0.5f && 
		        lastCamMotion < Time.time - 0.5f &&
				Vector3.Angle(Camera.main.transform.TransformDirection(Vector3.forward),
			                  transform.TransformDirection(Vector3.forward)) > 5)

		{
			// The other reset case: the wolf has idled over half a second, the camera has not
			// moved for half a second, and the camera's forward differs from the wolf's by more
			// than 5 degrees.
			shouldReset = true;	
			catchupModifier = .3f;
		}
			
			
		// Toggle orbit camera
		if(Input.GetButtonDown("Orbit Toggle") && !ChatWindow.chatActive){
			// The cursor is told the new state so it can act on the orbit mode.
			orbitOn = !orbitOn;
			Cursor2D.singleton.SetCameraOrbiting(orbitOn);
		}
			
		if(shouldReset && !orbitOn){
			// A fixed 20% per frame toward the rig's rotation, not scaled by frame time, and
			// skipped while orbiting.
			cameraTarget.rotation = Quaternion.Slerp(cameraTarget.rotation, cameras.rotation, .2f);	
		}
		
		
		// Scent
		if(Input.GetButtonDown("Scent Toggle") && !ChatWindow.chatActive){
			scentToggle = !scentToggle;
			ToggleScentView(scentToggle);
		}
		
	}
	
	public void ToggleScentView(bool flag)
	{
		// In scent view the rig sits at POV as a child of the wolf, faces the wolf's way and is
		// pitched by scentCameraTiltAngle about its local x axis. On leaving, it is only
		// unparented, and the next SmoothCamera places it.
		if(flag){
			cameras.position = POV.position;
			cameras.parent = transform;
			cameras.rotation = transform.rotation;
			cameras.Rotate(Vector3.right * scentCameraTiltAngle);
		}else{
			cameras.parent = null;
		}
		
		// The plume camera and the grayscale effect are switched only when the scent camera was
		// found.
		if (scentCam)
		{
			scentCam.enabled = flag;
			scentPlumeCam.enabled = flag;
		}
		
		if(scentCam && LevelData.getGrayscaleCapable())
			(((GrayscaleEffect)Camera.main.GetComponent(typeof(GrayscaleEffect)))).enabled = flag;
		
		// Keeps the static flag in step when this is called directly, as Start does with false.
		scentToggle = flag;
	}


	
	// Updates every frame, after all Update calls.
	public void LateUpdate ()
	{
		if(wolfWalker.GetIsDead())
			return;
		// Remote wolves never move the local camera.
		if(NetworkController.main.doNetworking && !networkView.isMine)
			return;

		// The camera is placed only when no flight is running and the quest dialogs either do not
		// exist or are not drawing their GUI.
		if(!flyingCamera &&
			((dialogs && !dialogs.doGUIStuff)
		|| !dialogs)) {
			// The rig stays at POV, and the target's yaw follows the wolf, so leaving scent view
			// starts from behind the wolf.
			if(scentToggle){
				cameras.position = POV.position;
				float playerRotY = transform.eulerAngles.y;
				Vector3 eulerAngles = cameraTarget.eulerAngles;
				eulerAngles.y = playerRotY;
				cameraTarget.eulerAngles = eulerAngles;
			}else
				SmoothCamera();
		}
		
		// Keep the camera away from the ground.
		if(!terrainData && Terrain.activeTerrain)
			terrainData = Terrain.activeTerrain.terrainData;
		
		// GetInterpolatedHeight takes 0..1 coordinates, produced here by dividing world x and z by
		// the terrain size.
		float terrainY = terrainData.GetInterpolatedHeight(
		                            cameras.position.x / terrainData.size.x, 
		                            cameras.position.z / terrainData.size.z);

		// Keeps at least 0.4 units of ground clearance after any placement above.
		if(cameras.position.y < terrainY + .4f){
			Vector3 raisedPosition = cameras.position;
			raisedPosition.y = terrainY + .4f;
			cameras.position = raisedPosition;
		}
	}
	
	public void SmoothCamera()
	{
		if(!cameraTarget)
			return;
		
		// Unless orbiting, the target's rotation eases toward the wolf's at a rate set by
		// trackingRigidity.
		if(!orbitOn)
			cameraTarget.rotation 
				= Quaternion.Slerp(cameraTarget.rotation, transform.rotation, Time.deltaTime * trackingRigidity);
		
			
		if(!terrainData && Terrain.activeTerrain)
			terrainData = Terrain.activeTerrain.terrainData;

		float wantedRotationAngle = cameraTarget.eulerAngles.y;
		float wantedHeight = cameraTarget.position.y + cameraHeight;
		
		float currentRotationAngle = cameras.eulerAngles.y;
		float currentHeight = cameras.position.y;
		
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping);
		
		
		// cameras position
		Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		// The rig goes cameraDistance behind the target along the blended yaw, at the damped
		// height. At yaw 0, distance 3 and target (0,1,0), this gives (0,1,-3) before the height
		// is set.
		cameras.position = cameraTarget.position;
		cameras.position -= currentRotation * Vector3.forward * cameraDistance; 
		cameras.position = new Vector3(cameras.position.x, currentHeight, cameras.position.z);
		
		float terrainY = terrainData.GetInterpolatedHeight(cameras.transform.position.x / terrainData.size.x, 
														   cameras.transform.position.z / terrainData.size.z);
		// While orbiting, the rig is raised to 0.8 × its distance from the target above the ground
		// and aimed at the wolf.
		if(orbitOn){
			Vector3 deltaOfExtrapolation = cameraTarget.position - cameras.position;
			cameras.transform.position = 
				new Vector3(cameras.transform.position.x, 
			            terrainY + deltaOfExtrapolation.magnitude * 0.8f, 
			            cameras.transform.position.z);

			cameras.transform.LookAt(transform.position);
		}
		
		// Turns the rig 80% of the way toward the target's rotation each frame, which overrides
		// most of the LookAt above.
		cameras.rotation = Quaternion.Slerp(cameras.rotation, cameraTarget.rotation, 0.8f);
		
		// 0 at minimum zoom and 1 at maximum. The next assignment replaces every earlier height:
		// at distance 15.5 with limits 1 and 30 the rig ends 2 units above the ground.
		float cameraHeightMod = (cameraDistance - minCameraDistance) / 
								(maxCameraDistance - minCameraDistance);
		cameras.transform.position = 
			new Vector3(cameras.transform.position.x, 
			            terrainY + 1 + 2 * cameraHeightMod, 
			            cameras.transform.position.z);
		
		// Raises y to at least 0.2 above the terrain; the upper bound is y itself, so y is never
		// lowered.
		float clampedY = Mathf.Clamp(cameras.transform.position.y, 
			                     terrainY + .2f, 
			                     cameras.transform.position.y);

		cameras.transform.position = new Vector3(cameras.transform.position.x, 
			                                     clampedY, 
			                                     cameras.transform.position.z);

	}
	
	public IEnumerator FlyCameraToPlayer(Transform start)
	{
		// Tutorials are hidden during the flight, and the saved value brings them back at the end.
		bool initShowTutorialVal = dialogs && dialogs.showTutorials;
		if(dialogs) dialogs.showTutorials = false;
		cameraTargetIsOn = false;
		flyingCamera = true;
		// Waits until the wolf exists, since every later stage aims at WolfWalker.singleton.
		while(!WolfWalker.singleton)
			yield return null;
		
		WindowManager.isLocked = false;
		
		// A flyby that is not the opening one hides the compass cameras and the UI camera for its
		// length.
		if(!openingFlyby){
			((CompassController)FindObjectOfType(typeof(CompassController))).ShowHideCompassCams(false);
			uiCam.active = false;
		}

		cameras.position = start.position;
		cameras.rotation = start.rotation;

		if(!terrainData && Terrain.activeTerrain)
			terrainData = Terrain.activeTerrain.terrainData;

		float terrainY = terrainData.GetInterpolatedHeight(cameras.transform.position.x / terrainData.size.x, 
											  cameras.transform.position.z / terrainData.size.z);

		Vector3 target = cameraTarget.position + Vector3.up;
		
		// First stage: while more than 40 units out, the rig slerps toward one unit above the
		// target. The step fraction is flyingSpeed divided by the remaining distance. The rig is
		// held flyingHeight above the terrain under it, and Space skips ahead.
		float camDelta = (cameras.position - target).magnitude;
		
		// Slerp towards the wolf with gradually increasing POV
		while(camDelta > 40){
			terrainY = terrainData.GetInterpolatedHeight(cameras.transform.position.x / terrainData.size.x, 
												  cameras.transform.position.z / terrainData.size.z);
			
			cameras.position = Vector3.Slerp(cameras.position, target, flyingSpeed / camDelta * Time.deltaTime);
			cameras.rotation = Quaternion.Slerp(cameras.rotation, 
			                                    Quaternion.LookRotation(target - cameras.position),
			                                    flyingSpeed * Time.deltaTime);
			
			camDelta = (cameras.position - target).magnitude;

			float yDest = terrainY + flyingHeight;
			cameras.position = new Vector3(cameras.position.x, yDest, cameras.position.z);
	
			if(Input.GetKeyDown ("space"))
				break;

			yield return null;
		}


		// Second stage: a point 3 units right of, 3 ahead of and half a unit above the target, in
		// the wolf's frame, reached to within 0.2.
		target = cameraTarget.position + WolfWalker.singleton.transform.TransformDirection(Vector3.right) * 3 
					+ Vector3.up * .5f + WolfWalker.singleton.transform.TransformDirection(Vector3.forward) * 3;
		
		while((cameras.position - target).magnitude > 0.2f)
		{
			cameras.position = Vector3.Slerp(cameras.position, target, 2 * Time.deltaTime);
			cameras.rotation = Quaternion.Slerp(cameras.rotation, Quaternion.LookRotation(WolfWalker.singleton.transform.position - cameras.position), .8f * Time.deltaTime);
			if(Input.GetKeyDown ("space"))
				break;
			
			yield return null;
		}

		// Third stage: 3 units ahead and half a unit up, reached to within 0.1 while the rig turns
		// to face the wolf.
		target = cameraTarget.position + Vector3.up * .5f + WolfWalker.singleton.transform.TransformDirection(Vector3.forward) * 3;
		while((cameras.position - target).magnitude > 0.1f)
		{
			cameras.position = Vector3.Slerp(cameras.position, target, 1.4f * Time.deltaTime);

			cameras.rotation = Quaternion.Slerp(cameras.rotation, 
			                                    Quaternion.LookRotation(
			                                        WolfWalker.singleton.transform.position - cameras.position), 
			                                        .8f * Time.deltaTime);
			if(Input.GetKeyDown ("space"))
				break;
			
			yield return null;
		}

		// Aims the target from the rig toward the wolf, so SmoothCamera continues from the
		// flight's final heading.
		cameraTarget.rotation = 
			Quaternion.LookRotation(WolfWalker.singleton.transform.position - cameras.position);
		
		cameraTargetIsOn = true;
		flyingCamera = false;
		
		// A non-opening flyby shows the compass and UI cameras again. An offline opening flyby
		// brings the compass forward and shows dialog 0 unless MissionFSM reports the married
		// status, then clears openingFlyby.
		if(!openingFlyby){
			((CompassController)FindObjectOfType(typeof(CompassController))).ShowHideCompassCams(true);
			uiCam.active = true;
		}
		else if(!NetworkController.main.doNetworking){
			((CompassController)FindObjectOfType(typeof(CompassController))).BringCompassCamsForward();		
			uiCam.GetComponent<Camera>().depth = 50;
			
			if(dialogs && !((MissionFSM)FindObjectOfType(typeof(MissionFSM))).GetMaritalStatus())
				dialogs.ShowDialog(0);
			
			openingFlyby = false;
		}
		if(initShowTutorialVal) dialogs.showTutorials = true;

		yield return null;
	}
	
	public IEnumerator MoveCameraToObserver(Transform obs)
	{
		// Moves Camera.main, not the rig, and never sets cameraTargetIsOn back, so following stays
		// off until something else sets it.
		cameraTargetIsOn = false;

		Transform cam = Camera.main.transform;
		
		// A coarse pass at half rate until within 0.1, then a finer pass until within 0.01, then a
		// snap onto the observer's exact pose.
		while((cam.position - obs.position).magnitude > 0.1f)
		{
			cam.position = Vector3.Slerp(cam.position, obs.position, 0.5f * Time.deltaTime);
			cam.rotation = Quaternion.Slerp(cam.rotation, obs.rotation, 0.5f * Time.deltaTime);

			yield return null;
		}

		while((cam.position - obs.position).magnitude > 0.01f)
		{
			cam.position = Vector3.Slerp(cam.position, obs.position, 1f * Time.deltaTime);
			cam.rotation = Quaternion.Slerp(cam.rotation, obs.rotation, 1f * Time.deltaTime);
			
			yield return null;
		}

		cam.position = obs.position;
		cam.rotation = obs.rotation;

		yield return null;
	}
	
	/*
	 * Moves the cameras to behind the wolf
	 */
	public void ResetCamera ()
	{
		// Zeroes the main camera's pose relative to its parent, turns the target to the wolf's
		// rotation and turns following back on.
		Camera.main.transform.localPosition = Vector3.zero;
		Camera.main.transform.localEulerAngles = Vector3.zero;
		cameraTarget.rotation = transform.rotation;
		cameraHeight = 0.0f;
		cameraTargetIsOn = true;
	}
	
	public void TiltTarget(float speed)
	{
		// Changes cameraHeight directly; Update recomputes that value from cameraDistance on its
		// next run.
		cameraHeight += speed;
	}

	public void Main ()
	{
	}
}
