using UnityEngine;
using Xunit;

public class EngineTests : GameTest
{
	[Fact]
	public void StartsOnLevelZero()
	{
		Engine.StartLevel(0);
		Frames(2);
		Assert.Equal(0, Application.loadedLevel);
	}
}
