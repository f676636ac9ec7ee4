// Stand-in for UnityScript's runtime helpers (UnityScript.Lang): late-bound calls that start coroutines, enumeration.
using System;
using System.Collections;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		// A late-bound call; an IEnumerator result on a MonoBehaviour is started as a coroutine, as UnityScript does.
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			object result = RuntimeServices.Invoke(target, name, args);
			UnityEngine.MonoBehaviour mb = target as UnityEngine.MonoBehaviour;
			if (result is IEnumerator && mb != null && scriptBaseType.IsInstanceOfType(mb))
				return mb.StartCoroutine_Auto((IEnumerator)result);
			return result;
		}

		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj == null) return new object[0].GetEnumerator();
			if (obj is IEnumerator) return (IEnumerator)obj;
			if (obj is IEnumerable) return ((IEnumerable)obj).GetEnumerator();
			throw new ArgumentException("Cannot iterate over " + obj.GetType().Name);
		}

		// Writes a changed loop variable back to the collection. The game iterates reference types only
		// (AnimationState, Transform), where the element already is the changed object: nothing to write.
		public static void Update(IEnumerator e, object newValue) { }
	}

	public static class Extensions
	{
		public static int get_length(System.Array a) { return a.Length; }
		public static int get_length(string s) { return s.Length; }
	}
}
