/*
 * At Start, finds the scene's WolfMeters and sets its status alpha from this object's Physiology
 * health fraction; SetHealthPercentage does nothing if no WolfMeters was found.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

/* MateHealthUpdate
	Script to update the mate's healthbar
*/
[Serializable]
public class MateHealthUpdate : MonoBehaviour
{
	private WolfMeters meters;
	
	public void Start()
	{
		this.meters = (WolfMeters) UnityEngine.Object.FindObjectOfType(typeof(WolfMeters));
		this.SetHealthPercentage(RuntimeServices.Invoke(this.gameObject.GetComponent(typeof(Physiology)), "getHealthFraction", new object[0]));
	}
	
    public void SetHealthPercentage(object percent)
    {
    	if (this.meters == null)
    		return;
        this.meters.SetStatusAlpha(percent);
    }
}
