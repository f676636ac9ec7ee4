// The game's two levels, built in code as their scenes would have held them.
using UnityEngine;

public static class Levels
{
	public static void Install()
	{
		Engine.LevelBuilder = Build;
		Prefabs.Clear();
		Prefabs.RegisterNetworked();
		Scene.RegisterResources();
	}

	public static void Build(int level)
	{
		if (level == 0) Level0.Build();
		else if (level == 1) Level1.Build();
	}
}
