/*
 * Named DefendCarcass state holding a carcass transform; enter, exit and execute do nothing.
 */
using UnityEngine;

public class DefendCarcassState : StateBase {

	public Transform carcass;

	public override string StateName() {
		return "DefendCarcass";
	}

	public override void Enter(GameObject go) {}
	public override void Exit(GameObject go) {}
	public override void Execute(GameObject go) {}
}
