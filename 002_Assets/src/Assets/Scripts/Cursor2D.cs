using UnityEngine;

[System.Serializable]  
public class Cursor2D : MonoBehaviour 
{
	/// <summary>
	/// This is in screen pixels; z stays 5 through every reset, and the clamps below change only x
	/// and y.
	/// </summary>
	public static Vector3 position;
	public static Cursor2D singleton;

	public float edgeBorderWidth = 16;						// Keep this many pixels away from the edge of the screen
	public float movementSpeed = 10.0f;						// How fast it moves around...
	public float movementDetectionThreshold = 0.2f;			// Don't do weird stuff when the mouse is jittery.
	public float breakActionZoneForce = 3.0f;				// Mouse must move this far to brek the action zone lock
	
	public GUITexture cursor;								// We need to tell the cursor controller where it is.
	private PlayerControlState pc;							// Used to break any player agency lockouts.
	private bool cameraOrbiting = false;					// Right mouse button triggers orbit
	
	[HideInInspector]
	public bool pauseKeyInput = false;						// For menus, no keyboard input
	
	public Vector3 mouseMove = Vector3.zero;
	
	// For keyboard and gamepad input into cursor.
	public float maxKeyForce = 0.5f;						// Don't let those arrows fly too fast into the fray!
	private float horizontal = 0;							// We use these vars to prevent quick alteration of horizonal
	/// <summary>
	/// This holds the value used last frame, after clamping, and is compared against the new axis
	/// reading.
	/// </summary>
	private float lastHorizontal = 0;						// vector. We do not allow instantaneous reversal of commands.
	
	//-----------------------------------------------
	public void Start()
	{
		Screen.lockCursor = true;						// Always start with the mouse as a cursor.
		position = new Vector3(Screen.width / 2, Screen.height / 2, 5);
		singleton = this;								// We need this sometimes.
	}
	
	//-----------------------------------------------
	public void SetCameraOrbiting(bool orbit)
	{
		cameraOrbiting = orbit;
	}
	
	//-----------------------------------------------
	// Because this is set up to be available to all players in a multiplayer game, 
	// we need to help it along by plunking in the local player control state.
	public void ResetPC(PlayerControlState pc)
	{
		// When pc is null, Update looks it up from WolfWalker.singleton instead.
		this.pc = pc;
	}
	
	//-----------------------------------------------
	public void Update()
	{
		// Get the player control, just in case
		if(!pc && WolfWalker.singleton)
			pc = (PlayerControlState)WolfWalker.singleton.GetComponent(typeof(PlayerControlState));
			
		// If we don't have the cursor locked don't register any movement.
		if (Screen.lockCursor) 
		{
			// Normalize the horizontal, which is our direction on the ground/grass.
			// If keyboard/gamepad is in use, we cannot instantaneously change direction. If we are holding
			// left and press right, horizontal will be set to zero for a few frames so we force the use
			// of the mouse or let up on the keyboards.
			horizontal = (!pauseKeyInput) ? Input.GetAxis("Horizontal") : 0;
			// The clamp applies only while the axis grows away from zero. For example, raw
			// readings of 0.2, 0.7, 0.7, 0.4 give 0.2, 0.5, 0.5, 0.4; easing off passes through
			// unclamped.
			if(horizontal < 0 && horizontal < lastHorizontal || horizontal > 0  && horizontal > lastHorizontal) 
				horizontal = Mathf.Clamp (horizontal, maxKeyForce * -1, maxKeyForce);
			lastHorizontal = horizontal;
			
			// Only x is fed in; mouse and keyboard/gamepad input add together.
			mouseMove = new Vector3(Input.GetAxis("Mouse X"),0,0) + new Vector3(horizontal,0,0);
			
			// We are going to have a controlling action zone
			if(Cursor3D.singleton.activeActionZone) 
			{
				// Break out only if the player makes a big swing of the mouse, this prevents cursor wandering.
				if(mouseMove.magnitude >= breakActionZoneForce) 
				{	
					// This keeps the cursor locked on when the player starts to move the mouse somewhere new.
					Cursor3D.singleton.mouseMovedTimer = Time.time;

					// We should break the autopilot as well
					Cursor3D.autopilotTarget = null;
					// Releasing the lock also lets LateUpdate hide the action-zone cursor.
					if(pc)
						pc.ReleaseLock();		// Autopilot and agency lock go hand in hand
				} 
			}
			else 
			{
				// Check to see if the mouse has moved to "break" the dynamic cursor timer.
				if(mouseMove.magnitude >= movementDetectionThreshold) 
				{
					// This restarts the window in which the cursor follows the mouse instead of
					// snapping.
					Cursor3D.singleton.mouseMovedTimer = Time.time;
				}
			}
	
			// Check if the cursor is change-locked, if so just track where the mouse is moving, otherwise stick with the action zone.
			if(Time.time < Cursor3D.singleton.mouseMovedTimer + Cursor3D.singleton.mouseMovedTime) 
			{
				// The step is per frame with no time scaling; for example, 0.3 of movement times
				// 10 moves 3 px.
				position += mouseMove * movementSpeed;
			} 
			else 
			{
				// Once the timer runs out, the cursor snaps to the action zone's screen point each
				// frame.
				if(Cursor3D.singleton.activeActionZone)
					position = Camera.main.WorldToScreenPoint(Cursor3D.singleton.activeActionZone.transform.position);
				else
					position = new Vector3(Screen.width / 2, Screen.height / 2, 5);		// This should never be seen.
					
				// Keep the cursor at least 5 pixles away from the wolf so it doesn't appear glitchy
				if(!cursor.enabled && WolfWalker.singleton)
				{
					Vector3 dist;
					dist = position - Camera.main.WorldToScreenPoint(WolfWalker.singleton.transform.position);
					// The cursor is pushed out to a 5 px ring along dist. If dist is exactly zero,
					// normalized is zero and the cursor stays on the wolf.
					if(dist.magnitude < 5)
						position = Camera.main.WorldToScreenPoint(WolfWalker.singleton.transform.position) + dist.normalized * 5;
				}				
			}
			// Make sure the cursor stays within the screen.
			position.x = Mathf.Clamp(position.x, edgeBorderWidth, Screen.width - edgeBorderWidth);
			// The clamp runs after every path. For example, a border of 16 on an 800 wide screen
			// keeps x within 16..784.
			position.y = Mathf.Clamp(position.y, edgeBorderWidth, Screen.height - edgeBorderWidth);
		
			// Set the cursor position.
			transform.position = Camera.main.ScreenToViewportPoint(position);
		} 
		else 
		{
			// Hide the 2D cursor
			cursor.enabled = false;
		}
		
		// Toggle mouse enabled by comma. Or famous Dvorak Homerow extension layout!
		if(Input.GetKeyDown(",")) {
			// While the cursor is unlocked, Update skips all movement and hides the cursor.
			Screen.lockCursor = !Screen.lockCursor;	
		}
	}
	
	//-----------------------------------------------
	public void LateUpdate() 
	{
		// Update the 2D cursor if we have one and it is active
		if(cursor) 
		{
			// This runs after Update and decides visibility on its own: the cursor shows only with
			// an active action zone and a held player lock. Cursor3D.singleton must exist.
			if(Cursor3D.singleton.activeActionZone && pc && pc.HasLock()) 
			{
				cursor.enabled = true;
				cursor.texture = Cursor3D.singleton.activeActionZone.getIcon();
			} 
			else 
			{
				cursor.enabled = false;
			}
		}
	}	
}
