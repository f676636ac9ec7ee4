/*
 * Subtracts healthLossPoints from the sibling Physiology's health every lossInterval seconds,
 * pausing while the mission manager reports social mode and restarting the countdown whenever the
 * creature was recently damaged.
 */
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class ConstantHealthDrain : MonoBehaviour
{
	public float healthLossPoints = 1;
	public float lossInterval = 60;

	private Physiology phys;
	private MissionFSM missionManager;

	private float timeleft;
	
	void Start() {
		// On networked sessions only the owning instance keeps this drain running.
		if (RuntimeServices.ToBool(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
			if (!networkView.isMine)
				this.enabled = false;
		
		phys = (Physiology) gameObject.GetComponent(typeof(Physiology));
		missionManager = (MissionFSM) GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM));

		timeleft = lossInterval;
	}
	
	void Update ()
	{
		if(missionManager.GetSocialActive())
			return;
	
		if(phys.wasDamaged())
			timeleft = lossInterval;
	
		timeleft -= Time.deltaTime;
		if (timeleft <= 0){
			phys.health -= healthLossPoints;
			timeleft = lossInterval;
		}
	}
}
