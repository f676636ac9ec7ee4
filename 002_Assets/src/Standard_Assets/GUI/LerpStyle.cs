/// <summary>
/// Single style; Mathfx.LerpWithStyle ignores it and always lerps linearly.
/// </summary>
public enum LerpStyle
{
	Linear
}
