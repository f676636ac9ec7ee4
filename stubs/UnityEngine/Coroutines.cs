// Stand-in for Unity's coroutine scheduler and Invoke timers, run by the player loop after Update.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingOn;
		internal bool done;
		internal int frameStarted;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		internal float until = -1;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName, frameStarted = Time.frameCount };
			if (routine == null) { co.done = true; return co; }
			running.Add(co);
			Advance(co);
			return co;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitingOn;
			if (w is WaitForSeconds) return Time.time >= ((WaitForSeconds)w).until;
			if (w is Coroutine) return ((Coroutine)w).done;
			// Null, WaitForFixedUpdate, WaitForEndOfFrame and any other yielded value all resume
			// in the next frame's coroutine pass after Update, unlike Unity, which resumes
			// WaitForFixedUpdate after the next physics step and WaitForEndOfFrame at the end of
			// the current frame.
			return co.frameStarted < Time.frameCount;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (System.Exception e)
			{
				Engine.ReportException(e, "coroutine of " + co.owner.GetType().Name);
				more = false;
			}
			if (!more) { Finish(co); return; }
			object w = co.routine.Current;
			if (w is WaitForSeconds) ((WaitForSeconds)w).until = Time.time + ((WaitForSeconds)w).seconds;
			if (w is IEnumerator) w = Start(co.owner, (IEnumerator)w, null);
			co.waitingOn = w;
			co.frameStarted = Time.frameCount;
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
		}

		internal static void Run()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeFlag) { Finish(co); continue; }
				if (Ready(co)) Advance(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in running.ToArray())
				if (co.owner == owner && (methodName == null || co.methodName == methodName)) Finish(co);
		}

		internal static void StopObject(GameObject go)
		{
			foreach (Coroutine co in running.ToArray()) if (co.owner && co.owner.gameObject == go) Finish(co);
		}

		internal static void Clear() { running.Clear(); }
	}

	static class Invokes
	{
		class Timer { public MonoBehaviour owner; public string method; public float at; public float repeat; }
		static readonly List<Timer> timers = new List<Timer>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => t.owner == owner && (method == null || t.method == method));
		}

		internal static void Run()
		{
			foreach (Timer t in timers.ToArray())
			{
				if (!timers.Contains(t)) continue;
				if (!t.owner) { timers.Remove(t); continue; }
				if (t.at > Time.time || !t.owner.gameObject.activeFlag) continue;
				if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
				Messages.CallOn(t.owner, t.method, null, false);
			}
		}

		internal static void Clear() { timers.Clear(); }
	}
}
