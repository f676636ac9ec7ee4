// Stand-in for UnityEngine.Time, Debug, Application, Screen and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		public static float time;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup;
		public static int frameCount;
		internal static bool inFixedStep;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			frameDelta = dt;
			time += dt;
			// Advances by Engine.FrameTime each frame rather than by wall-clock time, which is
			// what Unity's value measures.
			realtimeSinceStartup += Engine.FrameTime;
		}

		internal static void Reset()
		{
			time = 0; timeScale = 1; fixedDeltaTime = 0.02f; realtimeSinceStartup = 0; frameCount = 0; frameDelta = 0;
		}
	}

	public static class Debug
	{
		// Where log lines go; standard output unless the host or a test points it elsewhere.
		public static Action<string> Output = s => Console.WriteLine(s);
		internal static void WriteLine(string s) { Output(s); }
		public static void Log(object message) { WriteLine(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { WriteLine("Warning: " + message); }
		public static void LogError(object message) { Engine.ErrorCount++; WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void Break() { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, LinuxPlayer = 13 }

	public static class Application
	{
		public static int loadedLevel = -1;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
		/// <summary>
		/// Only logs the address, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool lockCursor;
		public static bool fullScreen;
	}

	public class TextAsset : Object
	{
		string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public static class Resources
	{
		// Prefabs and other assets the host registers by path.
		public static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
		// Text files that ship with the game, looked up by path under this folder.
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			Object o;
			if (Registered.TryGetValue(path, out o)) return o;
			string file = Path.Combine(Folder, path + ".txt");
			if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			if (o != null && type.IsInstanceOfType(o)) return o;
			// A missing clip or texture yields a blank new one here, where Unity returns null.
			if (type == typeof(AudioClip)) return new AudioClip { name = Path.GetFileName(path) };
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(4, 4) { name = Path.GetFileName(path) };
			return null;
		}
	}
}
