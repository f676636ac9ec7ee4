using UnityEngine;

public class WeightedTruncatedSum : SteeringForceBase {

	/* when all are mixed together, the member having the highest value will have the most say*/

	public float maxForce = 250f;

	public override Vector3 Calculate ()	{
		
		Vector3 calculatedForce = Vector3.zero;
			
		for(int i = 0; i < behaviors.Count; i++) {
			SteeringBase beh = behaviors[i] as SteeringBase;
			if(beh.enabled) {
				calculatedForce += beh.CalculateForce() * beh.GetWeight();
			}
		}
		
		// Only enabled behaviours count; a sum of length 300 is cut to 250 in the same direction.
		if(calculatedForce.magnitude > maxForce) {
			calculatedForce = calculatedForce.normalized * maxForce;
		}
		
		return calculatedForce;
	}
}
