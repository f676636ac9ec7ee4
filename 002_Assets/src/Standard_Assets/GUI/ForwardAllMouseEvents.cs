using UnityEngine;

// Passes the mouse events a GUI element gets on to the object that owns it.
[System.Serializable]
public class ForwardAllMouseEvents : MonoBehaviour
{
	public GameObject target;

	void Forward(string message)
	{
		if (target && target != gameObject) target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	public void OnMouseEnter() { Forward("OnMouseEnter"); }
	public void OnMouseExit() { Forward("OnMouseExit"); }
	public void OnMouseDown() { Forward("OnMouseDown"); }
	public void OnMouseDrag() { Forward("OnMouseDrag"); }
	public void OnMouseUp() { Forward("OnMouseUp"); }
}
