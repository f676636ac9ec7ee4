// Stand-in for the transport under Unity's networking: length-prefixed messages over TCP on 127.0.0.1 between processes here.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	// One connection to another peer. Writes are synchronous; a reader thread queues what arrives.
	class Link
	{
		const int MaxMessage = 16 << 20;
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly object writing = new object();
		public readonly int session;
		public readonly int remotePort;
		// Main thread only.
		public bool welcomed;
		public NetworkPlayer player;

		public Link(TcpClient client, int session)
		{
			this.client = client;
			this.session = session;
			client.NoDelay = true;
			stream = client.GetStream();
			remotePort = ((IPEndPoint)client.Client.RemoteEndPoint).Port;
		}

		// A failed write closes the link; its reader then reports the end.
		public void Send(byte[] data)
		{
			try
			{
				lock (writing)
				{
					stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
					stream.Write(data, 0, data.Length);
				}
			}
			catch (Exception) { Close(); }
		}

		public void Close() { client.Close(); }

		// Each message, then null once the connection ends, goes to the main thread's queue.
		public void Read()
		{
			try
			{
				byte[] size = new byte[4];
				while (true)
				{
					stream.ReadExactly(size, 0, 4);
					int n = BitConverter.ToInt32(size, 0);
					if (n < 0 || n > MaxMessage) break;
					byte[] data = new byte[n];
					stream.ReadExactly(data, 0, n);
					NetworkTransport.Later(() => NetworkState.Received(this, data));
				}
			}
			catch (Exception) { }
			NetworkTransport.Later(() => NetworkState.Received(this, null));
		}
	}

	// The listening socket and the queue of what the sockets' threads report, which only the main thread runs (in the pump).
	static class NetworkTransport
	{
		static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		static TcpListener listener;

		public static void Later(Action action) { inbox.Enqueue(action); }
		public static void Clear() { inbox.Clear(); }

		public static void Deliver()
		{
			Action action;
			while (inbox.TryDequeue(out action))
			{
				try { action(); }
				catch (Exception e) { Engine.ReportException(e, "network message"); }
			}
		}

		// Listens on 127.0.0.1 (throws if the port is taken); each accepted connection gets a reader.
		public static void Listen(int port, int session)
		{
			TcpListener socket = new TcpListener(IPAddress.Loopback, port);
			socket.Start();
			listener = socket;
			Background(() =>
			{
				try
				{
					while (true)
					{
						Link link = new Link(socket.AcceptTcpClient(), session);
						Later(() => NetworkState.Accepted(link));
						Background(link.Read);
					}
				}
				catch (Exception) { }
			});
		}

		public static void StopListening()
		{
			if (listener != null) listener.Stop();
			listener = null;
		}

		// Connects to 127.0.0.1 in the background, says hello, then reads.
		public static void Connect(int port, int session, byte[] hello)
		{
			Background(() =>
			{
				Link link;
				try
				{
					TcpClient client = new TcpClient(AddressFamily.InterNetwork);
					client.Connect(IPAddress.Loopback, port);
					link = new Link(client, session);
				}
				catch (Exception) { Later(() => NetworkState.ConnectFailed(session)); return; }
				link.Send(hello);
				Later(() => NetworkState.Opened(link));
				link.Read();
			});
		}

		// Whether this machine lets one of its processes connect to another over loopback.
		public static bool CanConnectLocally()
		{
			TcpListener socket = new TcpListener(IPAddress.Loopback, 0);
			try
			{
				socket.Start();
				using (TcpClient client = new TcpClient(AddressFamily.InterNetwork))
				{
					client.Connect(IPAddress.Loopback, ((IPEndPoint)socket.LocalEndpoint).Port);
					socket.AcceptTcpClient().Close();
				}
				return true;
			}
			catch (Exception) { return false; }
			finally { socket.Stop(); }
		}

		static void Background(ThreadStart run) { new Thread(run) { IsBackground = true, Name = "Network" }.Start(); }
	}

	// The values a message carries: those the game sends in RPCs and states, tagged by type.
	static class Wire
	{
		public static byte[] Encode(object value)
		{
			MemoryStream buffer = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(buffer)) Write(w, value);
			return buffer.ToArray();
		}

		public static object Decode(byte[] data)
		{
			using (BinaryReader r = new BinaryReader(new MemoryStream(data))) return Read(r);
		}

		static void Write(BinaryWriter w, object v)
		{
			if (v == null) w.Write((byte)0);
			else if (v is int) { w.Write((byte)1); w.Write((int)v); }
			else if (v is float) { w.Write((byte)2); w.Write((float)v); }
			else if (v is string) { w.Write((byte)3); w.Write((string)v); }
			else if (v is bool) { w.Write((byte)4); w.Write((bool)v); }
			else if (v is Vector3) { Vector3 p = (Vector3)v; w.Write((byte)5); w.Write(p.x); w.Write(p.y); w.Write(p.z); }
			else if (v is Quaternion) { Quaternion q = (Quaternion)v; w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
			else if (v is Color) { Color c = (Color)v; w.Write((byte)7); w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); }
			else if (v is NetworkPlayer) { w.Write((byte)8); WritePlayer(w, (NetworkPlayer)v); }
			else if (v is NetworkViewID)
			{
				NetworkViewID id = (NetworkViewID)v;
				w.Write((byte)9); w.Write(id.id); w.Write(id.scene); WritePlayer(w, id.owner);
			}
			else if (v is object[])
			{
				object[] a = (object[])v;
				w.Write((byte)10); w.Write(a.Length);
				foreach (object e in a) Write(w, e);
			}
			else throw new ArgumentException("a " + v.GetType().Name + " can't be sent over the network");
		}

		static void WritePlayer(BinaryWriter w, NetworkPlayer p) { w.Write(p.index); w.Write(p.port); }
		static NetworkPlayer ReadPlayer(BinaryReader r) { int index = r.ReadInt32(); return new NetworkPlayer(index, r.ReadInt32()); }

		static object Read(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 0: return null;
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadString();
				case 4: return r.ReadBoolean();
				case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 6: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 7: return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 8: return ReadPlayer(r);
				case 9: { int id = r.ReadInt32(); bool scene = r.ReadBoolean(); return new NetworkViewID(id, scene, ReadPlayer(r)); }
				case 10:
				{
					object[] a = new object[r.ReadInt32()];
					for (int i = 0; i < a.Length; i++) a[i] = Read(r);
					return a;
				}
				default: throw new InvalidDataException("unknown value tag");
			}
		}
	}
}
