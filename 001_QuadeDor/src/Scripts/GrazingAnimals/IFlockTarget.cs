/*
 * Contract to set and read back a Transform used as target.
 */
using UnityEngine;

public interface IFlockTarget
{
	void SetTarget(Transform target);
	Transform GetTarget();
}
