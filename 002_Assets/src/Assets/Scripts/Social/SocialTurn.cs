/// <summary>
/// Two turn values: Player is zero and Npc is one.
/// </summary>
public enum SocialTurn
{
	Player,
	Npc
}
