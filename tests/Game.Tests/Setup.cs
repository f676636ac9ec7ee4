// The engine is one world: tests run one at a time, each from a fresh engine and its own PlayerPrefs folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string prefsDir = Path.Combine(Path.GetTempPath(), "wolf-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		PlayerPrefs.Folder = prefsDir;
		Engine.Reset();
		Levels.Install();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(prefsDir)) Directory.Delete(prefsDir, true);
	}

	protected static void Frames(int n) { Program.Frames(n); }
	protected static void Run(string command) { Program.Run(command); }
}
