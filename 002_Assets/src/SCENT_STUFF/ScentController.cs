using UnityEngine;

[System.Serializable]
public class ScentController : MonoBehaviour {


	private float scentCheckInterval = .5f;
	private bool wasActive = false;
	/// <summary>
	/// Destroyed entries test false through Unity's object comparison and are pruned by the loops
	/// below.
	/// </summary>
	private UnityScript.Lang.Array allScents;
	
	private GameObject camObject;
	
	public void Awake () {
		allScents = new UnityScript.Lang.Array();
		camObject = GameObject.Find("Scent Camera");
		InvokeRepeating("CheckScents", scentCheckInterval, scentCheckInterval);
	}
	
	public void Update () {
		// Work is done only on a toggle change, not every frame.
		if(WolfCamera.scentToggle != wasActive)
		{
			SetScentsActive(WolfCamera.scentToggle);
			wasActive = WolfCamera.scentToggle;
		}
	}
	
	public void AddScent (ScentInfo scent)
	{
		// New scents start in the current toggle state so they show or hide with the rest.
		scent.gameObject.active = WolfCamera.scentToggle;
		allScents.Add(scent);
	}
	
	public void SetScentsActive (bool act) {
		
		for(int i = 0; i < allScents.length; i++)
		{
			if((ScentInfo)allScents[i])
				((ScentInfo)allScents[i]).CheckScentAge();
			if((ScentInfo)allScents[i])
				((ScentInfo)allScents[i]).gameObject.active = act;
			else
			{
				allScents.RemoveAt(i);
				// Step back so the element shifted into slot i isn't skipped.
				i--;
			}
			
		}
	}
	
	public void CheckScents () {
		
		bool newActive = WolfCamera.scentToggle;
		for(int i = 0; i < allScents.length; i++)
		{
			if(!(ScentInfo)allScents[i] || ((ScentInfo)allScents[i]).CheckScentAge())	//if it returns true, remove that sucker from the list because the particle handling object was destroyed
			{
				allScents.RemoveAt(i);
				i--; //make sure to iterate back to the same index after removing it from the array
			}
			else if((ScentInfo)allScents[i])
				((ScentInfo)allScents[i]).gameObject.active = newActive;
		}
	}
	
}
