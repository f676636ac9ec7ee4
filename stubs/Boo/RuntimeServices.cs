// Stand-in for the Boo runtime (Boo.Lang.Runtime.RuntimeServices) that decompiled UnityScript calls for late binding.
using System;
using System.Collections;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		static Type TypeOf(object target) { return target as Type ?? target.GetType(); }
		static object Instance(object target) { return target is Type ? null : target; }
		static void NotNull(object target, string name)
		{
			if (target == null) throw new NullReferenceException("Object reference not set to an instance of an object (" + name + ").");
		}

		public static object GetProperty(object target, string name)
		{
			NotNull(target, name);
			Type t = TypeOf(target);
			PropertyInfo p = t.GetProperty(name, Members);
			if (p != null) return p.GetValue(Instance(target), null);
			FieldInfo f = t.GetField(name, Members);
			if (f != null) return f.GetValue(Instance(target));
			throw new MissingMemberException(t.Name, name);
		}

		public static object SetProperty(object target, string name, object value)
		{
			NotNull(target, name);
			Type t = TypeOf(target);
			PropertyInfo p = t.GetProperty(name, Members);
			if (p != null) { p.SetValue(Instance(target), Coerce(value, p.PropertyType), null); return value; }
			FieldInfo f = t.GetField(name, Members);
			if (f != null) { f.SetValue(Instance(target), Coerce(value, f.FieldType)); return value; }
			throw new MissingMemberException(t.Name, name);
		}

		// Picks the overload by argument count, then by how well the arguments convert (int to float included).
		public static object Invoke(object target, string name, object[] args)
		{
			NotNull(target, name);
			// Unlike Boo's RuntimeServices, a target that implements IQuackFu gets no QuackInvoke
			// call in this stub; the method is always looked up by reflection on the target's
			// type.
			Type t = TypeOf(target);
			MethodInfo best = null;
			int bestScore = -1;
			foreach (MethodInfo m in t.GetMethods(Members))
			{
				if (m.Name != name || m.IsGenericMethodDefinition) continue;
				ParameterInfo[] ps = m.GetParameters();
				// Only overloads with exactly as many parameters as arguments are tried, so a
				// method with a params array never receives the arguments spread out, unlike Boo's
				// dispatcher, which matches such calls.
				if (ps.Length != args.Length) continue;
				int score = 0;
				for (int i = 0; i < ps.Length && score >= 0; i++)
				{
					Type pt = ps[i].ParameterType;
					if (args[i] == null) score += pt.IsValueType ? -1000 : 1;
					else if (pt.IsInstanceOfType(args[i])) score += 2;
					else if (CanCoerce(args[i], pt)) score += 1;
					else score = -1000;
				}
				if (score > bestScore) { best = m; bestScore = score; }
			}
			if (best == null) throw new MissingMethodException(t.Name, name);
			ParameterInfo[] bp = best.GetParameters();
			object[] converted = new object[args.Length];
			for (int i = 0; i < args.Length; i++) converted[i] = Coerce(args[i], bp[i].ParameterType);
			try { return best.Invoke(Instance(target), converted); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		static bool CanCoerce(object value, Type type)
		{
			if (type == typeof(object)) return true;
			if (value is IConvertible && (type.IsPrimitive || type.IsEnum || type == typeof(string))) return !(value is string) || type == typeof(string);
			return false;
		}

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (toType == typeof(object)) return value;
			if (toType.IsEnum) return Enum.ToObject(toType, value);
			if (value is IConvertible && (toType.IsPrimitive || toType == typeof(string))) return Convert.ChangeType(value, toType);
			MethodInfo cast = FindConversion(value.GetType(), toType) ?? FindConversion(toType, toType, value.GetType());
			if (cast != null) return cast.Invoke(null, new object[] { value });
			throw new InvalidCastException("Cannot convert " + value.GetType().Name + " to " + toType.Name);
		}

		static MethodInfo FindConversion(Type on, Type to) { return FindConversion(on, to, null); }
		static MethodInfo FindConversion(Type on, Type to, Type from)
		{
			foreach (MethodInfo m in on.GetMethods(BindingFlags.Public | BindingFlags.Static))
				if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to
					&& (from == null || m.GetParameters()[0].ParameterType.IsAssignableFrom(from)))
					return m;
			return null;
		}

		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool) return (bool)value;
			if (value is UnityEngine.Object) return (UnityEngine.Object)value;
			if (value is string) return ((string)value).Length > 0;
			if (value is IConvertible && value.GetType().IsPrimitive) return Convert.ToDouble(value) != 0;
			return true;
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs is UnityEngine.Object || rhs is UnityEngine.Object)
			{
				if (lhs != null && !(lhs is UnityEngine.Object) || rhs != null && !(rhs is UnityEngine.Object)) return false;
				return (UnityEngine.Object)lhs == (UnityEngine.Object)rhs;
			}
			if (lhs == null || rhs == null) return lhs == rhs;
			if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			return lhs.Equals(rhs);
		}

		static bool IsNumber(object o) { return o is IConvertible && o.GetType().IsPrimitive && !(o is bool) && !(o is char); }

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			if (operatorName == "op_Addition" && (lhs is string || rhs is string)) return op_Addition(lhs, rhs);
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				bool integral = !(lhs is float || lhs is double || rhs is float || rhs is double);
				double a = Convert.ToDouble(lhs), b = Convert.ToDouble(rhs), r;
				switch (operatorName)
				{
					case "op_Addition": r = a + b; break;
					case "op_Subtraction": r = a - b; break;
					case "op_Multiply": r = a * b; break;
					case "op_Division": r = integral ? Math.Truncate(a / b) : a / b; break;
					case "op_Modulus": r = a % b; break;
					case "op_LessThan": return a < b;
					case "op_GreaterThan": return a > b;
					case "op_LessThanOrEqual": return a <= b;
					case "op_GreaterThanOrEqual": return a >= b;
					default: throw new NotSupportedException(operatorName);
				}
				if (integral) return (int)r;
				return lhs is double || rhs is double ? (object)r : (float)r;
			}
			foreach (object side in new object[] { lhs, rhs })
				if (side != null)
					foreach (MethodInfo m in side.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
					{
						if (m.Name != operatorName) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 2 && Accepts(ps[0].ParameterType, lhs) && Accepts(ps[1].ParameterType, rhs))
							return m.Invoke(null, new object[] { Coerce(lhs, ps[0].ParameterType), Coerce(rhs, ps[1].ParameterType) });
					}
			throw new NotSupportedException(operatorName + " on " + (lhs == null ? "null" : lhs.GetType().Name) + " and " + (rhs == null ? "null" : rhs.GetType().Name));
		}

		static bool Accepts(Type type, object value) { return value == null ? !type.IsValueType : type.IsInstanceOfType(value) || CanCoerce(value, type); }

		public static string op_Addition(object lhs, object rhs) { return Convert.ToString(lhs) + Convert.ToString(rhs); }
		public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }

		// The default indexer (name empty) of an array or list, or a named indexed property.
		public static object GetSlice(object target, string name, object[] args)
		{
			NotNull(target, "slice");
			if (name == string.Empty && args.Length == 1)
			{
				if (target is Array) { Array a = (Array)target; return a.GetValue(NormalizeArrayIndex(a, Convert.ToInt32(args[0]))); }
				if (target is IList && IsNumber(args[0])) return ((IList)target)[Convert.ToInt32(args[0])];
				if (target is IDictionary) return ((IDictionary)target)[args[0]];
			}
			PropertyInfo p = TypeOf(target).GetProperty(name == string.Empty ? "Item" : name, Members);
			if (p == null) throw new MissingMemberException(TypeOf(target).Name, name);
			return p.GetValue(Instance(target), args);
		}

		public static int NormalizeArrayIndex(Array target, int index) { return index < 0 ? index + target.Length : index; }

		public static float UnboxSingle(object value) { return Convert.ToSingle(value); }
	}
}
