/*
 * Moves this object to the crowd's flockCenter every frame.
 */
using UnityEngine;

[System.Serializable]

public class CrowdFlockCenter : MonoBehaviour{
	
	public Crowd crowd;
	
	
	public void Update (){
		if(crowd)transform.position = crowd.flockCenter;
		
	}
	
	public void Main (){}
}
