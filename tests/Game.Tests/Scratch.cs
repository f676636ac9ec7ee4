using System.Collections;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class Scratch : GameTest
{
	readonly ITestOutputHelper o; public Scratch(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void S1()
	{
		StartSinglePlayer();
		ArrayList members = GameObject.Find("Elk Herd").GetComponent<FlockBase>().GetMembers();
		Transform a = ((Component)members[0]).transform, b = ((Component)members[1]).transform;
		b.position = a.position;
		o.WriteLine("sep " + b.GetComponent<SteeringSeparation>().CalculateForce() + " w " + b.GetComponent<SteeringSeparation>().GetWeight() + " en " + b.GetComponent<SteeringSeparation>().enabled);
		Frames(1);
		o.WriteLine("pos " + a.position + " " + b.position + " vel " + b.rigidbody.velocity);
		Frames(1);
		o.WriteLine("pos " + a.position + " " + b.position + " vel " + b.rigidbody.velocity);
	}
}
