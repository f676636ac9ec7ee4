using UnityEngine;

[System.Serializable]
public class ScentInfo : MonoBehaviour {

	//attached to a trigger object that has the scent info in its collider
	
	
	
	public string descriptor;
	public float timeLaid;
	
	public ParticleRenderer scentGFX;
	
	
	
	public string GetDescriptionString () {
		// Expired scents return empty text and destroy themselves as a side effect.
		if(CheckScentAge())
			return string.Empty;
		
		return descriptor+"\n"+GetAgeString();
	}
	
	
	public string GetAgeString () {
		// Whole minutes, truncated. Example: 150 seconds is "2 Minutes Ago", 60 to 119 minutes is
		// "1 Hour Ago", and 150 minutes is "2 Hours Ago".
		int elapsed = (int)((Time.time - timeLaid) / 60);
		
		if(elapsed <= 0)
			return "Just Now";
		else if (elapsed == 1)
			return ""+1+" "+"Minute Ago";
		else if (elapsed < 60)
			return ""+elapsed+" Minutes Ago";
		else if (elapsed < 120)
			return "1 Hour Ago";
		else
			return ""+(elapsed/60)+" Hours Ago";
	}
	

	public bool CheckScentAge() {
		// A scent expires once it is older than its emitter's particle lifetime. A missing
		// scentGFX also counts as expired.
		if(scentGFX && timeLaid+scentGFX.particleEmitter.maxEnergy < Time.time)
		{//consume my components
			
			//if it's determined that it's out of date, return true as a signal to the scent controller to
			//eliminate me from the list
			Destroy(this.gameObject);
			
			return true;
		}
		else if(!scentGFX)
		{
			Destroy(this.gameObject);
			return true;
		}
		return false;
	}
}
