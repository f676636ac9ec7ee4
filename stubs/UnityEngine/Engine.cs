// The stand-in's player loop: what Unity's player does each frame, the scene's objects, object lifecycles and levels.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public const float FrameTime = 1f / 30f;
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<Component> pendingAwake;
		internal static int buildingAssets;
		static int pendingLevel = -1;
		static float fixedAccumulator;

		// The host's level builder: builds level n into the scene.
		public static Action<int> LevelBuilder;
		public static bool QuitRequested;
		public static int ErrorCount;

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in scene.ToArray()) if (!go.destroyed) yield return go;
		}

		// Objects made inside this scope are assets (prefabs): never in the scene, never running.
		public static IDisposable Assets() { buildingAssets++; return new Scope(() => buildingAssets--); }

		// Objects made inside this scope get Awake/OnEnable once the scope ends, as when a scene loads.
		public static IDisposable Loading()
		{
			bool outer = pendingAwake == null;
			if (outer) pendingAwake = new List<Component>();
			return new Scope(() => { if (outer) { List<Component> list = pendingAwake; pendingAwake = null; foreach (Component c in list) Wake(c); } });
		}

		class Scope : IDisposable
		{
			Action end;
			public Scope(Action end) { this.end = end; }
			public void Dispose() { if (end != null) end(); end = null; }
		}

		public static void Reset()
		{
			foreach (GameObject go in scene) MarkDestroyed(go);
			scene.Clear();
			destroyQueue.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			pendingLevel = -1;
			fixedAccumulator = 0;
			QuitRequested = false;
			ErrorCount = 0;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			MouseEvents.Reset();
			QualitySettings.currentLevel = QualityLevel.Good;
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
			Screen.lockCursor = false;
			NetworkState.Reset();
			Application.loadedLevel = -1;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType("UnityEngine." + name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static void Created(List<GameObject> made)
		{
			List<Component> wake = new List<Component>();
			foreach (GameObject go in made)
			{
				if (go.isAsset) continue;
				scene.Add(go);
				wake.AddRange(go.components);
			}
			foreach (Component c in wake) ComponentAdded(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.go.isAsset) return;
			if (pendingAwake != null) pendingAwake.Add(c);
			else Wake(c);
		}

		static bool Live(Component c) { return !c.destroyed && c.go != null && !c.go.destroyed && !c.go.isAsset && c.go.activeFlag; }
		static bool Running(Component c) { return Live(c) && (!(c is Behaviour) || ((Behaviour)c).enabledFlag); }

		static void Wake(Component c)
		{
			if (!Live(c) || c.awoken) return;
			c.awoken = true;
			Messages.Lifecycle(c, "Awake");
			if (Running(c) && !c.enabledCalled) { c.enabledCalled = true; Messages.Lifecycle(c, "OnEnable"); }
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (go.isAsset || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
			{
				if (go.activeFlag) { if (pendingAwake != null && !c.awoken) continue; Wake(c); EnabledChanged(c); }
				else EnabledChanged(c);
			}
			if (!go.activeFlag) Coroutines.StopObject(go);
		}

		internal static void EnabledChanged(Component c)
		{
			if (!c.awoken) { if (Live(c) && pendingAwake == null) Wake(c); return; }
			bool run = Running(c);
			if (run && !c.enabledCalled) { c.enabledCalled = true; Messages.Lifecycle(c, "OnEnable"); }
			else if (!run && c.enabledCalled) { c.enabledCalled = false; Messages.Lifecycle(c, "OnDisable"); }
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.SetParentRaw(null);
				MarkDestroyed(go);
				scene.Remove(go);
			}
			else if (obj is Component) DestroyComponent((Component)obj);
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.enabledCalled) { c.enabledCalled = false; Messages.Lifecycle(c, "OnDisable"); }
			if (c.awoken) Messages.Lifecycle(c, "OnDestroy");
			c.destroyed = true;
			if (!(c is Transform)) c.go.components.Remove(c);
			if (c is MonoBehaviour) { Coroutines.Stop((MonoBehaviour)c, null); Invokes.Cancel((MonoBehaviour)c, null); }
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}

		internal static void RequestLevel(int level) { pendingLevel = level; }

		// The program's first level: built as the player opens it, without OnLevelWasLoaded (as Unity).
		public static void StartLevel(int level) { LoadLevelNow(level, false); }

		// Builds a level now: everything not kept by DontDestroyOnLoad goes, the host builds level n, then OnLevelWasLoaded.
		public static void LoadLevelNow(int level) { LoadLevelNow(level, true); }
		static void LoadLevelNow(int level, bool notify)
		{
			pendingLevel = -1;
			foreach (GameObject go in scene.ToArray())
				if (!go.transform.root.gameObject.keepOnLoad && !go.destroyed) DestroyNow(go);
			destroyQueue.RemoveAll(p => !p.Key);
			Application.loadedLevel = level;
			using (Loading())
			{
				if (LevelBuilder != null) LevelBuilder(level);
			}
			if (notify) foreach (GameObject go in SceneObjects())
				if (go.activeFlag) foreach (Component c in go.components.ToArray()) if (!c.destroyed) Messages.CallOn(c, "OnLevelWasLoaded", level, false);
		}

		static void EachRunning(string message)
		{
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && Running(c) && c.started) Messages.Lifecycle(c, message);
		}

		static void RunStarts()
		{
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && Running(c) && c.awoken && !c.started)
					{
						c.started = true;
						Messages.Lifecycle(c, "Start");
					}
		}

		// One frame of the player loop.
		public static void Step()
		{
			// Each frame advances game time by the fixed FrameTime of 1/30 s times timeScale,
			// unlike Unity's player, which uses the real time that has passed. With a
			// fixedDeltaTime of 0.02, the loop below runs FixedUpdate once on the first frame,
			// carrying 0.0133 forward, and twice on the second frame.
			float dt = FrameTime * Time.timeScale;
			Time.BeginFrame(dt);
			NetworkState.Pump();
			RunStarts();
			fixedAccumulator += dt;
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				EachRunning("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			RunStarts();
			MouseEvents.Send();
			EachRunning("Update");
			Invokes.Run();
			Coroutines.Run();
			EachRunning("LateUpdate");
			foreach (GameObject go in SceneObjects())
				if (go.activeFlag) foreach (Component c in go.components.ToArray()) if (Running(c)) c.Tick(dt);
			GUI.BeginFrame();
			EachRunning("OnGUI");
			GUI.EndFrame();
			Input.EndFrame();
			for (int i = 0; i < destroyQueue.Count; i++)
				if (destroyQueue[i].Value <= Time.time) { Object o = destroyQueue[i].Key; destroyQueue.RemoveAt(i--); DestroyNow(o); }
			if (pendingLevel >= 0) LoadLevelNow(pendingLevel);
		}

		internal static void ReportException(Exception e, string where)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			ErrorCount++;
			Debug.WriteLine(e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace);
		}
	}
}
