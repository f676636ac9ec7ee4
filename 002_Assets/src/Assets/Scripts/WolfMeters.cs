using System;
using System.Collections;
using UnityEngine;

/* WolfMeters
	The player's HUD on "Wolf Displays": the wolf's name, health and energy,
	the mate's health and the "already full" notice. It also tells the
	registered listeners which wolf is the player's.
*/
[Serializable]
public class WolfMeters : MonoBehaviour
{
	public Rect area = new Rect(10, 10, 220, 130);			// Where the meters are drawn
	public string fullMessage = "You are already full";
	public float fullMessageTime = 1.0f;					// How long the full notice shows

	private float health = 1;								// Fractions, 0..1
	private float energy = 1;
	private float mateHealth = 1;
	private string wolfName = string.Empty;
	private bool hasMate = false;
	private bool showFull = false;
	private GameObject uiCam;								// The HUD is off while it is inactive
	private ArrayList listeners = new ArrayList();

	public void Start()
	{
		uiCam = GameObject.Find("UI Camera");
	}

	public void SetHealth(object percent)
	{
		health = Convert.ToSingle(percent);
	}

	public void SetEnergy(object percent)
	{
		energy = Convert.ToSingle(percent);
	}

	public void SetName(string nm)
	{
		wolfName = nm;
	}

	public void SetMateStatus(bool status)
	{
		hasMate = status;
	}

	// The mate's health fraction.
	public void SetStatusAlpha(object percent)
	{
		mateHealth = Convert.ToSingle(percent);
	}

	public IEnumerator ShowFullMessage()
	{
		showFull = true;
		yield return new WaitForSeconds(fullMessageTime);
		showFull = false;
	}

	// Listeners get SetWolf with each new player wolf.
	public void RegisterListener(GameObject listener)
	{
		listeners.Add(listener);
	}

	public void SetPlayerWolf(GameObject wolf)
	{
		foreach (GameObject listener in listeners)
			listener.SendMessage("SetWolf", wolf);
	}

	public void OnGUI()
	{
		if (uiCam && !uiCam.active)
			return;

		GUILayout.BeginArea(area);
		GUILayout.Label(wolfName);
		GUILayout.Label("Health " + Percent(health));
		GUILayout.Label("Energy " + Percent(energy));
		if (hasMate)
			GUILayout.Label("Mate: health " + Percent(mateHealth));
		if (showFull)
			GUILayout.Label(fullMessage);
		GUILayout.EndArea();
	}

	private string Percent(float fraction)
	{
		return Mathf.RoundToInt(fraction * 100) + "%";
	}
}
