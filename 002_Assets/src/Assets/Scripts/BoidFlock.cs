using UnityEngine;

// Flock of the legacy Boid: links in the Boids below it and holds where it started and what its boids seek and flee.
[System.Serializable]
public class BoidFlock : MonoBehaviour
{
	public Transform flockTarget;
	public Transform flockEnemy;
	public float maxFlockRadius = 50f;
	public float enemyPanicDistance = 20f;
	Vector3 startPoint;

	public void Start ()
	{
		startPoint = transform.position;
		foreach(Boid boid in GetComponentsInChildren(typeof(Boid)))
			boid.LinkIn(this);
	}

	public Vector3 StartPoint () {return startPoint;}

	public void RemoveMe (Boid boid) {}
}
