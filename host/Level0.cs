// Level 0: the main menu.
using UnityEngine;

public static class Level0
{
	public static void Build()
	{
	}

	// QuestDialogs with QuestAlert and its dialog texts; level 1 builds it too.
	public static QuestAlert QuestDialogs()
	{
		return null;
	}
}
