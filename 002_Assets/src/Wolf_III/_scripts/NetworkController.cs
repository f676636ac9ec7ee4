/*
 * Sets up single-player, hosting and joining sessions over Unity's legacy networking, and keeps
 * one instance alive across level loads as the static main. Menu code calls the static StartServer
 * or StartClientConnection, which set static flags and load mainGameLevel. OnLevelWasLoaded then
 * reads those flags to spawn an offline or networked wolf, to connect to hostData with a timeout,
 * or to shut networking down on level 0. Unity network callbacks and two RPCs update the chat
 * window, playerNames and the Lexicon, and while in a session ManageEntities runs on a repeating
 * timer to hide distant DeadState entities.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class NetworkController : MonoBehaviour
{
	public GameObject wolfGhost;

	public GameObject wolfMate;

	/// <summary>
	/// Seconds after a client Connect call before TimeoutCheck checks whether a local wolf exists.
	/// </summary>
	public float clientFailTimeout;

	public bool doNetworking;

	public static string gameType = "WolfQuest_1.5";

	public static string gameName;

	public static int mainGameLevel = 1;

	public static string password = string.Empty;

	public static string localWolfName;

	/// <summary>
	/// Set by the static entry points so that OnLevelWasLoaded knows whether to host or join.
	/// </summary>
	public static bool startServer = false;

	/// <summary>
	/// Seconds between ManageEntities calls; it serves as both the first delay and the repeat rate.
	/// </summary>
	private float entityManagementInterval;

	/// <summary>
	/// Distance from the local player beyond which an entity's renderer and animation are turned
	/// off.
	/// </summary>
	private float inactiveThreshold;

	private bool getServerIP;

	private string serverIP;

	private ChatWindow chat;

	/// <summary>
	/// Maps each NetworkPlayer to the name it sent through OnRegisterClientData; read when that
	/// player disconnects.
	/// </summary>
	private Hashtable playerNames;

	/// <summary>
	/// The surviving instance; Start and OnLevelWasLoaded destroy any other NetworkController.
	/// </summary>
	public static NetworkController main;

	/// <summary>
	/// Cached local wolf transform, cleared on each level load and refilled lazily by
	/// GetLocalPlayer, DistanceFromLocalPlayer or CreateNetworkWolf.
	/// </summary>
	private Transform localPlayer;

	private GameObject oldClientWolf;

	public static HostData hostData;

	private MissionFSM mission;

	/// <summary>
	/// Incremented for each connected player and used only in the log line.
	/// </summary>
	private int playerCount;

	void InitializeFields()
	{
		entityManagementInterval = 0.5f;
		inactiveThreshold = 100;
		clientFailTimeout = 20;
		getServerIP = false;
		serverIP = "192.168.15.10";
		playerNames = new Hashtable();
		doNetworking = false;
		playerCount = 0;
	}

	public NetworkController()
	{
		InitializeFields();
	}

	/// <summary>
	/// A Player-tagged transform always counts as local when networking is off; with networking on,
	/// it counts only if this peer owns its networkView. Untagged transforms are never local.
	/// </summary>
	public static bool IsLocalPlayer(Transform t)
	{
		if (t.tag == "Player")
		{
			if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(main, "doNetworking")))
			{
				return true;
			}
			if (t.networkView.isMine)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fills the cache by scanning all Player-tagged objects; if several pass IsLocalPlayer, the
	/// last one found wins. When none match, the cache stays empty and that empty value is
	/// returned.
	/// </summary>
	public static Transform GetLocalPlayer()
	{
		if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(main, "localPlayer")))
		{
			int i = 0;
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			while (true)
			{
				if (i >= players.Length)
				{
					break;
				}
				if (IsLocalPlayer(players[i].transform))
				{
					RuntimeServices.SetProperty(main, "localPlayer", players[i].transform);
				}
				i++;
			}
		}
		return (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(main, "localPlayer"), typeof(Transform));
	}

	public static void StartServer(string gameName, int maxPlayers, string passwd)
	{
		RuntimeServices.SetProperty(main, "doNetworking", true);
		NetworkController.gameName = gameName;
		// Punchthrough is turned on only when the machine lacks a public address.
		Network.useNat = !Network.HavePublicAddress();
		print("Server NAT: " + Network.useNat);
		Network.InitializeServer(maxPlayers, 38038);
		Network.incomingPassword = passwd;
		// The host's comment field carries EncodeGameParams, the sex code plus the wolf name.
		MasterServer.RegisterHost(gameType, gameName, EncodeGameParams());
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowAlert", new object[1] { 4 }, typeof(MonoBehaviour));
		GameObject.Find("Theme-Music").transform.parent = null;
		// Must be set before LoadLevel, because OnLevelWasLoaded branches on it.
		startServer = true;
		Application.LoadLevel(mainGameLevel);
	}

	public void ClientConnect()
	{
		Network.Connect(serverIP, 38038, "testing");
	}

	/// <summary>
	/// Editor-only test path from F10. It removes the existing walker wolf and hosts a three-player
	/// test game without loading a level.
	/// </summary>
	public void StartServer()
	{
		UnityEngine.Object.Destroy(WolfWalker.singleton.gameObject);
		Network.useNat = !Network.HavePublicAddress();
		Network.InitializeServer(3, 38038);
		MasterServer.RegisterHost("WolfQuest_test", "Test game", EncodeGameParams());
	}

	public static void StartClientConnection(HostData data, string passwd)
	{
		RuntimeServices.SetProperty(main, "password", passwd);
		RuntimeServices.SetProperty(main, "doNetworking", true);
		hostData = data;
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowAlert", new object[1] { 4 }, typeof(MonoBehaviour));
		GameObject.Find("Theme-Music").transform.parent = null;
		startServer = false;
		Application.LoadLevel(mainGameLevel);
	}

	/// <summary>
	/// While no local player is cached, this tries to fill the cache and returns 0. On that call
	/// every entity counts as near, so ManageEntities leaves it enabled.
	/// </summary>
	public float DistanceFromLocalPlayer(Vector3 pos)
	{
		if (localPlayer)
		{
			return (pos - localPlayer.position).magnitude;
		}
		int i = 0;
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		while (true)
		{
			if (i >= players.Length)
			{
				break;
			}
			if (IsLocalPlayer(players[i].transform))
			{
				RuntimeServices.SetProperty(main, "localPlayer", players[i].transform);
			}
			i++;
		}
		return 0f;
	}

	public void AddStrangerWolvesToLexicon()
	{
		NPCPackDefinition[] packs = (NPCPackDefinition[])UnityEngine.Object.FindObjectsOfType(typeof(NPCPackDefinition));
		int i = 0;
		while (true)
		{
			if (i >= packs.Length)
			{
				break;
			}
			Lexicon.AddEntry(packs[i].name);
			i++;
		}
	}

	/// <summary>
	/// Toggles only the first SkinnedMeshRenderer and Animation in the entity's hierarchy; the
	/// GameObject stays active.
	/// </summary>
	public void SetEntityStatus(DeadState ent, bool stat)
	{
		if (ent.transform)
		{
			SkinnedMeshRenderer skinnedMeshRenderer = (SkinnedMeshRenderer)ent.GetComponentInChildren(typeof(SkinnedMeshRenderer));
			if (skinnedMeshRenderer)
			{
				skinnedMeshRenderer.enabled = stat;
			}
			Animation animation = (Animation)ent.GetComponentInChildren(typeof(Animation));
			if (animation)
			{
				animation.enabled = stat;
			}
		}
	}

	/// <summary>
	/// Skips the local player and dying entities. With the default threshold of 100, an entity 150
	/// units away is hidden and one 80 units away is shown. Inactive GameObjects are left
	/// untouched.
	/// </summary>
	public void ManageEntities()
	{
		UnityEngine.Component[] entities = (UnityEngine.Component[])UnityEngine.Object.FindObjectsOfType(typeof(DeadState));
		int i = 0;
		while (true)
		{
			if (i >= entities.Length)
			{
				break;
			}
			if (!RuntimeServices.EqualityOperator(entities[i].transform, RuntimeServices.GetProperty(main, "localPlayer")) && !((DeadState)entities[i]).IsDying())
			{
				if (this.DistanceFromLocalPlayer(entities[i].transform.position) > inactiveThreshold && entities[i].gameObject.active)
				{
					this.SetEntityStatus((DeadState)entities[i], stat: false);
				}
				else if (!(this.DistanceFromLocalPlayer(entities[i].transform.position) > inactiveThreshold) && entities[i].gameObject.active)
				{
					this.SetEntityStatus((DeadState)entities[i], stat: true);
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Index 5 is the dialog raised by TimeoutCheck and OnFailedToConnect; answering it drops the
	/// music, frees the cursor and returns to level 0.
	/// </summary>
	public void AlertDone(int ind)
	{
		if (ind == 5)
		{
			UnityEngine.Object.Destroy(GameObject.Find("Theme-Music"));
			Screen.lockCursor = false;
			Application.LoadLevel(0);
		}
	}

	/// <summary>
	/// Runs clientFailTimeout seconds after connecting. If no local player exists yet, or its
	/// camera still reports CameraAtStart, dialog 5 is shown and the controller is registered as
	/// its listener.
	/// </summary>
	public void TimeoutCheck()
	{
		Transform localPlayer = GetLocalPlayer();
		QuestAlert questAlert = (QuestAlert)UnityEngine.Object.FindObjectOfType(typeof(QuestAlert));
		questAlert.RegisterListener(gameObject);
		if (!localPlayer || RuntimeServices.ToBool(RuntimeServices.Invoke(localPlayer.GetComponent(typeof(WolfCamera)), "CameraAtStart", new object[0])))
		{
			questAlert.ShowDialog(5);
		}
	}

	public IEnumerator OnLevelWasLoaded(int lvl)
	{
		// The previous level's player and entities are gone, so the entity timer and the cache are
		// reset first.
		CancelInvoke("ManageEntities");
		localPlayer = null;
		if (!RuntimeServices.ToBool(main))
		{
			main = this;
		}
		else if (!RuntimeServices.EqualityOperator(main, this))
		{
			// Destroy is deferred to the end of the frame, so the duplicate still runs the rest of
			// this call.
			UnityEngine.Object.Destroy(gameObject);
		}
		if (GameObject.Find("Chat Window"))
		{
			chat = (ChatWindow)GameObject.Find("Chat Window").GetComponent(typeof(ChatWindow));
		}
		if (!mission)
		{
			mission = (MissionFSM)UnityEngine.Object.FindObjectOfType(typeof(MissionFSM));
		}
		// Client branch, flagged by StartClientConnection. It connects to the chosen host with the
		// stored password and arms the timeout.
		if (lvl == mainGameLevel && !startServer && doNetworking)
		{
			MasterServer.UnregisterHost();
			mission.SetMultiPlayer();
			AddStrangerWolvesToLexicon();
			Lexicon.AddEntry(hostData.gameName);
			Application.runInBackground = true;
			print("Client NAT: " + hostData.useNat);
			Network.useNat = hostData.useNat;
			Network.Connect(hostData.ip, 38038, (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(main, "password"), typeof(string)));
			Invoke("TimeoutCheck", clientFailTimeout);
		}
		else if (lvl == mainGameLevel && startServer && doNetworking)
		{
			mission.SetMultiPlayer();
			Application.runInBackground = true;
			if (chat)
			{
				chat.print("Main game level loaded.\n");
				chat.println("Initializing server...");
			}
			// The server wolf is spawned one frame after the load.
			yield return null;
			GameObject serverWolf = CreateNetworkWolf();
			serverWolf.name = "WolfPlayer (Server)";
			AddStrangerWolvesToLexicon();
			Lexicon.AddEntry(gameName);
			if (chat) ChatWindow.main.SetGameName(gameName);
			// Only the host here, and clients in OnConnectedToServer, start the repeating entity
			// check; single-player never does.
			InvokeRepeating("ManageEntities", entityManagementInterval, entityManagementInterval);
		}
		else if (lvl == mainGameLevel && !doNetworking)
		{
			MasterServer.UnregisterHost();
			mission.SetSinglePlayer();
			Application.runInBackground = false;
			yield return null;
			CreateOfflineWolf();
		}
		else if (lvl == 0)
		{
			MasterServer.UnregisterHost();
			doNetworking = false;
			if (Network.connections.Length > 0)
			{
				Network.Disconnect(5);
			}
		}
	}

	/// <summary>
	/// In networked sessions the mate is returned straight after Network.Instantiate, so only
	/// offline mates are registered with CompassController.
	/// </summary>
	public static GameObject CreateWolfMate(Vector3 pos, Quaternion rot)
	{
		GameObject mate = null;
		if (RuntimeServices.ToBool(RuntimeServices.GetProperty(main, "doNetworking")))
		{
			return (GameObject)Network.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(RuntimeServices.GetProperty(main, "wolfMate"), typeof(UnityEngine.Object)), pos, rot, 0);
		}
		mate = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(RuntimeServices.GetProperty(main, "wolfMate"), typeof(UnityEngine.Object)), pos, rot);
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(CompassController)), "RegisterMate", new object[1] { mate.transform }, typeof(MonoBehaviour));
		return mate;
	}

	public GameObject CreateOfflineWolf()
	{
		Transform spawnPoint = GameObject.Find("WolfPlayerSpawn").transform;
		GameObject wolf = (GameObject)UnityEngine.Object.Instantiate(wolfGhost, spawnPoint.position, spawnPoint.rotation);
		LevelData.singleton.playerWolf = wolf.transform;
		CompassController.main.SetTrackByObject(wolf);
		CompassRotate.main.SetTrackByObject(wolf.transform.Find("CompassDirection"));
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(WolfMeters)), "SetPlayerWolf", new object[1] { wolf }, typeof(MonoBehaviour));
		return wolf;
	}

	/// <summary>
	/// Does the same spawn and HUD wiring as CreateOfflineWolf, but uses network instantiation so
	/// peers see the wolf. It also seeds the localPlayer cache.
	/// </summary>
	public GameObject CreateNetworkWolf()
	{
		Transform spawnPoint = GameObject.Find("WolfPlayerSpawn").transform;
		GameObject wolf = (GameObject)Network.Instantiate(wolfGhost, spawnPoint.position, spawnPoint.rotation, 0);
		LevelData.singleton.playerWolf = wolf.transform;
		CompassController.main.SetTrackByObject(wolf);
		CompassRotate.main.SetTrackByObject(wolf.transform.Find("CompassDirection"));
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(WolfMeters)), "SetPlayerWolf", new object[1] { wolf }, typeof(MonoBehaviour));
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowDialog", new object[1] { 3 }, typeof(MonoBehaviour));
		RuntimeServices.SetProperty(main, "localPlayer", wolf.transform);
		return wolf;
	}

	/// <summary>
	/// For example, a saved Wolf Sex of 1 and the name Grey give "FL;Grey", while 0 or an unset
	/// pref gives "ML;Grey".
	/// </summary>
	public static string EncodeGameParams()
	{
		return ((PlayerPrefs.GetInt("Wolf Sex", 0) != 0) ? "FL" : "ML") + ";" + localWolfName;
	}

	public void OnApplicationQuit()
	{
		if (doNetworking && Network.isServer)
		{
			MasterServer.UnregisterHost();
		}
	}

	/// <summary>
	/// Shown after F11: it edits serverIP, and pressing Connect hides the field and calls
	/// ClientConnect.
	/// </summary>
	public void OnGUI()
	{
		if (getServerIP)
		{
			GUILayout.BeginHorizontal();
			this.serverIP = GUILayout.TextField(this.serverIP);
			if (GUILayout.Button("Connect"))
			{
				this.getServerIP = false;
				this.ClientConnect();
			}
			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// DontDestroyOnLoad keeps the controller across levels. The first instance becomes main and
	/// any later one is destroyed.
	/// </summary>
	public void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		if (GameObject.Find("Chat Window"))
		{
			chat = (ChatWindow)GameObject.Find("Chat Window").GetComponent(typeof(ChatWindow));
		}
		doNetworking = false;
		if (!RuntimeServices.ToBool(main))
		{
			main = this;
		}
		else
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		mission = (MissionFSM)UnityEngine.Object.FindObjectOfType(typeof(MissionFSM));
	}

	/// <summary>
	/// Debug hotkeys work only in the editor. F10 hosts, F11 shows the IP field, and F12 spawns a
	/// black test mate of the opposite sex 5 units ahead of the player.
	/// </summary>
	public void Update()
	{
		if (!Application.isEditor)
		{
			return;
		}
		if (Input.GetKeyDown("f10"))
		{
			print("Start network server");
			this.StartServer();
		}
		if (Input.GetKeyDown("f11"))
		{
			print("Connect to server");
			this.getServerIP = true;
		}
		if (Input.GetKeyDown("f12"))
		{
			print("Creating mate");
			WolfWalker.singleton.mate = CreateWolfMate(WolfWalker.singleton.transform.position + WolfWalker.singleton.transform.TransformDirection(Vector3.forward) * 5, WolfWalker.singleton.transform.rotation);
			Physiology matePhys = (Physiology)WolfWalker.singleton.mate.GetComponent(typeof(Physiology));
			Physiology playerPhys = (Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology));
			matePhys.sex = ((playerPhys.sex == Sex.Male) ? Sex.Female : Sex.Male);
			matePhys.creatureName = "Test mate";
			WolfPelts wolfPelts = (WolfPelts)matePhys.GetComponentInChildren(typeof(WolfPelts));
			wolfPelts.SetPeltColor(Color.black, matePhys.transform);
			wolfPelts.SetPeltTexture(2, matePhys.transform);
		}
	}

	public void OnPlayerConnected(NetworkPlayer player)
	{
		chat.print("Remote player connected from: " + player.ipAddress + "\n");
		int playerNumber = playerCount;
		playerCount = playerNumber + 1;
		Debug.Log("Player " + playerNumber + " connected from " + player.ipAddress + ":" + player.port);
	}

	public void OnServerInitialized()
	{
		print("Initializing server...");
		Lexicon.AddEntry(localWolfName);
		if (chat)
		{
			chat.print("Server initialized and ready\n");
		}
	}

	/// <summary>
	/// On the server, this looks up the registered name, falling back to "No name", and removes the
	/// player's network objects and RPCs. A frame later it tells the others through a buffered RPC.
	/// </summary>
	public IEnumerator OnPlayerDisconnected(NetworkPlayer player)
	{
		string playerName = (string)RuntimeServices.Coerce(playerNames[player], typeof(string));
		if (playerName == null)
		{
			playerName = "No name";
		}
		chat.print("Remote player " + playerName + " disconnected\n");
		Debug.Log("Clean up after player " + player);
		Network.DestroyPlayerObjects(player);
		Network.RemoveRPCs(player);
		yield return null;
		networkView.RPC("PlayerDisconnectMessage", RPCMode.OthersBuffered, playerName);
	}

	/// <summary>
	/// On the client, this spawns its own wolf and then sends its name with a buffered RPC, so
	/// players who join later also receive it and fill their playerNames.
	/// </summary>
	public void OnConnectedToServer()
	{
		Debug.Log("Connected to server, loaded level: " + Application.loadedLevel);
		ChatWindow.main.SetGameName(hostData.gameName);
		chat.print("Connected to server: " + hostData.gameName + "\n");
		GameObject clientWolf = this.CreateNetworkWolf();
		clientWolf.name = "WolfPlayer (Client)";
		Lexicon.AddEntry(localWolfName);
		this.networkView.RPC("OnRegisterClientData", RPCMode.OthersBuffered, Network.player, localWolfName);
		InvokeRepeating("ManageEntities", entityManagementInterval, entityManagementInterval);
	}

	/// <summary>
	/// Any disconnect stops the entity timer, shows the alert and returns to level 0.
	/// </summary>
	public void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		Debug.Log("Disconnected from server: " + info);
		Screen.lockCursor = false;
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowAlert", new object[1] { 4 }, typeof(MonoBehaviour));
		UnityEngine.Object.Destroy(GameObject.Find("Theme-Music"));
		CancelInvoke("ManageEntities");
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Cancels the pending TimeoutCheck so that dialog 5 is raised only here, and registers the
	/// controller so that AlertDone can handle the answer.
	/// </summary>
	public void OnFailedToConnect(NetworkConnectionError error)
	{
		Debug.Log("Could not connect to server: " + error);
		CancelInvoke("TimeoutCheck");
		((QuestAlert)UnityEngine.Object.FindObjectOfType(typeof(QuestAlert))).RegisterListener(gameObject);
		_ = UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowDialog", new object[1] { 5 }, typeof(MonoBehaviour));
	}

	[RPC]
	public void PlayerDisconnectMessage(string nm)
	{
		chat.print(nm + " Disconnected\n");
	}

	[RPC]
	public void OnRegisterClientData(NetworkPlayer player, string nm)
	{
		chat.print("Player " + nm + " registered\n");
		playerNames[player] = nm;
		Lexicon.AddEntry(nm);
	}

	public void Main()
	{
	}
}
