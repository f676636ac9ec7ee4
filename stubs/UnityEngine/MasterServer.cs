// Stand-in for Unity's legacy MasterServer and HostData: the list of games being hosted, by game type.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class MasterServer
	{
		// The host this process registered. There is no transport yet, so it is the only one known.
		static string hostType, hostName, hostComment;
		static readonly List<HostData> received = new List<HostData>();

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running as a server."); return; }
			hostType = gameTypeName;
			hostName = gameName;
			hostComment = comment;
		}

		public static void UnregisterHost() { hostType = hostName = hostComment = null; }

		// Asks for the games of this type; they are there for PollHostList until ClearHostList.
		public static void RequestHostList(string gameTypeName)
		{
			received.Clear();
			if (hostType == gameTypeName && Network.isServer) received.Add(CurrentHost());
		}

		public static HostData[] PollHostList() { return received.ToArray(); }
		public static void ClearHostList() { received.Clear(); }

		// What the master server knows of this process's game now: the server counts as one of the players.
		static HostData CurrentHost()
		{
			HostData h = new HostData();
			h.gameType = hostType;
			h.gameName = hostName;
			h.comment = hostComment;
			h.connectedPlayers = NetworkState.connections.Count + 1;
			h.playerLimit = NetworkState.maxConnections + 1;
			h.passwordProtected = NetworkState.incomingPassword.Length > 0;
			h.ip = new string[] { NetworkState.Loopback };
			h.port = NetworkState.listenPort;
			h.useNat = NetworkState.useNat;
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
