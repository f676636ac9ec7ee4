/// <summary>
/// Male is explicitly stored as zero and Female as one.
/// </summary>
public enum Sex
{
	Male = 0,
	Female = 1
}
