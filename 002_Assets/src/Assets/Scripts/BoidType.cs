/// <summary>
/// Only one boid kind exists here: CubitBoid, with value zero.
/// </summary>
public enum BoidType
{
	CubitBoid
}
