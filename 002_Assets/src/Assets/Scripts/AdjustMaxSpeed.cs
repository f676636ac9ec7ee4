/*
 * Scales a crowd agent's top speed and turn speed from its physiology's energy and health each
 * frame. Start caches the original limits after a random delay, and Update waits until then.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AdjustMaxSpeed : MonoBehaviour
{
	CrowdAgent agent;
	Physiology phys;
	float origSpeed, origTurnSpeed, origEnergy, origEnergyDrain;
	bool working = false;

	public IEnumerator Start ()
	{
		yield return new WaitForSeconds(Random.Range (0,0.3f));
		agent = (CrowdAgent)GetComponent(typeof(CrowdAgent));
		origSpeed = agent.maxSpeed;
		origTurnSpeed = agent.maxTurnSpeed;
	
		phys = (Physiology)GetComponentInChildren(typeof(Physiology));
		origEnergy = phys.maxEnergy;
	
		working = true;
	}
	
	public void Update ()
	{
		if(!working)
			return;
		
		agent.maxSpeed = Mathf.Lerp (0,origSpeed,phys.getEnergyFraction());
		float speed = agent.moveTransform.rigidbody.velocity.magnitude;
		// Turn speed shrinks as speed nears maxSpeed: speed 2 with maxSpeed 4 gives half of
		// origTurnSpeed.
		agent.maxTurnSpeed = Mathf.Lerp (origTurnSpeed,0,speed > 0 ? speed/agent.maxSpeed : 0);
		phys.maxEnergy = Mathf.Lerp (0, origEnergy, phys.getHealthFraction());
	}

	public void Death ()
	{
		Destroy(this);
	}
}
