using UnityEngine;
using System.Collections;

[System.Serializable]
public class DaylightSimulator : MonoBehaviour {

	public System.DateTime	date					=	System.DateTime.Now;
	public GUIText		timeDisplay;
	public Light		sunLight;		// If set, controls colors of this light
	public float		longitude				=	35;		// measured in degrees, EAST is positive and WEST is negative
	public int			overrideTimeOfDay		=	-1;		// Set this to a number >=0 and the sunlight will be
	public Color		nightColor				=	Color.black;
	public float		redSunHeight			=	0.05f;
	public Color		morningEveningColor		=	Color.red;
	public float		fullSunHeight			=	0.1f;
	public Color		dayColor				=	Color.white;
	public float		setAmbientLight			=	0.2f;
	private Color		origAmbientLight;
	public float		updateFrequency			=	5.0f;	// How often in seconds the daylight should update itself
															// This is usefull for lowpower devices

	public void Start() {
		// Update timer
		InvokeRepeating("Increment",1.0f,1.0f);
		// Keep the original value so it can be restored
		origAmbientLight = RenderSettings.ambientLight;
		// The "light bulb" is rotated together with the direction light, so north is up no matter what
		InvokeRepeating("UpdateLight",0.0f,updateFrequency);
	}
	
	public void UpdateLight() {
		// Tilts the rig by longitude before the sun is spun, so east and west positions give
		// different sun paths.
		transform.rotation = Quaternion.LookRotation(Vector3.up)*Quaternion.AngleAxis(longitude*-1,Vector3.right);
	
		if( sunLight != null ) {
			// All devices begins the day towards the east - the device is rotated around to simulate different times of day
			float tod = time();
			// Seconds since midnight map to one full turn, so 21600 (06:00) gives 90 degrees.
			sunLight.transform.localRotation = Quaternion.AngleAxis(tod / 86400 * 360,Vector3.down);

			// Negated forward.y is the sun's height above the horizon. With redSunHeight 0.05, a
			// height of 0.025 lerps halfway from night to morning colour.
			float y = sunLight.transform.forward.y * -1;
			// If the lights Y component is less than 0 means it's below horizon - during the night
			if(y<0) {
				sunLight.color = nightColor;
			} else
			if( y < redSunHeight ) {
				// Horizon - morning and evning
				sunLight.color = Color.Lerp(nightColor,morningEveningColor,y/redSunHeight);
			} else
			if( y < fullSunHeight ) {
				// transegress
				sunLight.color = Color.Lerp(morningEveningColor,dayColor,(y - redSunHeight)/(fullSunHeight-redSunHeight));
			} else {
				// day light
				sunLight.color = dayColor;
			}
		
			// Ambient moves setAmbientLight of the way from the colour saved at Start toward the
			// sun colour; 0 or less leaves ambient untouched.
			if(setAmbientLight>0)
				RenderSettings.ambientLight = Color.Lerp(origAmbientLight,sunLight.color,setAmbientLight);
		}
		if( timeDisplay != null )
			timeDisplay.text = date.ToString("f");
	}
	
	/// <summary>
	/// start and end are seconds since midnight and must convert with Convert.ToSingle.
	/// </summary>
	public IEnumerator LerpOverride(object start, object end, float duration) {
		float time = 0;
		while(time<duration) {
			// The int cast truncates to whole seconds; UpdateLight runs every frame here, not just
			// on the repeat timer.
			overrideTimeOfDay=(int)Mathf.Lerp(System.Convert.ToSingle(start),System.Convert.ToSingle(end),time/duration);
			UpdateLight();
			yield return null;
			time+=Time.deltaTime;
		}
	}
		
	public void Increment() {
		// Runs once per second from Start, so the clock keeps real-time pace.
		date = date.Add(new System.TimeSpan(0,0,0,1));
	}

	public long time() {
		// -1 means no override; any other value is returned as is.
		if (overrideTimeOfDay != -1)
			return overrideTimeOfDay;
		else
			return date.TimeOfDay.Ticks / System.TimeSpan.TicksPerSecond;
	}
}
