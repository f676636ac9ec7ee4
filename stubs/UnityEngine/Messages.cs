// Stand-in for Unity's message dispatch: methods found by name on components, public or not, with 0 or 1 parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Methods named so, most derived first, overrides counted once, taking 0 or 1 parameter.
		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return cache[key] = list.ToArray();
		}

		static MethodInfo Pick(MethodInfo[] methods, object arg)
		{
			MethodInfo best = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && arg != null && Fits(ps[0].ParameterType, arg)) return m;
				if (best == null || (arg == null && ps.Length == 0)) best = m;
			}
			return best;
		}

		static bool Fits(Type type, object arg)
		{
			return type.IsInstanceOfType(arg) || (arg is IConvertible && type.IsPrimitive);
		}

		internal static object Convert(object arg, Type type)
		{
			if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(arg)) return arg;
			if (type.IsEnum) return Enum.ToObject(type, arg);
			if (arg is IConvertible && type.IsPrimitive) return System.Convert.ChangeType(arg, type);
			return arg;
		}

		// Calls the method on this one component; an IEnumerator result starts a coroutine unless asked for.
		internal static object CallOn(Component c, string name, object arg, bool returnEnumerator)
		{
			MethodInfo m = Pick(Find(c.GetType(), name), arg);
			if (m == null) return null;
			return Invoke(c, m, arg, returnEnumerator);
		}

		static object Invoke(Component c, MethodInfo m, object arg, bool returnEnumerator)
		{
			ParameterInfo[] ps = m.GetParameters();
			object result;
			try
			{
				result = m.Invoke(c, ps.Length == 0 ? null : new object[] { Convert(arg, ps[0].ParameterType) });
			}
			catch (Exception e)
			{
				Engine.ReportException(e, c.GetType().Name + "." + m.Name);
				return null;
			}
			if (!returnEnumerator && result is IEnumerator && c is MonoBehaviour)
				Coroutines.Start((MonoBehaviour)c, (IEnumerator)result, null);
			return result;
		}

		internal static void Lifecycle(Component c, string name)
		{
			if (c is MonoBehaviour) CallOn(c, name, null, false);
		}

		static bool SendTo(GameObject go, string name, object arg)
		{
			if (!go || !go.activeFlag) return false;
			bool got = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Pick(Find(c.GetType(), name), arg);
				if (m == null) continue;
				got = true;
				Invoke(c, m, arg, false);
			}
			return got;
		}

		static void NoReceiver(GameObject go, string name, SendMessageOptions options, bool got)
		{
			if (!got && options == SendMessageOptions.RequireReceiver && go)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		internal static void Send(GameObject go, string name, object arg, SendMessageOptions options)
		{
			NoReceiver(go, name, options, SendTo(go, name, arg));
		}

		internal static void Broadcast(GameObject go, string name, object arg, SendMessageOptions options)
		{
			NoReceiver(go, name, options, BroadcastTo(go, name, arg));
		}

		static bool BroadcastTo(GameObject go, string name, object arg)
		{
			if (!go.activeFlag) return false;
			bool got = SendTo(go, name, arg);
			foreach (Transform child in go.transform.children.ToArray()) got |= BroadcastTo(child.gameObject, name, arg);
			return got;
		}

		internal static void Upwards(GameObject go, string name, object arg, SendMessageOptions options)
		{
			bool got = false;
			for (Transform t = go.transform; t != null; t = t.parent) got |= SendTo(t.gameObject, name, arg);
			NoReceiver(go, name, options, got);
		}
	}
}
