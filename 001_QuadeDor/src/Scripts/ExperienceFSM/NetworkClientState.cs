using UnityEngine;

// Held while this game is a network client: the server runs the missions.
public class NetworkClientState : StateBase {
	public override string StateName() {
		return "NetworkClient";
	}

	public override void Enter(GameObject go) { }
	public override void Exit(GameObject go) { }
	public override void Execute(GameObject go) { }
}
