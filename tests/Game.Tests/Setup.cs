// The engine is one world: tests run one at a time, each from a fresh engine, fresh game statics (as a new process
// would have them) and its own PlayerPrefs folder. Helpers drive the game as the host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Taken once, when the class is first used and before any test has run, so it holds the values
	/// a new process starts with.
	/// </summary>
	static readonly List<KeyValuePair<FieldInfo, object>> statics = Snapshot();
	protected readonly string prefsDir = Path.Combine(Path.GetTempPath(), "wolf-tests-" + Guid.NewGuid().ToString("N"));
	protected readonly StringBuilder log = new StringBuilder();

	static List<KeyValuePair<FieldInfo, object>> Snapshot()
	{
		List<KeyValuePair<FieldInfo, object>> list = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type t in typeof(WolfWalker).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && !t.ContainsGenericParameters) list.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		return list;
	}

	protected GameTest()
	{
		// Only references are put back; changes made inside an object a static points to are not
		// undone.
		foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
		PlayerPrefs.Folder = prefsDir;
		Debug.Output = line => log.AppendLine(line);
		Engine.Reset();
		UnityEngine.Random.seed = 1;
		Levels.Install();
	}

	public void Dispose()
	{
		Engine.Reset();
		Debug.Output = Console.WriteLine;
		if (Directory.Exists(prefsDir)) Directory.Delete(prefsDir, true);
	}

	protected static void Frames(int n) { Program.Frames(n); }
	protected static void Run(string command) { Program.Run(command); }
	protected static string Screen() { return Engine.ScreenText(); }
	// Moves the mouse so that the 2D cursor comes over this point of the world (the cursor moves sideways only).
	protected static void AimAt(Vector3 position)
	{
		float aim = Camera.main.WorldToScreenPoint(position).x - Cursor2D.position.x;
		// The cursor moves movementSpeed pixels per mouse unit, so 120 pixels off at speed 4 sends
		// "mouse 30 0". Invariant culture keeps a decimal comma out of the command.
		Run("mouse " + (aim / Cursor2D.singleton.movementSpeed).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
	}
	// No exception, no logged error (a missing message receiver included) since the engine was reset.
	protected void AssertNoErrors() { Assert.True(Engine.ErrorCount == 0, log.ToString()); }

	// The program as it opens: the main menu.
	protected static void OpenMenu()
	{
		Engine.StartLevel(0);
		Frames(3);
	}

	// Single player from the menu into the wild, past the fly-in, the opening dialog and the keyboard legend.
	protected static WolfWalker StartSinglePlayer()
	{
		OpenMenu();
		Run("click Single Player");
		Frames(2);
		return Play("Play Game");
	}

	// From the customizer, by its play button, into the wild as StartSinglePlayer.
	protected static WolfWalker Play(string button)
	{
		Run("click " + button);
		Frames(5);
		Run("press space");
		Frames(30);
		Run("click Begin");
		Frames(3);
		Run("click Close");
		Frames(3);
		return WolfWalker.singleton;
	}

	protected static Physiology Phys(Component c) { return (Physiology)c.GetComponent(typeof(Physiology)); }
	protected static Physiology Phys(GameObject g) { return (Physiology)g.GetComponent(typeof(Physiology)); }

	protected static string State(Component creature)
	{
		StateBase state = ((CreatureFSM)creature.GetComponent(typeof(CreatureFSM))).CurrentState();
		// A missing or destroyed state gives an empty name.
		return state ? state.StateName() : "";
	}

	// A creature made from its prefab as its flock makes it, at an offset from the wolf (who faces +z).
	protected static GameObject Spawn(GameObject prefab, WolfWalker wolf, float x, float z)
	{
		return (GameObject)UnityEngine.Object.Instantiate(prefab, wolf.transform.position + new Vector3(x, 0, z), Quaternion.identity);
	}

	// The mate, as courtship gives one: WolfWalker.SetMate with the chosen wolf, who then leaves.
	protected static MateFSM Mate(WolfWalker wolf, float x, float z)
	{
		GameObject chosen = Spawn(Prefabs.NPCWolf, wolf, x, z);
		wolf.SetMate(Phys(chosen));
		UnityEngine.Object.Destroy(chosen);
		// Destroy takes effect at the end of the frame, and these frames let it happen.
		Frames(2);
		return (MateFSM)wolf.mate.GetComponent(typeof(MateFSM));
	}
}
