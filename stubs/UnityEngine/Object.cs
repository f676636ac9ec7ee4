// Stand-in for UnityEngine.Object: name, identity, the "destroyed is null" rule, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps Unity's rule that a null or destroyed Object tests false and equals null, and makes
	/// Instantiate copies by reflection over public and [SerializeField] fields, remapping
	/// references that point inside the copied hierarchy.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		static int nextId = 1;
		readonly int id = nextId++;

		/// <summary>
		/// Reading the name of a destroyed object still returns it here, where Unity throws.
		/// </summary>
		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }
		/// <summary>
		/// Gives the short type name, e.g. "Cube (GameObject)", where Unity gives the
		/// namespace-qualified one, "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && !this); }
		public override int GetHashCode() { return id; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aLive = a, bLive = b;
			if (!aLive || !bLive) return !aLive && !bLive;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && c) found.Add(c);
			}
			return Typed<Object>(found, type);
		}

		// Unity hands back arrays of the requested type, so the game may cast them, e.g. (CreatureFSM[]).
		internal static T[] Typed<T>(List<T> items, Type type)
		{
			T[] a = (T[])System.Array.CreateInstance(typeof(T).IsAssignableFrom(type) ? type : typeof(T), items.Count);
			items.CopyTo(a);
			return a;
		}
	}

	// Copies a GameObject hierarchy, its components and their serialized fields, remapping references inside the copy.
	static class Cloner
	{
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcRoot == null)
			{
				Object copy = (Object)MemberwiseCopy(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(srcRoot, null, map);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			List<GameObject> made = new List<GameObject>();
			foreach (Object o in map.Values) if (o is GameObject) made.Add((GameObject)o);
			Engine.Created(made);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, true);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeFlag = src.activeFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, s = src.transform;
			if (parent != null) t.SetParentRaw(parent);
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in s.children.ToArray()) CopyTree(child.gameObject, t, map);
			return go;
		}

		static object MemberwiseCopy(object o)
		{
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
				}
		}

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour) ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
			if (src is IEngineCopied) ((IEngineCopied)src).CopyTo(dst, map);
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			Type t = v.GetType();
			if (t.IsArray)
			{
				System.Array a = (System.Array)v, b = System.Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
				foreach (object e in a) b.Add(CopyValue(e, map));
				return b;
			}
			if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = MemberwiseCopy(v);
				// Only the public fields of a nested serializable class are copied again; its
				// private [SerializeField] fields keep the values from the memberwise copy,
				// reference types still shared with the original, whereas Unity deep-copies those
				// too.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
					f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
	}

	// Built-in components whose state is not in public fields copy it themselves on Instantiate.
	interface IEngineCopied
	{
		void CopyTo(Object copy, Dictionary<Object, Object> map);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) { type = t; } }
	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}
