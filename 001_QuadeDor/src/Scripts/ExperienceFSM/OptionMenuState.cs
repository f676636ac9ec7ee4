using UnityEngine;

// Held while the options menu is open in a multiplayer game (the game does not pause there).
public class OptionMenuState : StateBase {
	public override string StateName() {
		return "OptionMenu";
	}

	public override void Enter(GameObject go) { }
	public override void Exit(GameObject go) { }
	public override void Execute(GameObject go) { }
}
