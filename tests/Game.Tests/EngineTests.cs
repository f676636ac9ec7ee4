using UnityEngine;
using Xunit;

public class EngineTests : GameTest
{
	[Fact]
	public void StartsSinglePlayer()
	{
		WolfWalker wolf = StartSinglePlayer();
		Assert.NotNull(wolf);
		Assert.Equal(1, Application.loadedLevel);
		AssertNoErrors();
	}
}
