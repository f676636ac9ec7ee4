// J3-J6: a game hosted by another process on this machine (the built host, fed commands) and joined from this one over
// loopback, a game that is gone, the connection tester.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class MultiplayerTests : GameTest, IDisposable
{
	/// <summary>
	/// Each test instance gets its own temporary folder for the host list and the prefs, so
	/// parallel or repeated runs never see each other's games. Dispose deletes it.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "wolf-mp-" + Guid.NewGuid().ToString("N"));
	readonly StringBuilder serverLog = new StringBuilder();
	Process server;

	// This process and the server share the host list and a free port of their own.
	public MultiplayerTests()
	{
		// Port 0 lets the OS choose an unused loopback port. The listener is stopped right after
		// so that the game and the server can bind that port themselves.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		// Started processes inherit this process's environment, so the server reads the same port
		// and master folder.
		Environment.SetEnvironmentVariable("WOLF_NET_PORT", ((IPEndPoint)probe.LocalEndpoint).Port.ToString());
		probe.Stop();
		Environment.SetEnvironmentVariable("WOLF_MASTER_DIR", Path.Combine(dir, "master"));
	}

	/// <summary>
	/// The class lists IDisposable again, so the interface maps to this method rather than the base
	/// one. xUnit therefore calls this, and it chains to base.Dispose.
	/// </summary>
	public new void Dispose()
	{
		// The server writes into the folder, so it is killed before the folder is deleted.
		StopServer();
		base.Dispose();
		// Cleared so later tests in this process fall back to their own port and host list.
		Environment.SetEnvironmentVariable("WOLF_NET_PORT", null);
		Environment.SetEnvironmentVariable("WOLF_MASTER_DIR", null);
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
	}

	// The server: the built host with its own settings, hosting the game "WolfDen" as "Shadow" (a female, pelt 3) from
	// its menu for three players, then these commands; it answers only while its frames run. Returns once its game is on the host list.
	void StartServer(bool privateGame, params string[] then)
	{
		// Backspace 8 erases the default name "GrayWolf" (8 characters), and backspace 14 erases
		// "Your pack name" (4 + 1 + 4 + 1 + 4 = 14).
		string[] host = { "frames 3", "click Multiplayer", "frames 2", "click pelt_3", "click Female", "click GrayWolf", "press backspace 8",
			"type Shadow", "click Save Wolf & Join Game", "frames 2", privateGame ? "click New Private Game" : "click New Open Game", "frames 2",
			"click Your pack name", "press backspace 14", "type WolfDen", "click 3", privateGame ? "click " : "", privateGame ? "type secret" : "", "click Start Game", "frames 40", "click Let's Go" };
		// The extra commands run after the game is hosted and the host is in the wild.
		server = Launch("server", serverLog, host.Concat(then).ToArray());
		// The listing is a "*.host" file the server writes into the shared folder, so this game's
		// frames are not needed to see it. The 30 seconds cover process start-up.
		Assert.True(WaitFor(() => Directory.Exists(Path.Combine(dir, "master")) && Directory.GetFiles(Path.Combine(dir, "master"), "*.host").Length > 0, 30, false), ServerLog());
	}

	// The built host with its own settings (in a folder so named), fed these commands; what it prints goes to output.
	Process Launch(string name, StringBuilder output, params string[] commands)
	{
		// The path is quoted so a base directory containing spaces stays one argument.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "WolfHost.dll") + "\"");
		start.WorkingDirectory = AppContext.BaseDirectory;
		start.RedirectStandardInput = start.RedirectStandardOutput = true;
		// A prefs folder per name keeps the server's saved wolf from overwriting this process's
		// wolf or another client's.
		start.Environment["WOLF_PREFS_DIR"] = Path.Combine(dir, name);
		Process process = Process.Start(start);
		// The handler runs on a pool thread while the test reads the log, so both sides lock the
		// builder.
		process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
		// Reading starts before the commands are written so the child never blocks on a full
		// output pipe.
		process.BeginOutputReadLine();
		foreach (string line in commands) process.StandardInput.WriteLine(line);
		process.StandardInput.Flush();
		return process;
	}

	void StopServer()
	{
		if (server == null) return;
		// The process may have ended already, so a failing kill is ignored. Kill(true) also ends
		// any child processes.
		try { server.Kill(true); server.WaitForExit(5000); }
		catch (Exception) { }
		server.Dispose();
		// Nulled so a second call from Dispose, after a test stopped the server, does nothing.
		server = null;
	}

	string ServerLog() { lock (serverLog) return serverLog.ToString(); }

	// Waits in real time (running this game's frames if asked, so that it talks meanwhile) until the condition holds.
	static bool WaitFor(Func<bool> condition, double seconds, bool frames = true)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			// The condition is checked first, so one that already holds returns true however short
			// the timeout.
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			if (frames) Frames(1);
			// Gives the other process time to run between polls.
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

	// The client's transcript, as the chat window shows it.
	static string Transcript() { return ChatWindow.main ? ChatWindow.main.chatTranscript ?? "" : ""; }

	// J3-J5: a private game is listed among the private ones only; joined with its password, each wolf is a ghost on the
	// other game that mirrors it; chat goes both ways through the lexicon filter; far creatures are hidden; join and
	// leave lines.
	[Fact]
	public void HostsAndJoinsAPrivateGame()
	{
		// 30 rounds of 6 commands fill indexes 0..179, and index 180 is the final wait. The server
		// keeps howling, walking and chatting for a while, so a client joining at any point sees
		// it.
		string[] session = new string[6 * 30 + 1];
		session[6 * 30] = "wait 60";
		for (int i = 0; i < 6 * 30; i += 6)
		{
			session[i] = "wait 0.5"; session[i + 1] = "press Howl"; session[i + 2] = "axis Vertical 1 10";
			session[i + 3] = "press Chat Toggle"; session[i + 4] = "type hello pack"; session[i + 5] = "press return";
		}
		StartServer(true, session);
		// Open games only: the private game must not be listed here.
		OpenJoinList(false);
		Assert.DoesNotContain("WolfDen", Screen());
		Run("click Go Back");
		Run("click Join Private Game");
		Frames(2);
		// Screen() separates lines with the platform newline. "1/3" is the host alone out of the
		// three players set.
		Assert.Contains("Button: WolfDen\n  Label: 1/3\n  Label: Female Leader: Shadow".Replace("\n", Environment.NewLine), Screen());
		Run("click WolfDen");
		Run("click ");
		Run("type secret");
		Run("click Join Selected Game");
		GameObject ghost = null;
		// The lambda assigns ghost as it tests it, so the ghost found here is the one checked
		// below.
		Assert.True(WaitFor(() => (ghost = GameObject.Find("WolfPlayer(Clone) -- ghost")) && Transcript().Contains("Shadow: hello pack")
			&& ghost.transform.position.z > 1001 && ghost.transform.Find("Wolf_lobone").animation.IsPlaying("Trot"), 30), log + ServerLog());

		// The client's own wolf in the wild; the server's as a ghost with its name, pelt and size, howling and walking.
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("WolfPlayer (Client)", WolfWalker.singleton.name);
		Assert.True(WolfWalker.singleton.networkView.isMine);
		Assert.False(ghost.networkView.isMine);
		Assert.Equal("Shadow", ((PlayerNameDisplay)ghost.GetComponent(typeof(PlayerNameDisplay))).wolfName);
		Assert.Equal(3, ((WolfPelts)ghost.GetComponentInChildren(typeof(WolfPelts))).peltIndex);
		Assert.Equal(0.9f, ghost.transform.Find("Wolf").localScale.x, 3);
		Assert.Contains("Audio: WolfBite plays wolf_howl", log.ToString());
		Assert.Contains("Shadow howls a rally!", Transcript());

		// Name tags ("i"), and the creatures far from this wolf hidden.
		Run("press Player Info Toggle");
		Assert.Contains("Label: Shadow", Screen());
		int hidden = 0;
		foreach (DeadState creature in UnityEngine.Object.FindObjectsOfType(typeof(DeadState)))
		{
			// This wolf itself is not counted.
			if (creature.transform == WolfWalker.singleton.transform) continue;
			bool far = (creature.transform.position - WolfWalker.singleton.transform.position).magnitude > 100;
			// Creatures within 100 units of this wolf are drawn, and those farther are not.
			Assert.Equal(!far, ((Renderer)creature.GetComponentInChildren(typeof(SkinnedMeshRenderer))).enabled);
			if (far) hidden++;
		}
		Assert.True(hidden > 0);
		// The herds are the server's (three hares, none of this game's own), and none of its weak elk dies here only.
		Assert.Equal(3, Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(Physiology)), p => ((Physiology)p).isHare()).Length);
		Assert.DoesNotContain("elk_fall", log.ToString());

		// This player's chat reaches the server, without the word the lexicon lacks; the server saw the join.
		Run("press Chat Toggle");
		Run("type howdy follow me");
		Run("press return");
		// "howdy" is not in the lexicon, so only "follow me" goes out under the default name
		// GrayWolf.
		Assert.True(WaitFor(() => ServerLog().Contains("GrayWolf: follow me"), 10), ServerLog());
		Assert.Contains("GrayWolf: follow me", Transcript());
		Assert.DoesNotContain("howdy", ServerLog());
		Assert.Contains("Player GrayWolf registered", ServerLog());

		// A second player on this machine joins and leaves; the server names the one who left.
		Process sitka = Launch("sitka", new StringBuilder(), "frames 3", "click Multiplayer", "frames 2", "click GrayWolf", "press backspace 8",
			"type Sitka", "click Save Wolf & Join Game", "frames 2", "click Join Private Game", "frames 2", "click WolfDen", "click ", "type secret",
			"click Join Selected Game", "wait 5", "quit");
		Assert.True(WaitFor(() => ServerLog().Contains("Remote player Sitka disconnected"), 30), ServerLog());
		sitka.WaitForExit(10000);

		// Leaving for the menu ("New Game") disconnects: the server tells its chat.
		Run("click Let's Go");
		Run("press Options");
		Run("click New Game");
		Assert.True(WaitFor(() => ServerLog().Contains("Remote player GrayWolf disconnected"), 10), ServerLog());
		Assert.Equal(0, Application.loadedLevel);
		AssertNoErrors();
	}

	// J4: a wrong password, a listed game that is gone, or one whose host has stopped running frames, shows
	// "Connection Failed"; its button returns to the menu (and nothing waits to time out there).
	[Theory]
	[InlineData("wrong", false, false)]
	[InlineData("secret", true, false)]
	[InlineData("secret", false, true)]
	public void FailedJoinReturnsToTheMenu(string password, bool gone, bool stalled)
	{
		// "stop" is not a host command and is the last one given, so after it the host runs no
		// frames and stops answering.
		StartServer(true, stalled ? "stop" : "wait 60");
		// The host must be stalled before the join is tried.
		if (stalled) Assert.True(WaitFor(() => ServerLog().Contains("Unknown command: stop"), 30, false));	// no frames after it
		OpenJoinList(true);
		Run("click WolfDen");
		Run("click ");
		Run("type " + password);
		// Stopped after the list was read, so the listing the join uses is stale.
		if (gone) StopServer();
		Run("click Join Selected Game");
		Assert.True(WaitFor(() => Screen().Contains("Label: Connection Failed"), 30), log.ToString());
		Run("click Back to Menu");
		Frames(2);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("Button: Multiplayer", Screen());
		// Runs well past any join timeout, so a timeout check still pending would show up in the
		// log.
		Frames(700);
		Assert.DoesNotContain("TimeoutCheck", log.ToString());
	}

	// J4: a chosen game that is gone when the list is refreshed leaves the list, and nothing is joined.
	[Fact]
	public void RefreshedListDropsAGoneGame()
	{
		StartServer(true, "wait 60");
		OpenJoinList(true);
		Assert.Contains("Button: WolfDen", Screen());
		Run("click WolfDen");
		// The game is gone while it is still selected.
		StopServer();
		Run("click Refresh");
		Frames(2);
		Assert.DoesNotContain("WolfDen", Screen());
		// With the selection gone, joining must leave the menu level unchanged.
		Run("click Join Selected Game");
		Frames(2);
		Assert.Equal(0, Application.loadedLevel);
		AssertNoErrors();
	}

	// J3: a password typed for a private game, left for an open one, does not lock the open game.
	[Fact]
	public void OpenGameAfterBackingOutOfAPrivateOneHasNoPassword()
	{
		OpenMenu();
		// The password is typed on the private form and abandoned with Go Back before the open
		// game is made.
		foreach (string command in new string[] { "click Multiplayer", "click Join Game", "click New Private Game", "click ",
			"type secret", "click Go Back", "click New Open Game", "click Your pack name", "press backspace 14", "type WolfDen", "click Start Game" })
		{
			Run(command);
			Frames(2);
		}
		Frames(40);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Network.isServer);
		// The password typed for the private game was not carried over to the open server.
		Assert.Equal("", Network.incomingPassword);
	}

	// J6: the connection tester reports what this machine can do, and retests.
	[Fact]
	public void ConnectionTesterReportsAndRetests()
	{
		OpenMenu();
		Assert.Contains("Label: NAT punchthrough capable. Enabling NAT punchthrough functionality.", Screen());
		Run("click Retest connection");
		// One frame is enough for the retest to start and log.
		Frames(1);
		Assert.Contains("Redoing connection test", log.ToString());
		Assert.Contains("Label: NAT punchthrough capable.", Screen());
		Assert.True(Network.useNat);
		AssertNoErrors();
	}
}
