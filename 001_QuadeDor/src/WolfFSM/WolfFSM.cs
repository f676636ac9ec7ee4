using UnityEngine;

// The state machine of a player's wolf. The local player's wolf is steered by its
// PlayerControlState; other players' wolves rest in the null state. The mate prefab
// carries a disabled one, so every receiver here ignores a disabled machine.
public class WolfFSM : CreatureFSM {
	public float exitSceneDistance = 30.0f; // how far the wolf walks off when it runs from a stranger
	
	private PlayerControlState playerControl;
	private SeekState seek;
	private NullState nulls;
	private DeadState dead;
	private WolfWalker walker;
	private bool playerControlled;
	private GameObject exitTarget;
	
	void Awake() {
		playerControl = (PlayerControlState)GetComponent(typeof(PlayerControlState));
		seek = (SeekState)GetComponent(typeof(SeekState));
		nulls = (NullState)GetComponent(typeof(NullState));
		dead = (DeadState)GetComponent(typeof(DeadState));
		walker = (WolfWalker)GetComponent(typeof(WolfWalker));
	}
	
	void Start() {
		Initialize();
		
		// nobody took control of this wolf: it is another player's
		if( !CurrentState() ) {
			SetCurrentState(nulls);
			nulls.Enter(gameObject);
		}
	}
	
	// Called by the WolfWalker of the local player's wolf.
	public void SetPlayerControlled() {
		playerControlled = true;
		SetCurrentState(playerControl);
		playerControl.Enter(gameObject);
	}
	
	void Update() {
		UpdateFSM();
		
		// after a social encounter the controls come back with the walker
		if( playerControlled && IsInState(nulls) && walker.enabled ) {
			ChangeState(playerControl);
		}
		
		// a stranger that walked off has left the scene (its encounter waits until it is gone)
		if( !playerControlled && IsInState(seek) && seek.HasArrived() ) {
			Destroy(exitTarget);
			Destroy(gameObject);
		}
	}
	
	// Sent by a dead creature the wolf is biting.
	void StopBitingMe(Transform sender) {
		if( !enabled ) return;
		walker.InterruptBite();
	}
	
	// After "Run" in a social encounter (or a stranger told to leave): the wolf turns its back and walks off.
	public void ExitScene() {
		if( !enabled ) return;
		if( !exitTarget ) exitTarget = new GameObject("Wolf Exit Target");
		exitTarget.transform.position = transform.position - transform.TransformDirection(Vector3.forward) * exitSceneDistance;
		seek.SetSeekTarget(exitTarget.transform, true);
		ChangeState(seek);
	}
	
	// Ends the walk; the wolf waits until the encounter gives the controls back.
	public void NullState() {
		if( !enabled ) return;
		ChangeState(nulls);
	}
	
	void Death() {
		if( !enabled ) return;
		CancelInvoke();
		
		// the mission reads the position of this wolf's PlayerControlState, which the dead state removes
		if( playerControlled ) {
			MissionFSM.main.RegisterEvent(MissionFSM.Event.PlayerWolfDied);
		}
		ChangeState(dead);
	}
}
