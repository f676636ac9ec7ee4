using System.Collections;
using UnityEngine;

// The pack's rally in multiplayer, on "RallyManager". Every peer hears every wolf's howl,
// bow and tail wag (the ghosts replay them). A howl calls a rally; a wolf that howls, bows
// or wags near the caller while the rally lasts answers it and joins. The chat tells it.
[System.Serializable]
public class Rally : MonoBehaviour
{
	public float rallyRange = 60;							// How near the caller a wolf must be to answer
	public float rallyTime = 30;							// How long a rally lasts

	private GameObject caller;
	private float rallyEndTime;
	private ArrayList pack = new ArrayList();				// The caller and the wolves that answered

	// A howl: calls a rally, unless it answers one that is still on.
	public void StartRally(GameObject wolf)
	{
		if (IsRallying() && wolf != caller)
			return;

		caller = wolf;
		rallyEndTime = Time.time + rallyTime;
		pack = new ArrayList();
		pack.Add(wolf);
		ChatWindow.main.println(WolfName(wolf) + " howls a rally!");
	}

	// A howl, bow or tail wag.
	public void RegisterAffiliativeBehavior(GameObject wolf)
	{
		if (IsRallying() && !pack.Contains(wolf)
			&& (wolf.transform.position - caller.transform.position).magnitude < rallyRange)
		{
			pack.Add(wolf);
			ChatWindow.main.println(WolfName(wolf) + " answers " + WolfName(caller) + "'s rally (" + pack.Count + " wolves gathered)");
		}
	}

	private bool IsRallying()
	{
		return caller && Time.time < rallyEndTime;
	}

	private string WolfName(GameObject wolf)
	{
		return ((PlayerNameDisplay)wolf.GetComponent(typeof(PlayerNameDisplay))).wolfName;
	}
}
