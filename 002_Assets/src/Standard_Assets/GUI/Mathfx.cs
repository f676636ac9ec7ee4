using UnityEngine;

public static class Mathfx
{
	// A hop that bounces back down and dies out as t goes from 0 to 1.
	public static float Bounce(float t)
	{
		t = Mathf.Clamp01(t);
		return Mathf.Abs(Mathf.Sin(4 * Mathf.PI * t)) * (1 - t);
	}

	public static float LerpWithStyle(float from, float to, float t, LerpStyle style)
	{
		return Mathf.Lerp(from, to, t);
	}
}
