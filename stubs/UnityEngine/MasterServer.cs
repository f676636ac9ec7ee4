// Stand-in for Unity's legacy MasterServer and HostData: the games hosted on this machine, listed where every process reads them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	// Each registered host is a small file named after its process, in $WOLF_MASTER_DIR (default: a folder in the temp
	// folder). It is rewritten when the game's figures change and removed on unregister, when the server stops and on exit;
	// files of processes that are gone are skipped (and removed) when the list is read.
	public static class MasterServer
	{
		static string hostType, hostName, hostComment, written;
		static readonly List<HostData> received = new List<HostData>();

		static MasterServer() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Remove(); }

		static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("WOLF_MASTER_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "WolfQuestMasterServer") : dir;
			}
		}
		static string OwnFile { get { return Path.Combine(Folder, Environment.ProcessId + ".host"); } }

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running as a server."); return; }
			hostType = gameTypeName ?? "";
			hostName = gameName ?? "";
			hostComment = comment ?? "";
			written = null;
			Update();
		}

		public static void UnregisterHost()
		{
			if (hostType == null) return;
			hostType = hostName = hostComment = null;
			Remove();
		}

		// Once a frame (from the network pump): the entry follows the server's figures, and goes when the server stops.
		internal static void Update()
		{
			if (hostType == null) return;
			if (!Network.isServer) { UnregisterHost(); return; }
			HostData h = new HostData();
			h.gameType = hostType;
			h.gameName = hostName;
			h.comment = hostComment;
			h.connectedPlayers = NetworkState.connections.Count + 1;
			h.playerLimit = NetworkState.maxConnections + 1;
			h.passwordProtected = NetworkState.incomingPassword.Length > 0;
			h.port = NetworkState.listenPort;
			h.useNat = NetworkState.useNat;
			string text = Environment.ProcessId + "\n" + Encode(h);
			if (text == written) return;
			written = text;
			try
			{
				Directory.CreateDirectory(Folder);
				string temp = OwnFile + ".new";
				File.WriteAllText(temp, text);
				File.Move(temp, OwnFile, true);
			}
			catch (Exception e) { Failed(e); }
		}

		static void Remove()
		{
			written = null;
			try { File.Delete(OwnFile); }
			catch (Exception) { }
		}

		// Reads the games of this type now; they are there for PollHostList until ClearHostList.
		public static void RequestHostList(string gameTypeName)
		{
			received.Clear();
			try
			{
				if (!Directory.Exists(Folder)) return;
				foreach (string file in Directory.GetFiles(Folder, "*.host"))
				{
					string[] lines = File.ReadAllText(file).Split('\n');
					int pid;
					if (lines.Length < 9 || !int.TryParse(lines[0], out pid)) continue;
					if (!Alive(pid)) { File.Delete(file); continue; }
					HostData h = Decode(lines);
					if (h != null && h.gameType == gameTypeName) received.Add(h);
				}
			}
			catch (Exception e) { received.Clear(); Failed(e); }
		}

		public static HostData[] PollHostList() { return received.ToArray(); }
		public static void ClearHostList() { received.Clear(); }

		static void Failed(Exception e)
		{
			Debug.Log("Master server list at " + Folder + ": " + e.Message);
			NetworkTransport.Later(() => NetworkState.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed));
		}

		static bool Alive(int pid)
		{
			try { using (Process p = Process.GetProcessById(pid)) return !p.HasExited; }
			catch (Exception) { return false; }
		}

		static string Encode(HostData h)
		{
			string[] fields = { h.gameType, h.gameName, h.comment, h.connectedPlayers.ToString(), h.playerLimit.ToString(),
				h.passwordProtected.ToString(), h.port.ToString(), h.useNat.ToString() };
			for (int i = 0; i < fields.Length; i++) fields[i] = Uri.EscapeDataString(fields[i]);
			return string.Join("\n", fields);
		}

		static HostData Decode(string[] lines)
		{
			string[] f = Array.ConvertAll(lines, Uri.UnescapeDataString);
			HostData h = new HostData();
			h.gameType = f[1];
			h.gameName = f[2];
			h.comment = f[3];
			h.ip = new string[] { NetworkState.Loopback };
			if (!int.TryParse(f[4], out h.connectedPlayers) || !int.TryParse(f[5], out h.playerLimit) || !bool.TryParse(f[6], out h.passwordProtected)
				|| !int.TryParse(f[7], out h.port) || !bool.TryParse(f[8], out h.useNat)) return null;
			return h;
		}
	}

	public class HostData
	{
		public string gameType, gameName, comment;
		public int connectedPlayers, playerLimit, port;
		public bool passwordProtected, useNat;
		public string[] ip;
	}
}
