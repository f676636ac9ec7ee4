// Stand-in for UnityEngine.Input: keys, virtual buttons and axes held by the host for a number of frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<string, int> held = new Dictionary<string, int>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly Dictionary<string, float> axisValue = new Dictionary<string, float>();
		static readonly Dictionary<string, int> axisFrames = new Dictionary<string, int>();
		static Vector3 mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		static string typed = "";
		static int backspaces;					// a held backspace repeats into text fields (the OS's key repeat: ResetInputAxes keeps it)

		// Host side: hold a key or virtual button (by name, any case) for some frames.
		public static void Press(string name, int frames)
		{
			name = name.ToLowerInvariant();
			if (!held.ContainsKey(name)) down.Add(name);
			held[name] = Math.Max(1, frames);
			if (name == "backspace") { typed += '\b'; backspaces = Math.Max(1, frames) - 1; }
		}
		public static void SetAxis(string name, float value, int frames)
		{
			axisValue[name] = value;
			axisFrames[name] = Math.Max(1, frames);
		}
		// Host side: let go of a key, button or axis held until released.
		public static void Release(string name)
		{
			held.Remove(name.ToLowerInvariant());
			axisValue.Remove(name);
			axisFrames.Remove(name);
		}
		public static void MoveMouse(float dx, float dy)
		{
			SetAxis("Mouse X", dx, 1);
			SetAxis("Mouse Y", dy, 1);
			mouse = new Vector3(Mathf.Clamp(mouse.x + dx, 0, Screen.width), Mathf.Clamp(mouse.y + dy, 0, Screen.height), 0);
		}
		// One typed character: its key goes down for a frame, and it is the frame's input string.
		public static void Type(char c)
		{
			typed += c;
			Press(c == ' ' ? "space" : c == '\n' ? "return" : c.ToString(), 1);
		}

		internal static void EndFrame()
		{
			down.Clear();
			typed = "";
			foreach (string k in new List<string>(held.Keys))
				if (--held[k] <= 0) held.Remove(k);
			if (backspaces > 0) { typed = "\b"; backspaces--; }		// held, it repeats: a character a frame, as typing
			foreach (string k in new List<string>(axisFrames.Keys))
				if (--axisFrames[k] <= 0) { axisFrames.Remove(k); axisValue.Remove(k); }
		}

		internal static void Reset()
		{
			held.Clear(); down.Clear(); axisValue.Clear(); axisFrames.Clear(); typed = ""; backspaces = 0;
			mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}

		static string Key(string name) { return name.ToLowerInvariant(); }
		static string Key(KeyCode code) { return KeyNames.Of(code); }

		public static bool GetKey(string name) { return held.ContainsKey(Key(name)); }
		public static bool GetKey(KeyCode key) { return held.ContainsKey(Key(key)); }
		public static bool GetKeyDown(string name) { return down.Contains(Key(name)); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(Key(key)); }
		public static bool GetButtonDown(string name) { return down.Contains(Key(name)); }
		public static bool GetMouseButton(int button) { return held.ContainsKey("mouse " + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
		public static string inputString { get { return typed; } }
		public static Vector3 mousePosition { get { return mouse; } }

		// "Vertical" and "Horizontal" also come from the arrow and WASD keys.
		public static float GetAxis(string name)
		{
			float v;
			if (axisValue.TryGetValue(name, out v)) return v;
			if (name == "Vertical") return Keys("up", "w") - Keys("down", "s");
			if (name == "Horizontal") return Keys("right", "d") - Keys("left", "a");
			return 0;
		}
		static float Keys(string a, string b) { return held.ContainsKey(a) || held.ContainsKey(b) ? 1 : 0; }

		public static void ResetInputAxes()
		{
			held.Clear();
			axisValue.Clear();
			axisFrames.Clear();
		}
	}
}
