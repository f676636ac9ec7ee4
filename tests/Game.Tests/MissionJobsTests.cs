using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MissionJobsTests : GameTest
{
	readonly ITestOutputHelper output;
	public MissionJobsTests(ITestOutputHelper output) { this.output = output; }

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Explore(bool noPup)
	{
		WolfWalker wolf = StartSinglePlayer();
		GameObject pup = GameObject.Find("NPC Follower");
		if (noPup) pup.active = false;
		wolf.transform.position = new Vector3(1120, 0, 1000);
		wolf.transform.rotation = Quaternion.Euler(0, 90, 0);
		Frames(1);
		((MonoBehaviour)pup.GetComponent(typeof(NPCFollower))).enabled = false;
		pup.transform.position = new Vector3(1126, 0.5f, 1008);
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
			if (Vector3.Distance(c.transform.position, new Vector3(1145, 0, 1010)) < 120 || c.bounds.Contains(new Vector3(1145, 0.5f, 1010))) output.WriteLine("collider " + c.gameObject.name + " " + c.GetType().Name + " trig " + c.isTrigger + " at " + c.transform.position + " " + c.bounds.extents + " layer " + c.gameObject.layer);
		Run("press Always Run");
		for (int i = 0; i < 12; i++)
		{
			Run("axis Vertical 1 15");
			output.WriteLine(Time.time + " wolf " + wolf.transform.position + " pup " + pup.transform.position);
		}
		output.WriteLine(log.ToString());
	}
}
