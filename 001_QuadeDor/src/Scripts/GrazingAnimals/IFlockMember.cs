/// <summary>
/// Lets an object be given, and report back, its FlockBase.
/// </summary>
public interface IFlockMember
{
	void SetFlock(FlockBase flock);
	FlockBase GetFlock();
}
