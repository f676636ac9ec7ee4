/*
 * Switches every Rigidbody under this object between being held kinematic with collisions off and
 * being driven by physics; Start switches it off.
 */
using UnityEngine;


[System.Serializable]
public class RagdollHelper : MonoBehaviour
{
	bool isRunning = false;
	bool grounded = false;
	Vector3 moveDirection = Vector3.zero;

	public void Start () {
	SetRagdollEnabled(false);

	}
	public void Death()
	{
	}

	/// <summary>
	/// The child Animation is stopped in both directions, then every child Rigidbody gets the same
	/// two settings.
	/// </summary>
	public void SetRagdollEnabled (bool enableRagdoll)
	{
		
		(GetComponentInChildren(typeof(Animation)) as Animation).Stop();
		
		Component[] bodyParts = GetComponentsInChildren(typeof(Rigidbody));

		for (int b = 0; b < bodyParts.Length; b++)
		{
			if(enableRagdoll)
			{
				(bodyParts[b] as Rigidbody).detectCollisions=true;
				(bodyParts[b] as Rigidbody).isKinematic=false;
			}
			else
			{
				(bodyParts[b] as Rigidbody).detectCollisions=false;
				(bodyParts[b] as Rigidbody).isKinematic=true;
			}
		}
	}

	public void Main()
	{
		SetRagdollEnabled(false);
	}
}
