// J3-J6: a game hosted by another process on this machine (the built host, fed commands) and joined from this one over
// loopback, a game that is gone, the connection tester.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class MultiplayerTests : GameTest, IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "wolf-mp-" + Guid.NewGuid().ToString("N"));
	readonly StringBuilder serverLog = new StringBuilder();
	Process server;

	// This process and the server share the host list and a free port of their own.
	public MultiplayerTests()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Environment.SetEnvironmentVariable("WOLF_NET_PORT", ((IPEndPoint)probe.LocalEndpoint).Port.ToString());
		probe.Stop();
		Environment.SetEnvironmentVariable("WOLF_MASTER_DIR", Path.Combine(dir, "master"));
	}

	public new void Dispose()
	{
		StopServer();
		base.Dispose();
		Environment.SetEnvironmentVariable("WOLF_NET_PORT", null);
		Environment.SetEnvironmentVariable("WOLF_MASTER_DIR", null);
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
	}

	// The server: the built host with its own settings, hosting the game "WolfDen" as "Shadow" (a female, pelt 3) from
	// its menu, then these commands; it answers only while its frames run. Returns once its game is on the host list.
	void StartServer(bool privateGame, params string[] then)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "WolfHost.dll") + "\"");
		start.WorkingDirectory = AppContext.BaseDirectory;
		start.RedirectStandardInput = start.RedirectStandardOutput = true;
		start.Environment["WOLF_PREFS_DIR"] = Path.Combine(dir, "server");
		server = Process.Start(start);
		server.OutputDataReceived += (s, e) => { lock (serverLog) serverLog.AppendLine(e.Data); };
		server.BeginOutputReadLine();
		string[] host = { "frames 3", "click Multiplayer", "frames 2", "click pelt_3", "click Female", "click GrayWolf", "press backspace 8",
			"type Shadow", "click Save Wolf & Join Game", "frames 2", privateGame ? "click New Private Game" : "click New Open Game", "frames 2",
			"click Your pack name", "press backspace 14", "type WolfDen", privateGame ? "type secret" : "", "click Start Game", "frames 40", "click Let's Go" };
		foreach (string line in host) server.StandardInput.WriteLine(line);
		foreach (string line in then) server.StandardInput.WriteLine(line);
		server.StandardInput.Flush();
		Assert.True(WaitFor(() => Directory.Exists(Path.Combine(dir, "master")) && Directory.GetFiles(Path.Combine(dir, "master")).Length > 0, 30, false), ServerLog());
	}

	void StopServer()
	{
		if (server == null) return;
		try { server.Kill(true); server.WaitForExit(5000); }
		catch (Exception) { }
		server.Dispose();
		server = null;
	}

	string ServerLog() { lock (serverLog) return serverLog.ToString(); }

	// Waits in real time (running this game's frames if asked, so that it talks meanwhile) until the condition holds.
	static bool WaitFor(Func<bool> condition, double seconds, bool frames = true)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			if (frames) Frames(1);
			Thread.Sleep(15);
		}
		return true;
	}

	// From the menu to the list of games (open or private) of this machine.
	static void OpenJoinList(bool privateGame)
	{
		OpenMenu();
		Run("click Multiplayer");
		Frames(2);
		Run("click Join Game");
		Frames(2);
		Run(privateGame ? "click Join Private Game" : "click Join Open Game");
		Frames(2);
	}

	[Fact]
	public void Diag()
	{
		StartServer(false, "wait 60");
		OpenJoinList(false);
		Run("click WolfDen");
		Run("click Join Selected Game");
		Assert.True(WaitFor(() => GameObject.Find("WolfPlayer(Clone) -- ghost") != null, 20), log.ToString());
		WaitFor(() => false, 3);
		foreach (Physiology p in UnityEngine.Object.FindObjectsOfType(typeof(Physiology)))
			Console.WriteLine(p.name + " " + p.transform.position + " mine " + p.networkView.isMine + " " + p.networkView.viewID + " hp " + p.health);
		foreach (ElkAnimationController e in UnityEngine.Object.FindObjectsOfType(typeof(ElkAnimationController)))
			Console.WriteLine("EAC " + e.name + " " + e.networkView.viewID + " dead " + typeof(ElkAnimationController).GetField("isDead", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(e));
		Console.WriteLine(log);
		Console.WriteLine("SERVER:" + ServerLog());
	}
}
