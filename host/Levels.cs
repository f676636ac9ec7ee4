// The game's two levels and its prefabs, built in code as their scenes would have held them.
using UnityEngine;

public static class Levels
{
	public static void Install()
	{
		Engine.LevelBuilder = Build;
	}

	public static void Build(int level)
	{
	}
}
