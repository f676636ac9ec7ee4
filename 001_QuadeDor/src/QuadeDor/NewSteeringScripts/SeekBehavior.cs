/// <summary>
/// Two seek modes: SEEK is pinned to zero and ARRIVE follows as one.
/// </summary>
public enum SeekBehavior
{
	SEEK = 0,
	ARRIVE
}
