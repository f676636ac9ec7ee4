// The layers the levels give terrain, obstacles, scents and action zones.
public static class Layers
{
	public static int scape = 8;
	public static int obstacles = 9;
	public static int scent = 10;
	public static int actionZones = 11;

	/// <summary>
	/// Sets one bit per layer. For example, (8, 9) gives 256 + 512 = 768.
	/// </summary>
	public static int CreateInclusiveMask(params int[] layers)
	{
		int mask = 0;
		foreach (int layer in layers)
			mask |= 1 << layer;
		return mask;
	}
}
