// Stand-in for UnityEngine.NetworkView: the object's view id, ownership, and RPCs run on the object's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
		static readonly Dictionary<string, MethodInfo> rpcs = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<Type, MethodInfo> serializers = new Dictionary<Type, MethodInfo>();
		NetworkViewID id;

		// A view made outside a prefab and outside Network.Instantiate is a scene view. Its id is given here, in the order
		// views are made, so a level built the same way gives the same ids on every peer.
		internal NetworkView()
		{
			if (Engine.buildingAssets == 0 && !NetworkState.instantiating) Assign(NetworkState.Allocate(true));
		}

		/// <summary>
		/// Read-only in this stub, whereas Unity's NetworkView.viewID can also be assigned, for
		/// example with an id from Network.AllocateViewID; here only Assign sets it.
		/// </summary>
		public NetworkViewID viewID { get { return id; } }
		public bool isMine { get { return id.isMine; } }

		internal void Assign(NetworkViewID newID)
		{
			id = newID;
			NetworkState.Register(this);
		}

		public static NetworkView Find(NetworkViewID viewID)
		{
			NetworkView view = NetworkState.Find(viewID);
			if (view == null) Debug.LogError("View ID " + viewID + " not found during lookup. Strange behaviour may occur");
			return view;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			args = args ?? new object[0];
			NetworkState.Send(new NetMessage("rpc", viewID, name, args), mode);
			if (NetworkState.ReachesSelf(mode)) Receive(name, args, new NetworkMessageInfo(Network.player));
		}

		// Runs an RPC on every script of this object that has a method so named marked [RPC].
		internal void Receive(string name, object[] args, NetworkMessageInfo info)
		{
			bool found = false;
			foreach (Component c in gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = FindRPC(c.GetType(), name);
				if (m == null) continue;
				found = true;
				ParameterInfo[] ps = m.GetParameters();
				bool wantsInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
				if (ps.Length != args.Length && !wantsInfo)
				{
					Debug.LogError("RPC '" + name + "' on " + gameObject.name + " takes " + ps.Length + " parameters, called with " + args.Length);
					continue;
				}
				object[] call = new object[ps.Length];
				for (int i = 0; i < args.Length; i++) call[i] = Messages.Convert(args[i], ps[i].ParameterType);
				if (wantsInfo) call[ps.Length - 1] = info;
				try
				{
					IEnumerator routine = m.Invoke(c, call) as IEnumerator;
					if (routine != null) ((MonoBehaviour)c).StartCoroutine(routine);
				}
				catch (Exception e)
				{
					Engine.ReportException(e, c.GetType().Name + "." + name);
				}
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
		}

		// The view's state as the owner sends it: the transform, the rigidbody's velocity, then what each script with
		// OnSerializeNetworkView writes.
		internal object[] WriteState(NetworkMessageInfo info)
		{
			Rigidbody body = rigidbody;
			// Unity synchronizes only the component named by the view's observed property, while
			// this stub always sends local position, rotation and velocity, followed by the values
			// of each live script that has OnSerializeNetworkView.
			List<object> state = new List<object> { transform.localPosition, transform.localRotation, body ? body.velocity : Vector3.zero };
			foreach (Component c in Serializers())
			{
				List<object> values = new List<object>();
				Serialize(c, new BitStream(true, values), info);
				state.Add(values.ToArray());
			}
			return state.ToArray();
		}

		internal void ReadState(object[] state, NetworkMessageInfo info)
		{
			transform.localPosition = (Vector3)state[0];
			transform.localRotation = (Quaternion)state[1];
			Rigidbody body = rigidbody;
			if (body) body.velocity = (Vector3)state[2];
			int next = 3;
			foreach (Component c in Serializers())
			{
				object[] values = next < state.Length ? (object[])state[next++] : null;
				if (values != null && values.Length > 0) Serialize(c, new BitStream(false, new List<object>(values)), info);
			}
		}

		List<Component> Serializers()
		{
			List<Component> list = new List<Component>();
			foreach (Component c in gameObject.components)
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m;
				if (!serializers.TryGetValue(c.GetType(), out m))
					serializers[c.GetType()] = m = c.GetType().GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(BitStream), typeof(NetworkMessageInfo) }, null);
				if (m != null) list.Add(c);
			}
			return list;
		}

		static void Serialize(Component c, BitStream stream, NetworkMessageInfo info)
		{
			try { serializers[c.GetType()].Invoke(c, new object[] { stream, info }); }
			catch (Exception e) { Engine.ReportException(e, c.GetType().Name + ".OnSerializeNetworkView"); }
		}

		static MethodInfo FindRPC(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo found;
			if (rpcs.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.IsDefined(typeof(RPC), true)) { found = m; break; }
			return rpcs[key] = found;
		}
	}
}
