/*
 * Shows, while doConnectionTester is set, a live readout of Unity's legacy NAT connection test and
 * sets Network.useNat from the result. OnGUI polls Network.TestConnection on every GUI pass and
 * maps each ConnectionTesterStatus to a label. It keeps two flags across passes: filterNATHosts,
 * set once punchthrough proves impossible, and doneProbingPublicIP, which makes a blocked public
 * port trigger a single NAT probe. The Retest button clears that probe flag and forces a fresh
 * test.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class NetworkTester : MonoBehaviour
{
	private bool filterNATHosts;

	private bool doneProbingPublicIP;

	private int serverPort;

	public bool doConnectionTester;

	void InitializeFields()
	{
		filterNATHosts = false;
		doneProbingPublicIP = false;
		// Used only in the labels; NetworkController hosts and connects on this same port number.
		serverPort = 38038;
		doConnectionTester = false;
	}

	public NetworkTester()
	{
		InitializeFields();
	}

	public void OnGUI()
	{
		if (!doConnectionTester)
		{
			return;
		}
		// TestConnection is asynchronous and can report Undetermined until it finishes, so the
		// label may change over several frames.
		ConnectionTesterStatus connectionTesterStatus = Network.TestConnection();
		if (connectionTesterStatus == ConnectionTesterStatus.Error)
		{
			GUILayout.Label("Problem determining NAT capabilities");
		}
		else if (connectionTesterStatus == ConnectionTesterStatus.Undetermined)
		{
			GUILayout.Label("Undetermined NAT capabilities");
		}
		else if (connectionTesterStatus == ConnectionTesterStatus.PrivateIPNoNATPunchthrough)
		{
			GUILayout.Label("Cannot do NAT punchthrough, " + "filtering NAT enabled hosts for client connections, " + "impossible to run a server.");
			filterNATHosts = true;
			Network.useNat = false;
		}
		else if (connectionTesterStatus == ConnectionTesterStatus.PrivateIPHasNATPunchThrough)
		{
			// With the probe flag set, this result follows a blocked-port probe, so the label
			// explains the firewall instead of plain punchthrough support.
			if (doneProbingPublicIP)
			{
				GUILayout.Label("Non-connectable public IP address (port " + serverPort + " blocked), NAT punchthrough can circumvent the firewall.");
			}
			else
			{
				GUILayout.Label("NAT punchthrough capable. " + "Enabling NAT punchthrough functionality.");
			}
			Network.useNat = true;
		}
		else if (connectionTesterStatus == ConnectionTesterStatus.PublicIPIsConnectable)
		{
			GUILayout.Label("Directly connectable public IP address.");
			Network.useNat = false;
		}
		else if (connectionTesterStatus == ConnectionTesterStatus.PublicIPPortBlocked)
		{
			GUILayout.Label("Non-connectble public IP address (port " + serverPort + " blocked), running a server is impossible.");
			Network.useNat = false;
			// The flag limits the NAT probe to one run per test cycle; without it, a new probe
			// would start on every GUI pass.
			if (!doneProbingPublicIP)
			{
				connectionTesterStatus = Network.TestConnectionNAT();
				doneProbingPublicIP = true;
			}
		}
		else if (connectionTesterStatus == ConnectionTesterStatus.PublicIPNoServerStarted)
		{
			GUILayout.Label("Public IP address but server not initialized, " + "it must be started to check server accessibility.");
			Network.useNat = false;
		}
		if (GUILayout.Button("Retest connection"))
		{
			Debug.Log("Redoing connection test");
			// Clearing the flag lets a blocked port trigger another NAT probe after the forced
			// retest.
			doneProbingPublicIP = false;
			connectionTesterStatus = Network.TestConnection(true);
		}
	}

	public void Main()
	{
	}
}
