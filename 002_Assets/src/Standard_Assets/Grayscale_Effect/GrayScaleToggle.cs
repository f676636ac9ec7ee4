/*
 * Test screen for the grayscale camera effect: it prints instructions, offers three buttons that
 * each flip the effect on or off, and reports whether it is on, the graphics device name and
 * whether image effects are supported.
 */
using UnityEngine;

[System.Serializable]
public class GrayScaleToggle : MonoBehaviour {

	public GrayscaleEffect myGrayscale;
	public void Start () {
	}

	public void OnGUI() {
		GUILayout.BeginArea(new Rect(50,100,250,500));
		
		GUILayout.Label("You should see a running hare that is brown. The background is a solid blue." +
		"\n\nPressing the buttons below should turn the hare and the background gray like a black and white photo." +
		"\n\nPressing the SAME button again should turn off the effect and restore the color."+
		"\n\nIf  you have a low-end graphic card, you should see no change.\n\n"+
		"If you see anything else, please tell us what you did and send a screenshot and your operating system to bugs@game-studio.example\n\n");
		
		// The first button finds the effect on the main camera at click time, the second uses the
		// inspector-assigned instance, and the third toggles only when the hardware supports image
		// effects.
		if (GUILayout.Button("GrayScale Toggle 1")) {
			((GrayscaleEffect)Camera.main.GetComponent(typeof(GrayscaleEffect))).enabled = !((GrayscaleEffect)Camera.main.GetComponent(typeof(GrayscaleEffect))).enabled;
		}
		if (GUILayout.Button("GrayScale Toggle 2")) {
			myGrayscale.enabled = !myGrayscale.enabled;
		}
		
		if (GUILayout.Button("GrayScale Toggle 3")) {
			if (SystemInfo.supportsImageEffects) {
				myGrayscale.enabled = !myGrayscale.enabled;
			}
		}
		
		GUILayout.Label("Grayscale is on? "+myGrayscale.enabled);
		GUILayout.Label("Your graphics card is:\n"+SystemInfo.graphicsDeviceName);
		GUILayout.Label("Supports the grayscale effect? "+SystemInfo.supportsImageEffects);
		
		GUILayout.EndArea();
	}
}
