// The start: what Unity's player does for the game. Builds the levels, runs frames, passes on typed input, shows the screen.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Levels.Install();
		Engine.StartLevel(0);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			if (!Run(line)) break;
	}

	// Runs one command line; false on quit.
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "frames": Frames(words.Length > 1 ? int.Parse(words[1]) : 1); break;
			case "wait":
				for (float s = Float(words[1]); s > 0 && !Engine.QuitRequested; s -= Engine.FrameTime)
				{
					Engine.Step();
					Thread.Sleep((int)(Engine.FrameTime * 1000));
				}
				break;
			case "hold":											// until released, while other commands run
				if (Valued(words)) Input.SetAxis(Name(words, 1), Float(words[words.Length - 1]), int.MaxValue);
				else Input.Press(Name(words, 0), int.MaxValue);
				break;
			case "release": Input.Release(Name(words, 0)); break;
			case "press":
				bool timed = Valued(words);
				int pressed = timed ? int.Parse(words[words.Length - 1]) : 1;
				Input.Press(Name(words, timed ? 1 : 0), pressed);
				Frames(pressed);
				break;
			case "axis":
				bool counted = words.Length > 3 && Number(words[words.Length - 2]);
				int held = counted ? int.Parse(words[words.Length - 1]) : 1;
				Input.SetAxis(Name(words, counted ? 2 : 1), Float(words[words.Length - (counted ? 2 : 1)]), held);
				Frames(held);
				break;
			case "mouse": Input.MoveMouse(Float(words[1]), Float(words[2])); Frames(1); break;
			case "type": foreach (char c in rest) { Input.Type(c); Frames(1); } break;
			case "click": GUI.Click(rest); Frames(1); break;
			case "slide": GUI.Slide(int.Parse(words[1]), Float(words[2])); Frames(1); break;
			case "screen": Console.WriteLine(Engine.ScreenText()); break;
			case "quit": return false;
			default: Console.WriteLine("Unknown command: " + words[0]); break;
		}
		return !Engine.QuitRequested;
	}

	// A key, button or axis name may have spaces ("Always Run", "Mouse X"): the words between the command and its numbers.
	static string Name(string[] words, int numbers) { return string.Join(" ", words, 1, words.Length - 1 - numbers); }
	// The last word is a number, but not that of a mouse button ("mouse 0").
	static bool Valued(string[] words) { return words.Length > 2 && Number(words[words.Length - 1]) && !(words.Length == 3 && words[1] == "mouse"); }
	static bool Number(string word) { float f; return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f); }
	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Step();
	}
}
