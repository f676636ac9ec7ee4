/*
 * Groups legacy GUIElements under one object: Start measures their combined screen area, can make
 * the group draggable, and records the resting position. Changing visible makes Update start
 * Animate, which slides between initialPos and initialPos plus hideOffset, with an animating flag
 * holding later toggles until the current slide ends. Flash is a separate coroutine that snapshots
 * the transform and material colours and restores them when done.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GUIObject : MonoBehaviour {
	public Vector3 hideOffset = new Vector3(0.0f, 1.0f, 0.0f);
	public float hideDirectionAngle;
	public	bool printDebugs = false;
	public 	bool draggable = true;
	public	Vector3 initialPos;
	
	public 	bool visible = true;
	private	bool prevVisible = true;
	private	bool animating = false;
	public	float changeDuration = 1f;
	public	LerpStyle animationStyle;
	
	private Rect boundingRect;
	
	public void Start() {
		// Takes the union of every child GUIElement's screen rectangle, then divides by the screen
		// size so the bounds become fractions of the screen; an edge at x = 200 on an
		// 800-pixel-wide screen becomes 0.25.
		Component[] elements = GetComponentsInChildren(typeof(GUIElement));
		if (elements.Length > 0) {
			GUIElement elem = (GUIElement)elements[0];
			boundingRect = elem.GetScreenRect();
			for (int i=1; i<elements.Length; i++) {
				elem = (GUIElement)elements[i];
				Rect rect = elem.GetScreenRect();
				if (rect.xMin < boundingRect.xMin) boundingRect.xMin = rect.xMin;
				if (rect.yMin < boundingRect.yMin) boundingRect.yMin = rect.yMin;
				if (rect.xMax > boundingRect.xMax) boundingRect.xMax = rect.xMax;
				if (rect.yMax > boundingRect.yMax) boundingRect.yMax = rect.yMax;
			}
			boundingRect.xMin = boundingRect.xMin/Screen.width;
			boundingRect.yMin = boundingRect.yMin/Screen.height;
			boundingRect.xMax = boundingRect.xMax/Screen.width;
			boundingRect.yMax = boundingRect.yMax/Screen.height;
			
		} else {
			print("There are no GUIElements in the GUIObject. That'll cause problems.");
		}
		
		if (draggable) {			
			// One drag handler on this object covers the whole screen, and each child element gets
			// a forwarder aimed back here, so a press on any piece moves the group together.
			DraggableGUIElement dragger = (DraggableGUIElement)gameObject.AddComponent("DraggableGUIElement");
			
			dragger.border = new Rect(0,0,1,1);
			
			for (int i=0; i<elements.Length; i++) {
				ForwardAllMouseEvents interceptor = (ForwardAllMouseEvents)elements[i].gameObject.AddComponent("ForwardAllMouseEvents");
				interceptor.target = this.gameObject;				
			}
			
		}
		
		initialPos = this.transform.position;
	}	
		
	public IEnumerator Flash(FlashStyle style, float duration) {
		Vector3 initLocalPos = transform.localPosition;
		Quaternion initLocalRot = transform.localRotation;
		Vector3 initLocalScale = transform.localScale;
		Component[] rends = GetComponentsInChildren(typeof(Renderer));
		Hashtable initColors = new Hashtable();
		foreach (Renderer mesh in rends) foreach (Material mat in mesh.materials) initColors[mat] = mat.color;
		for (float u = 0.0f; u<duration; u += Time.deltaTime) {
			float p = u/duration;
			switch(style) {
				case FlashStyle.Grow:
					// PingPong(p, 0.5) rises to 0.5 at p = 0.5 and falls back to 0, so the scale
					// peaks at 1.5 times its start.
					transform.localScale = initLocalScale*(1.0f + Mathf.PingPong(p, 0.5f));
					break;
				case FlashStyle.Bounce:
					float y = initLocalPos.y + Mathfx.Bounce(p);
					Vector3 temp = transform.localPosition;
					temp.y = y;
					transform.localPosition = temp;
					break;
				case FlashStyle.Blink:
					foreach (Renderer rend in rends) {
						// Visible during the first 0.2 seconds of every 0.4-second cycle.
						rend.enabled = ((u % 0.4f) < 0.2f);
					}
					break;
				case FlashStyle.Wiggle:
					// Three full sine waves over the flash, with an amplitude in degrees that
					// shrinks from 1 to 0.
					float theX = initLocalRot.eulerAngles.x + (1-p)*Mathf.Sin(6*Mathf.PI * p);
					Quaternion temp2 = transform.localRotation;
					Vector3 eulers = temp2.eulerAngles;
					eulers.x = theX;
					temp2.eulerAngles = eulers;
					transform.localRotation = temp2;
					break;
				case FlashStyle.Gold:
				case FlashStyle.Green:	
				case FlashStyle.Red:
					foreach (Renderer mesh in rends) {
						foreach (Material mat in mesh.materials) {
							Color tempColor = (Color)initColors[mat];
							switch(style) {
								case FlashStyle.Gold:
									// p*2 runs to 2 and PingPong with length 0.5 gives two pulses;
									// at p = 0.25 the colour is halfway to the tint, the most it
									// ever reaches.
									mat.color = Color.Lerp(new Color(tempColor.r, tempColor.g, tempColor.b,tempColor.a), Color.yellow, Mathf.PingPong(p*2, 0.5f));
									break;
								case FlashStyle.Green:
									mat.color = Color.Lerp(new Color(tempColor.r, tempColor.g, tempColor.b,tempColor.a), Color.green, Mathf.PingPong(p*2, 0.5f));
									break;
								case FlashStyle.Red:
									mat.color = Color.Lerp(new Color(tempColor.r, tempColor.g, tempColor.b,tempColor.a), Color.red, Mathf.PingPong(p*2, 0.5f));
									break;
							}
						}
					}
					break;
			} 
			yield return null;
		}
		// Restores the snapshot, and turns blinked renderers back on whatever phase the last frame
		// ended in.
		transform.localPosition = initLocalPos;
		transform.localRotation = initLocalRot;
		transform.localScale = initLocalScale;
		foreach (Material mat in initColors.Keys) mat.color = (Color)initColors[mat];
		if (style == FlashStyle.Blink) foreach (Renderer rend in rends) rend.enabled = true;
		yield return null;
	}
	
	public void Update() {
		if (visible != prevVisible) {
			prevVisible = visible;
			StartCoroutine(Animate(visible));
		}
	}
	
	public IEnumerator Animate(bool toVisible) {
		// Waits for any slide in progress; if visible was flipped back meanwhile, the check below
		// drops this now stale request.
		while (animating) {
			yield return null;
		}
		if (toVisible == visible) {
			animating = true;
			Vector3 begin;
			Vector3 end;
			if (toVisible) {
				end = initialPos;
				begin = end + hideOffset;
			} else {
				begin = initialPos;
				end = begin + hideOffset;
			}
			
			for (float i=0.0f; i<changeDuration; i += Time.deltaTime) {
				transform.position = Vector3.Lerp(begin, end, 
					Mathfx.LerpWithStyle(0.0f, 1.0f, i/changeDuration, animationStyle));
				yield return null;
			}
			// Snaps to the exact end, since the loop stops before i reaches changeDuration.
			transform.position = end;

			animating = false;
			yield return null;
		}
	}
	
	public void OnMouseDown() {
		Vector3 temp = transform.position;
		// Uses the click time as depth, so the most recently clicked object gets the largest z and
		// is drawn above the other GUI elements.
		temp.z = Time.time;
		transform.position = temp;
	}
}
