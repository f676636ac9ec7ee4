// Stand-in for UnityScript's dynamic Array (UnityScript.Lang.Array).
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array() { }
		public Array(params object[] items) { foreach (object o in items) List.Add(o); }
		public Array(IEnumerable items) { foreach (object o in items) List.Add(o); }

		public int length { get { return Count; } }
		public object this[int index] { get { return List[index]; } set { List[index] = value; } }
		public void Add(object value) { List.Add(value); }
		public object Pop() { object o = List[Count - 1]; List.RemoveAt(Count - 1); return o; }
		public object Shift() { object o = List[0]; List.RemoveAt(0); return o; }
		public int Unshift(object value) { List.Insert(0, value); return Count; }
		public void Remove(object value) { List.Remove(value); }
		public object[] ToBuiltin(System.Type type)
		{
			// A value type such as int makes this cast to object[] throw, where UnityScript's
			// ToBuiltin returns an array of that type.
			object[] a = (object[])System.Array.CreateInstance(type, Count);
			List.CopyTo(a, 0);
			return a;
		}
		public override string ToString() { return string.Join(",", ToBuiltin(typeof(object))); }
	}
}
