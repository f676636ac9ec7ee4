// Level 1: the wild.
using UnityEngine;

public static class Level1
{
	public static void Build()
	{
	}
}
