// Stand-in for Unity's legacy networking: Network, its ids and messages, BitStream, the RPC attribute and the enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Network
	{
		public static bool isServer { get { return NetworkState.peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return NetworkState.peerType == NetworkPeerType.Client; } }
		public static NetworkPeerType peerType { get { return NetworkState.peerType; } }
		public static NetworkPlayer player { get { return NetworkState.player; } }
		public static NetworkPlayer[] connections { get { return NetworkState.connections.ToArray(); } }
		public static string incomingPassword { get { return NetworkState.incomingPassword; } set { NetworkState.incomingPassword = value ?? ""; } }
		public static bool useNat { get { return NetworkState.useNat; } set { NetworkState.useNat = value; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			if (isClient) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (isServer) return NetworkConnectionError.CreateSocketOrThreadFailure;
			NetworkState.maxConnections = connections;
			NetworkState.listenPort = listenPort;
			NetworkState.player = new NetworkPlayer(NetworkState.ServerIndex, listenPort);
			NetworkState.peerType = NetworkPeerType.Server;
			NetworkState.Broadcast("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return Connect(new string[] { IP }, remotePort, password); }
		public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password)
		{
			if (NetworkState.peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			NetworkConnectionError result = NetworkState.Connect(IPs, remotePort, password);
			if (result != NetworkConnectionError.NoError) NetworkState.Broadcast("OnFailedToConnect", result);
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect(int timeout)
		{
			if (NetworkState.peerType == NetworkPeerType.Disconnected) return;
			NetworkState.peerType = NetworkPeerType.Disconnected;
			NetworkState.connections.Clear();
			NetworkState.buffer.Clear();
			NetworkState.player = new NetworkPlayer(NetworkState.ServerIndex, 0);
			NetworkState.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		// A copy whose NetworkViews get fresh ids owned by this player before they wake; then OnNetworkInstantiate.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object copy;
			GameObject go;
			List<NetworkViewID> ids = new List<NetworkViewID>();
			using (Engine.Loading())
			{
				copy = Object.Instantiate(prefab, position, rotation);
				go = copy as GameObject ?? ((Component)copy).gameObject;
				foreach (NetworkView view in go.GetComponentsInChildren(typeof(NetworkView), true))
				{
					view.Assign(NetworkState.Allocate(false));
					ids.Add(view.viewID);
				}
			}
			NetworkMessageInfo info = new NetworkMessageInfo(player);
			if (ids.Count > 0)
				NetworkState.Send(new NetMessage("instantiate", ids[0], prefab.name, new object[] { position, rotation, group, ids.ToArray() }), RPCMode.OthersBuffered);
			go.SendMessage("OnNetworkInstantiate", info, SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		public static void Destroy(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (!go) return;
			NetworkView view = go.networkView;
			if (!view) { Debug.LogError("Couldn't destroy game object because no network view is attached to it."); return; }
			NetworkViewID id = view.viewID;
			NetworkState.buffer.RemoveAll(m => m.kind == "instantiate" && m.view == id);
			NetworkState.Send(new NetMessage("destroy", id, null, null), RPCMode.Others);
			Object.Destroy(go);
		}

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView view in NetworkState.Views())
				if (!view.viewID.scene && view.viewID.owner == playerID) Destroy(view.gameObject);
		}

		public static void RemoveRPCs(NetworkViewID viewID) { NetworkState.buffer.RemoveAll(m => m.kind == "rpc" && m.view == viewID); }
		public static void RemoveRPCs(NetworkPlayer playerID) { NetworkState.buffer.RemoveAll(m => m.kind == "rpc" && m.sender == playerID); }

		// Peers reach this process only through 127.0.0.1: no public address, but other processes here can connect.
		public static bool HavePublicAddress() { return false; }
		public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return ConnectionTesterStatus.PrivateIPHasNATPunchThrough; }
		public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.PrivateIPHasNATPunchThrough; }
	}

	// All the state of this peer, and the one place where calls for other peers leave it.
	static class NetworkState
	{
		public const string Loopback = "127.0.0.1";
		public const int ServerIndex = 0;
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		// Offline this process is its own authority: it owns the scene views and what it instantiates.
		public static NetworkPlayer player = new NetworkPlayer(ServerIndex, 0);
		public static readonly List<NetworkPlayer> connections = new List<NetworkPlayer>();
		public static readonly List<NetMessage> buffer = new List<NetMessage>();
		public static int maxConnections, listenPort;
		public static string incomingPassword = "";
		public static bool useNat;
		static int nextScene = 1, nextAllocated = 1;
		static readonly Dictionary<NetworkViewID, NetworkView> views = new Dictionary<NetworkViewID, NetworkView>();

		public static NetworkViewID Allocate(bool scene)
		{
			return scene ? new NetworkViewID(nextScene++, true, new NetworkPlayer(ServerIndex, 0)) : new NetworkViewID(nextAllocated++, false, player);
		}

		public static void Register(NetworkViewID old, NetworkView view)
		{
			NetworkView known;
			if (views.TryGetValue(old, out known) && ReferenceEquals(known, view)) views.Remove(old);
			views[view.viewID] = view;
		}

		public static NetworkView Find(NetworkViewID id)
		{
			NetworkView view;
			if (views.TryGetValue(id, out view) && view) return view;
			views.Remove(id);
			return null;
		}

		public static List<NetworkView> Views()
		{
			List<NetworkView> list = new List<NetworkView>();
			foreach (NetworkView view in views.Values) if (view) list.Add(view);
			return list;
		}

		// Whether a call sent with this mode runs on this peer too.
		public static bool ReachesSelf(RPCMode mode)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) return true;
			return mode == RPCMode.Server && (peerType == NetworkPeerType.Server || peerType == NetworkPeerType.Disconnected);
		}

		// Calls leave this peer here. There is no transport yet and so no connected peer to send to;
		// buffered calls are kept for peers that would join later (RemoveRPCs and Destroy prune them).
		public static void Send(NetMessage message, RPCMode mode)
		{
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) buffer.Add(message);
		}

		// Tries the addresses in turn; with no transport no server is reachable, so the attempt fails.
		public static NetworkConnectionError Connect(string[] hosts, int port, string password)
		{
			return NetworkConnectionError.ConnectionFailed;
		}

		// A network message goes to every active object in the scene.
		public static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
				go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A call other peers must see: an RPC, a Network.Instantiate (name = prefab) or a Network.Destroy.
	class NetMessage
	{
		public readonly string kind, name;
		public readonly NetworkViewID view;
		public readonly NetworkPlayer sender;
		public readonly object[] args;
		public NetMessage(string kind, NetworkViewID view, string name, object[] args)
		{
			this.kind = kind; this.view = view; this.name = name; this.args = args;
			sender = NetworkState.player;
		}
	}

	public struct NetworkPlayer
	{
		readonly int index;
		readonly int listenPort;
		internal NetworkPlayer(int index, int port) { this.index = index; listenPort = port; }
		public string ipAddress { get { return NetworkState.Loopback; } }
		public int port { get { return listenPort; } }
		public override string ToString() { return index.ToString(); }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
	}

	// An allocated id is numbered per owner; a scene id belongs to the server and is the same on every peer.
	public struct NetworkViewID
	{
		readonly int id;
		internal readonly bool scene;
		readonly NetworkPlayer owningPlayer;
		internal NetworkViewID(int id, bool scene, NetworkPlayer owner) { this.id = id; this.scene = scene; owningPlayer = owner; }
		public static NetworkViewID unassigned { get { return default(NetworkViewID); } }
		internal bool assigned { get { return id != 0; } }
		public NetworkPlayer owner { get { return owningPlayer; } }
		public bool isMine { get { return assigned && owningPlayer == NetworkState.player; } }
		public override string ToString() { return !assigned ? "Unassigned" : (scene ? "SceneID: " : "AllocatedID: ") + id; }
		public override bool Equals(object o) { return o is NetworkViewID && this == (NetworkViewID)o; }
		public override int GetHashCode() { return id * 31 + owningPlayer.GetHashCode() + (scene ? 1 << 30 : 0); }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.scene == b.scene && a.owningPlayer == b.owningPlayer; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
	}

	public struct NetworkMessageInfo
	{
		readonly NetworkPlayer from;
		readonly double time;
		internal NetworkMessageInfo(NetworkPlayer sender) { from = sender; time = Time.time; }
		public NetworkPlayer sender { get { return from; } }
		public double timestamp { get { return time; } }
	}

	// The values of one OnSerializeNetworkView, written in order by the owner and read back in order by the others.
	public class BitStream
	{
		readonly List<object> values;
		readonly bool writing;
		int next;
		internal BitStream(bool writing, List<object> values) { this.writing = writing; this.values = values; }
		public bool isWriting { get { return writing; } }
		public bool isReading { get { return !writing; } }
		public void Serialize(ref bool value) { Pass(ref value); }
		public void Serialize(ref float value) { Pass(ref value); }
		public void Serialize(ref float value, float maxDelta) { Pass(ref value); }
		void Pass<T>(ref T value)
		{
			if (writing) values.Add(value);
			else if (next < values.Count) value = (T)values[next++];
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError
	{
		NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, InvalidPassword = 23,
		AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2
	}
	public enum ConnectionTesterStatus
	{
		Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchThrough = 1,
		PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4
	}
}
