/// <summary>
/// Splits creatures into PlayerWolf, value zero, and Prey, value one.
/// </summary>
public enum CreatureClass
{
	PlayerWolf,
	Prey
}
