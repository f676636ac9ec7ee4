// Stand-in for Unity's legacy networking: Network, its ids and messages, BitStream, the RPC attribute and the enums.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine
{
	public static class Network
	{
		static ConnectionTesterStatus tested = ConnectionTesterStatus.Undetermined;

		public static bool isServer { get { return NetworkState.peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return NetworkState.peerType == NetworkPeerType.Client; } }
		public static NetworkPeerType peerType { get { return NetworkState.peerType; } }
		public static NetworkPlayer player { get { return NetworkState.player; } }
		public static NetworkPlayer[] connections { get { return NetworkState.connections.ToArray(); } }
		public static string incomingPassword { get { return NetworkState.incomingPassword; } set { NetworkState.incomingPassword = value ?? ""; } }
		public static bool useNat { get { return NetworkState.useNat; } set { NetworkState.useNat = value; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			if (peerType == NetworkPeerType.Client || peerType == NetworkPeerType.Connecting) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (isServer) return NetworkConnectionError.CreateSocketOrThreadFailure;
			return NetworkState.StartServer(connections, NetworkState.Port(listenPort));
		}

		// The answer (OnConnectedToServer or OnFailedToConnect) comes in a later frame.
		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return Connect(new string[] { IP }, remotePort, password); }
		public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password)
		{
			if (NetworkState.peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			NetworkState.Connect(IPs, NetworkState.Port(remotePort), password ?? "");
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect(int timeout) { NetworkState.Disconnect(); }

		// A copy whose NetworkViews get fresh ids owned by this player, made on every peer; then OnNetworkInstantiate.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			return NetworkState.Spawn(prefab, position, rotation, group, null, player);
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

		// Peers reach this process only through 127.0.0.1: no public address. When this machine can accept a connection on
		// loopback, a server can run and peers here connect to it (what punchthrough gives behind a NAT); otherwise none can.
		public static bool HavePublicAddress() { return false; }
		public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
		public static ConnectionTesterStatus TestConnection(bool forceTest)
		{
			if (forceTest || tested == ConnectionTesterStatus.Undetermined)
				tested = NetworkTransport.CanConnectLocally() ? ConnectionTesterStatus.PrivateIPHasNATPunchThrough : ConnectionTesterStatus.PrivateIPNoNATPunchthrough;
			return tested;
		}
		public static ConnectionTesterStatus TestConnectionNAT() { return TestConnection(true); }
	}

	// All the state of this peer, and the one place where calls for other peers leave it.
	// A server relays what a client sends to the other clients and keeps the buffered calls for clients that join later.
	static class NetworkState
	{
		public const string Loopback = "127.0.0.1";
		public const int ServerIndex = 0;
		const float SendRate = 15;
		// Seconds a connection attempt waits for the server's answer before it fails.
		const float ConnectTimeout = 10;
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		// Offline this process is its own authority: it owns the scene views and what it instantiates.
		public static NetworkPlayer player = new NetworkPlayer(ServerIndex, 0);
		public static readonly List<NetworkPlayer> connections = new List<NetworkPlayer>();
		public static readonly List<NetMessage> buffer = new List<NetMessage>();
		public static int maxConnections, listenPort;
		public static string incomingPassword = "";
		public static bool useNat, instantiating;
		// The server's connections (welcomed or not yet), or the client's one to its server; links of an older session are dropped.
		static readonly List<Link> clients = new List<Link>();
		static Link server;
		static int session, nextPlayer = 1, sceneLevel = int.MinValue, nextScene = 1, nextAllocated = 1, connectFrame;
		static float nextSend, connectDeadline;
		static readonly List<NetworkView> views = new List<NetworkView>();
		static readonly Dictionary<NetworkView, byte[]> sentStates = new Dictionary<NetworkView, byte[]>();

		static NetworkState() { AppDomain.CurrentDomain.ProcessExit += (s, e) => { SayBye(); Drop(); }; }

		// The game's port, unless WOLF_NET_PORT names another (so that test runs don't clash).
		public static int Port(int given)
		{
			int port;
			return int.TryParse(Environment.GetEnvironmentVariable("WOLF_NET_PORT"), out port) && port > 0 && port < 65536 ? port : given;
		}

		public static void Reset()
		{
			Drop();
			NetworkTransport.Clear();
			MasterServer.UnregisterHost();
			views.Clear();
			incomingPassword = "";
			useNat = false;
			maxConnections = listenPort = 0;
			sceneLevel = int.MinValue;
			nextAllocated = 1;
			nextSend = 0;
		}

		// Scene ids are numbered per level in creation order; allocated ids are numbered per owner, whose index they carry.
		public static NetworkViewID Allocate(bool scene)
		{
			if (!scene) return new NetworkViewID(nextAllocated++, false, player);
			if (Application.loadedLevel != sceneLevel) { sceneLevel = Application.loadedLevel; nextScene = 1; }
			return new NetworkViewID((sceneLevel + 1) * 100000 + nextScene++, true, new NetworkPlayer(ServerIndex, 0));
		}

		public static void Register(NetworkView view) { if (!views.Contains(view)) views.Add(view); }

		// The first live view with this id (a duplicate made later, e.g. a menu's copy about to go, does not hide it).
		public static NetworkView Find(NetworkViewID id)
		{
			foreach (NetworkView view in Views()) if (view.viewID == id) return view;
			return null;
		}

		public static List<NetworkView> Views()
		{
			views.RemoveAll(v => !v);
			return new List<NetworkView>(views);
		}

		// Whether a call sent with this mode runs on this peer too.
		public static bool ReachesSelf(RPCMode mode)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) return true;
			return mode == RPCMode.Server && (peerType == NetworkPeerType.Server || peerType == NetworkPeerType.Disconnected);
		}

		static bool Buffered(RPCMode mode) { return mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered; }

		// Calls leave this peer here: a client's go to the server, a server's to every client (and buffered ones are kept).
		public static void Send(NetMessage message, RPCMode mode)
		{
			message.mode = mode;
			byte[] data;
			if (peerType != NetworkPeerType.Client && peerType != NetworkPeerType.Server) return;
			try { data = message.Encode(); }
			catch (ArgumentException e) { Debug.LogError(message.name + ": " + e.Message); return; }
			if (peerType == NetworkPeerType.Client) { server.Send(data); return; }
			if (Buffered(mode)) buffer.Add(message);
			if (mode != RPCMode.Server) foreach (Link c in clients) if (c.welcomed) c.Send(data);
		}

		// Makes the copy on this peer: with ids == null it is this peer's own (new ids, and the others are told), else a peer's.
		public static Object Spawn(Object prefab, Vector3 position, Quaternion rotation, int group, NetworkViewID[] ids, NetworkPlayer sender)
		{
			Object copy;
			GameObject go;
			using (Engine.Loading())
			{
				instantiating = true;
				try { copy = Object.Instantiate(prefab, position, rotation); }
				finally { instantiating = false; }
				go = copy as GameObject ?? ((Component)copy).gameObject;
				Component[] own = go.GetComponentsInChildren(typeof(NetworkView), true);
				if (ids == null)
				{
					ids = new NetworkViewID[own.Length];
					object[] args = new object[3 + ids.Length];
					args[0] = position; args[1] = rotation; args[2] = group;
					for (int i = 0; i < ids.Length; i++) args[3 + i] = ids[i] = Allocate(false);
					if (ids.Length > 0) Send(new NetMessage("instantiate", ids[0], prefab.name, args), RPCMode.OthersBuffered);
				}
				if (ids.Length != own.Length) Debug.LogError("Network.Instantiate of " + prefab.name + ": " + ids.Length + " view ids for " + own.Length + " network views");
				for (int i = 0; i < own.Length && i < ids.Length; i++) ((NetworkView)own[i]).Assign(ids[i]);
			}
			go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(sender), SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		public static NetworkConnectionError StartServer(int connections, int port)
		{
			Drop();
			try { NetworkTransport.Listen(port, session); }
			catch (Exception e)
			{
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use? (" + Loopback + ":" + port + ": " + e.Message + ")");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			maxConnections = connections;
			listenPort = port;
			player = new NetworkPlayer(ServerIndex, port);
			peerType = NetworkPeerType.Server;
			NetworkTransport.Later(() => Broadcast("OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		// Only this machine is reachable: any address but loopback fails as a host that does not answer.
		public static void Connect(string[] hosts, int port, string password)
		{
			Drop();
			peerType = NetworkPeerType.Connecting;
			connectFrame = Time.frameCount;
			connectDeadline = Time.realtimeSinceStartup + ConnectTimeout;
			int attempt = session;
			IPAddress address;
			bool local = Array.Exists(hosts ?? new string[0], h => h == "localhost" || (IPAddress.TryParse(h, out address) && IPAddress.IsLoopback(address)));
			if (!local) { NetworkTransport.Later(() => ConnectFailed(attempt)); return; }
			NetworkTransport.Connect(port, attempt, new NetMessage("hello", default(NetworkViewID), password, null).Encode());
		}

		public static void Disconnect()
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			bool connected = peerType != NetworkPeerType.Connecting;
			SayBye();
			Drop();
			if (connected) NetworkTransport.Later(() => Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
		}

		static void SayBye()
		{
			byte[] bye = new NetMessage("bye", default(NetworkViewID), null, null).Encode();
			if (server != null) server.Send(bye);
			foreach (Link c in clients) if (c.welcomed) c.Send(bye);
		}

		// Back to offline: every connection closed and what belonged to the session forgotten.
		static void Drop()
		{
			session++;
			NetworkTransport.StopListening();
			if (server != null) server.Close();
			foreach (Link c in clients) c.Close();
			server = null;
			clients.Clear();
			connections.Clear();
			buffer.Clear();
			sentStates.Clear();
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer(ServerIndex, 0);
			nextPlayer = 1;
		}

		// Run on the main thread by the pump, for what the sockets reported.
		public static void Accepted(Link link)
		{
			if (link.session != session || peerType != NetworkPeerType.Server) link.Close();
			else clients.Add(link);
		}

		public static void Opened(Link link)
		{
			if (link.session != session || peerType != NetworkPeerType.Connecting) link.Close();
			else server = link;
		}

		public static void ConnectFailed(int attempt)
		{
			if (attempt != session || peerType != NetworkPeerType.Connecting) return;
			Drop();
			Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		}

		// One message from a link (null: the link ended).
		public static void Received(Link link, byte[] data)
		{
			if (link.session != session) { link.Close(); return; }
			if (data == null) { Lost(link); return; }
			NetMessage m;
			try { m = NetMessage.Decode(data); }
			catch (Exception e) { Debug.LogError("Bad network message: " + e.Message); link.Close(); return; }
			if (peerType == NetworkPeerType.Server) FromClient(link, m, data);
			else if (link == server) FromServer(m);
		}

		static void Lost(Link link)
		{
			link.Close();
			if (peerType == NetworkPeerType.Server)
			{
				if (clients.Remove(link) && link.welcomed)
				{
					connections.Remove(link.player);
					Broadcast("OnPlayerDisconnected", link.player);
				}
			}
			else if (link == server)
			{
				bool connecting = peerType == NetworkPeerType.Connecting;
				Drop();
				if (connecting) Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				else Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
			}
		}

		static void FromClient(Link link, NetMessage m, byte[] data)
		{
			if (m.kind == "hello") { Hello(link, m.name); return; }
			if (!link.welcomed || !clients.Contains(link)) return;
			if (m.kind == "bye") { Lost(link); return; }
			if (m.kind == "destroy") buffer.RemoveAll(b => b.kind == "instantiate" && b.view == m.view);
			else if (Buffered(m.mode)) buffer.Add(m);
			if (m.mode != RPCMode.Server) foreach (Link c in clients) if (c != link && c.welcomed) c.Send(data);
			Run(m);
		}

		// A client asks to join: the password and the player limit decide; a new player gets its index, then the buffered calls.
		static void Hello(Link link, string password)
		{
			if (link.welcomed) return;
			NetworkConnectionError refusal = NetworkConnectionError.NoError;
			if ((password ?? "") != incomingPassword) refusal = NetworkConnectionError.InvalidPassword;
			else if (connections.Count >= maxConnections) refusal = NetworkConnectionError.TooManyConnectedPlayers;
			if (refusal != NetworkConnectionError.NoError)
			{
				clients.Remove(link);
				link.Send(new NetMessage("refuse", default(NetworkViewID), null, new object[] { (int)refusal }).Encode());
				return;
			}
			link.welcomed = true;
			link.player = new NetworkPlayer(nextPlayer++, link.remotePort);
			connections.Add(link.player);
			link.Send(new NetMessage("welcome", default(NetworkViewID), null, new object[] { link.player, player }).Encode());
			foreach (NetMessage b in buffer) link.Send(b.Encode());
			sentStates.Clear();
			Broadcast("OnPlayerConnected", link.player);
		}

		static void FromServer(NetMessage m)
		{
			if (m.kind == "welcome")
			{
				if (peerType != NetworkPeerType.Connecting) return;
				player = (NetworkPlayer)m.args[0];
				connections.Add((NetworkPlayer)m.args[1]);
				peerType = NetworkPeerType.Client;
				Broadcast("OnConnectedToServer", null);
			}
			else if (m.kind == "refuse")
			{
				Drop();
				Broadcast("OnFailedToConnect", (NetworkConnectionError)(int)m.args[0]);
			}
			else if (m.kind == "bye")
			{
				Drop();
				Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
			else if (peerType == NetworkPeerType.Client) Run(m);
		}

		// A call from another peer, run here.
		static void Run(NetMessage m)
		{
			NetworkView view = m.kind == "instantiate" ? null : Find(m.view);
			NetworkMessageInfo info = new NetworkMessageInfo(m.sender);
			if (m.kind == "rpc")
			{
				if (view == null) Debug.LogWarning("Couldn't invoke RPC function '" + m.name + "' because the networkView '" + m.view + "' doesn't exist");
				else view.Receive(m.name, m.args, info);
			}
			else if (m.kind == "state") { if (view != null && !view.isMine) view.ReadState(m.args, info); }
			else if (m.kind == "destroy") { if (view != null) Object.Destroy(view.gameObject); }
			else if (m.kind == "instantiate")
			{
				Object prefab;
				if (!Resources.Registered.TryGetValue(m.name, out prefab) || !prefab)
				{
					Debug.LogError("Network.Instantiate: no prefab named '" + m.name + "' is registered (Resources.Registered)");
					return;
				}
				NetworkViewID[] ids = new NetworkViewID[m.args.Length - 3];
				for (int i = 0; i < ids.Length; i++) ids[i] = (NetworkViewID)m.args[3 + i];
				Spawn(prefab, (Vector3)m.args[0], (Quaternion)m.args[1], (int)m.args[2], ids, m.sender);
			}
		}

		// Once a frame in the player loop: what arrived, then this peer's views' states at the send rate. The answer to a
		// Connect (welcome, refusal, failure) waits for the frame after the next one, when what was loaded with the call has
		// started (a real attempt takes a round trip at least, or a timeout); an attempt with no answer fails at its deadline.
		public static void Pump()
		{
			if (peerType != NetworkPeerType.Connecting || Time.frameCount > connectFrame + 1) NetworkTransport.Deliver();
			if (peerType == NetworkPeerType.Connecting && Time.realtimeSinceStartup > connectDeadline) ConnectFailed(session);
			if (Time.realtimeSinceStartup >= nextSend && (peerType == NetworkPeerType.Client || (peerType == NetworkPeerType.Server && connections.Count > 0)))
			{
				nextSend = Time.realtimeSinceStartup + 1 / SendRate;
				foreach (NetworkView view in Views())
				{
					if (!view.isMine || !view.enabled || !view.gameObject.active) continue;
					NetMessage m = new NetMessage("state", view.viewID, null, view.WriteState(new NetworkMessageInfo(player)));
					m.mode = RPCMode.Others;
					byte[] data = m.Encode(), last;
					if (sentStates.TryGetValue(view, out last) && ((ReadOnlySpan<byte>)last).SequenceEqual(data)) continue;
					sentStates[view] = data;
					Send(m, RPCMode.Others);
				}
			}
			MasterServer.Update();
		}

		// A network message goes to every active object in the scene.
		public static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
				go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A call other peers must see: an RPC, a Network.Instantiate (name = prefab), a Network.Destroy, a view's state,
	// or the joining handshake (hello with the password, welcome, refuse, bye).
	class NetMessage
	{
		public readonly string kind, name;
		public readonly NetworkViewID view;
		public readonly NetworkPlayer sender;
		public readonly object[] args;
		public RPCMode mode;
		public NetMessage(string kind, NetworkViewID view, string name, object[] args) : this(kind, view, name, args, NetworkState.player) { }
		NetMessage(string kind, NetworkViewID view, string name, object[] args, NetworkPlayer sender)
		{
			this.kind = kind; this.view = view; this.name = name; this.args = args; this.sender = sender;
		}

		public byte[] Encode() { return Wire.Encode(new object[] { kind, (int)mode, sender, view, name, args }); }
		public static NetMessage Decode(byte[] data)
		{
			object[] f = (object[])Wire.Decode(data);
			return new NetMessage((string)f[0], (NetworkViewID)f[3], (string)f[4], (object[])f[5], (NetworkPlayer)f[2]) { mode = (RPCMode)(int)f[1] };
		}
	}

	public struct NetworkPlayer
	{
		internal readonly int index;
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
		internal readonly int id;
		internal readonly bool scene;
		readonly NetworkPlayer owningPlayer;
		internal NetworkViewID(int id, bool scene, NetworkPlayer owner) { this.id = id; this.scene = scene; owningPlayer = owner; }
		internal bool assigned { get { return id != 0; } }
		public NetworkPlayer owner { get { return owningPlayer; } }
		public bool isMine { get { return assigned && owningPlayer == NetworkState.player; } }
		public override string ToString() { return !assigned ? "Unassigned" : (scene ? "SceneID: " : "AllocatedID: ") + id + (scene ? "" : " of player " + owningPlayer); }
		public override bool Equals(object o) { return o is NetworkViewID && this == (NetworkViewID)o; }
		public override int GetHashCode() { return id * 31 + owningPlayer.GetHashCode() + (scene ? 1 << 30 : 0); }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.scene == b.scene && a.owningPlayer == b.owningPlayer; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
	}

	public struct NetworkMessageInfo
	{
		readonly NetworkPlayer from;
		internal NetworkMessageInfo(NetworkPlayer sender) { from = sender; }
		public NetworkPlayer sender { get { return from; } }
	}

	// The values of one OnSerializeNetworkView, written in order by the owner and read back in order by the others.
	public class BitStream
	{
		readonly List<object> values;
		readonly bool writing;
		int next;
		internal BitStream(bool writing, List<object> values) { this.writing = writing; this.values = values; }
		public bool isWriting { get { return writing; } }
		public void Serialize(ref bool value) { Pass(ref value); }
		public void Serialize(ref float value) { Pass(ref value); }
		public void Serialize(ref float value, float maxDelta) { Pass(ref value); }
		void Pass<T>(ref T value)
		{
			if (writing) values.Add(value);
			else if (next < values.Count && values[next++] is T) value = (T)values[next - 1];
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
