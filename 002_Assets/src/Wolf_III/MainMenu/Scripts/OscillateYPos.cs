/*
 * Bobs the object vertically. Each frame it adds amount × sin(time / speed) × frame time to y, so
 * a larger speed gives a slower swing.
 */
using System;
using UnityEngine;

[Serializable]
public class OscillateYPos : MonoBehaviour
{
	public float amount;

	public float speed;

	void InitializeFields()
	{
		amount = 1f;
		speed = 1f;
	}

	public OscillateYPos()
	{
		InitializeFields();
	}

	public void Update()
	{
		float y = transform.position.y + amount * Mathf.Sin(Time.time / speed) * Time.deltaTime;
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}

	public void Main()
	{
	}
}
