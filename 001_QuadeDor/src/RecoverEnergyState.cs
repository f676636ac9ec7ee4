using UnityEngine;

public class RecoverEnergyState : CreatureStateBase {
	// Use the StateBase reference, so it can be SwitchToState
	// using several FSMs.
	public override string StateName() {
		return "RecoverEnergy";
	}
	
	public override void Enter(GameObject go) { 
		base.Enter(go);
	}
	
	public override void Exit(GameObject go) { 
		base.Exit(go);
	}
	
	/// <summary>
	/// Message receiver: any recovery reverts to the previous state, whatever the fraction.
	/// </summary>
	void OnRecoveredEnergy(float energyFraction) {
		fsm.RevertToPreviousState();
	}
	
	public override void Execute(GameObject go) { 
		base.Execute(go);
	}
}
