using UnityEngine;

// The base of every state that a StateMachine runs.
public abstract class StateBase : MonoBehaviour
{
	// The machine this state belongs to: the enabled StateMachine on this object (the mate also carries a
	// disabled WolfFSM), else the first one on it, else its parent's (the music tracks).
	protected StateMachine fsm
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component[] machines = t.GetComponents(typeof(StateMachine));
				foreach (StateMachine m in machines)
					if (m.enabled) return m;
				if (machines.Length > 0) return (StateMachine)machines[0];
			}
			return null;
		}
	}

	public abstract string StateName();
	public abstract void Enter(GameObject go);
	public abstract void Execute(GameObject go);
	public abstract void Exit(GameObject go);
}
