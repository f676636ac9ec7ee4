using UnityEngine;

// Lets the mouse drag a GUI object around, kept inside border (in viewport units).
[System.Serializable]
public class DraggableGUIElement : MonoBehaviour
{
	public Rect border = new Rect(0, 0, 1, 1);
	private Vector3 lastMouse;

	public void OnMouseDown()
	{
		lastMouse = Input.mousePosition;
	}

	public void OnMouseDrag()
	{
		Vector3 delta = Input.mousePosition - lastMouse;
		lastMouse = Input.mousePosition;
		Vector3 pos = transform.position;
		pos.x = Mathf.Clamp(pos.x + delta.x / Screen.width, border.xMin, border.xMax);
		pos.y = Mathf.Clamp(pos.y + delta.y / Screen.height, border.yMin, border.yMax);
		transform.position = pos;
	}
}
