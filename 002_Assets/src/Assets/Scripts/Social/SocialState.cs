/// <summary>
/// Ten social phases, with None fixed at zero and Dead last at nine.
/// </summary>
public enum SocialState
{
	None = 0,
	Player,
	PlayerAction,
	Npc,
	NpcAction,
	Animate,
	FinishAnimate,
	Check,
	Finish,
	Dead
}
