/// <summary>
/// Five creature kinds, numbered zero to four in declared order.
/// </summary>
public enum CreatureType
{
	Wolf,
	Elk,
	Hare,
	Coyote,
	Grizzly
}
