using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MenuJobsTests : GameTest
{
	readonly ITestOutputHelper output;
	public MenuJobsTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Explore()
	{
		PlayerPrefs.SetString("Wolf Name", "Fast"); PlayerPrefs.SetFloat("Wolf Speed", 1); PlayerPrefs.SetFloat("Wolf Stamina", 0); PlayerPrefs.SetFloat("Wolf Strength", 0.5f);
		WolfWalker wolf = StartSinglePlayer();
		LoadSaveGame.savePath = prefsDir + Path.DirectorySeparatorChar;
		output.WriteLine("gallop " + wolf.gallopSpeed + " bite " + wolf.initialBiteDamage);
		Run("press Options"); Run("click Save Game"); Frames(1); Run("click Save"); Frames(1);
		Run("click Load Game"); Frames(1); Run("click newsave"); Frames(1); Run("click Load"); Frames(10);
		wolf = WolfWalker.singleton;
		output.WriteLine("gallop " + wolf.gallopSpeed + " bite " + wolf.initialBiteDamage);
		output.WriteLine(log.ToString());
	}
}
