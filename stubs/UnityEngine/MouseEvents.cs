// Stand-in for Unity's mouse events: OnMouseEnter, OnMouseOver, OnMouseExit, OnMouseDown, OnMouseDrag, OnMouseUp and
// OnMouseUpAsButton go to the GUI element under Input.mousePosition (the nearest: highest z, as GUILayer's hit test),
// with "mouse 0" as the button; sent each frame before Update. (Colliders seen through a camera get none here.)
namespace UnityEngine
{
	internal static class MouseEvents
	{
		static GameObject over, pressed;

		internal static void Reset() { over = pressed = null; }

		internal static void Send()
		{
			GameObject hit = HitTest(Input.mousePosition);
			if (hit != over)
			{
				if (over) To(over, "OnMouseExit");
				over = hit;
				if (hit) To(hit, "OnMouseEnter");
			}
			if (hit) To(hit, "OnMouseOver");
			if (Input.GetMouseButtonDown(0)) { pressed = hit; if (hit) To(hit, "OnMouseDown"); }
			else if (pressed && Input.GetMouseButton(0)) To(pressed, "OnMouseDrag");
			if (pressed && !Input.GetMouseButton(0))
			{
				To(pressed, "OnMouseUp");
				if (hit == pressed) To(pressed, "OnMouseUpAsButton");
				pressed = null;
			}
		}

		static void To(GameObject go, string message) { go.SendMessage(message, SendMessageOptions.DontRequireReceiver); }

		static GameObject HitTest(Vector3 mouse)
		{
			GUIElement best = null;
			foreach (Object o in Object.FindObjectsOfType(typeof(GUIElement)))
			{
				GUIElement e = (GUIElement)o;
				if (!e.enabled || !e.GetScreenRect().Contains(new Vector2(mouse.x, mouse.y))) continue;
				if (best == null || e.transform.position.z > best.transform.position.z) best = e;
			}
			return best ? best.gameObject : null;
		}
	}
}
