/// <summary>
/// Seven flash styles, valued zero through six in declared order.
/// </summary>
public enum FlashStyle
{
	Grow,
	Bounce,
	Blink,
	Wiggle,
	Gold,
	Green,
	Red
}
