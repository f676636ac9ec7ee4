using System;
using UnityEngine;

[Serializable]
public class GUIButton : MonoBehaviour
{
	// This static variable represents the number of game frames since any GUI item was
	// moused over. It is used to prevent mouse clicks in the game view from also
	// triggering GUI buttons.
	//
	// This member variable is set to zero whenever any GUI button gets the mouseover event.
	// It can only be incremented once per game frame so its only updated when the flag
	// TimerUpdatedThisFrame is false. Otherwise, at some frequency greater than the
	// refresh rate it would eventually go positive. To prevent this flag is set to true
	// whenever the variable gets updated. And the LateUpdate function sets the flag back to
	// false for each game frame so it can be updated just once for the next frame.
	//
	// This whole thing could be avoided by using OnMouseUp or OnMouseUpAsButton in the
	// game view UI, but that would create a noticable delay in responsiveness.

	public static int OverGUIItemTime = 0;
	public static bool TimerUpdatedThisFrame = false;

	public string keyEquivalent = string.Empty;
	public bool available = true;
	public bool isToggle = false;
	public bool toggleDown = false;
	public Color defaultColor = Color.white;
	public Color activeColor = Color.yellow;
	public Color toggleOnColor = Color.green;
	public bool changeColor = true;
	public static AudioClip	MouseOver;
	public static AudioClip	MouseClick;
	public bool	hovering = false;
	float colliderX;
	public string	MouseOverText = string.Empty;
	string originalText = string.Empty;
	
	public GameObject	messageReceiver;
	public string	messageString;
	
	public void Awake()
	{
		// The clips are static and shared by every button; only the first button to wake loads
		// them.
		if (!MouseOver)
		{
			MouseOver = (AudioClip)Resources.Load("Sounds/pop4");
			MouseClick = (AudioClip)Resources.Load("Sounds/click");
		}
	}
	
	public void Start()
	{
		// Click and hover sounds need an AudioSource, so one is added when absent.
		if (!audio)
			gameObject.AddComponent(typeof(AudioSource));
		
		// Button sounds keep playing even when AudioListener.volume is lowered.
		audio.ignoreListenerVolume = true;
		colliderX = transform.position.x;
		
		if (GetComponent(typeof(TextMesh)))
			originalText = ((TextMesh)GetComponent(typeof(TextMesh))).text;
	}
	
	public void LateUpdate()
	{
		TimerUpdatedThisFrame = false;
	}
	
	public void Update()
	{
		// Only update the timer once per game frame, regardless of how many
		// GUIButtons are updated in a given frame.
		if (TimerUpdatedThisFrame == false)
			++OverGUIItemTime;
		
		TimerUpdatedThisFrame = true;
		
		// The reset comes after the increment, so a hovered button leaves the counter at 0 for
		// this frame.
		if (hovering)
			OverGUIItemTime = 0;
		
		var theText = (TextMesh)GetComponent(typeof(TextMesh));
		
		renderer.enabled = true;
		
		// Default renders white for full resolution
		if (available)
		{
			colliderX = transform.position.x;
			
			if (hovering)
			{
				if (changeColor)
					renderer.material.color = activeColor;
				
				if (MouseOverText != string.Empty && theText)
					theText.text = MouseOverText;
			}
			else if (isToggle && toggleDown)
			{
				
				if (changeColor)
					renderer.material.color = toggleOnColor;
				
				if (MouseOverText != string.Empty && theText)
					theText.text = originalText;
			}
			else
			{
				if (changeColor)
					renderer.material.color = defaultColor;
				
				if (MouseOverText != string.Empty && theText)
					theText.text = originalText;
			}
			
			if (keyEquivalent != string.Empty)
			{
				if (Input.GetKeyDown(keyEquivalent))
				{
					// A key press acts like a click. BroadcastMessage reaches this object and its
					// children.
					BroadcastMessage("Activate", 0, SendMessageOptions.DontRequireReceiver);
					audio.PlayOneShot(MouseClick);
				}
			}
		}
		// If not available should be gray and not hovering
		else
		{
			if (originalText != null && theText)
				theText.text = originalText;
			
			renderer.material.color = Color.gray;
			// Cleared so that a disabled button no longer holds the timer at zero.
			hovering = false;
		}
	}
	
	public void OnMouseDown()
	{
		// Ignore mouse click events when this item is not available.
		if (!available)
			return;
		
		BroadcastMessage("Activate", 0, SendMessageOptions.DontRequireReceiver);
		audio.PlayOneShot(MouseClick);
		
		if (isToggle)
			toggleDown = !toggleDown;
	}
	
	public void OnMouseOver()
	{
		if (!available)
			return;
		
		// OnMouseOver fires every frame, so the sound plays only on entering.
		if (! hovering)
			audio.PlayOneShot(MouseOver);
		
		hovering = true;
	}
	
	public void OnMouseExit()
	{
		if (!available)
			return;
		
		hovering = false;
	}
	
	public void Activate()
	{
		if (messageReceiver)
			messageReceiver.SendMessage(messageString);
	}
	
	public static bool OverAnyGUIItem()
	{
		// A value of 0 or 1 means some button was hovered this frame or the last, which allows for
		// buttons that update before the hovered one.
		return OverGUIItemTime <= 1;
	}
	
	public static GameObject CreateNew()
	{
		// Needs a prefab named GUIItem in a Resources folder.
		return (GameObject)Instantiate(Resources.Load("GUIItem"));
	}
}
