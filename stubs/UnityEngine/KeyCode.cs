// Stand-in for UnityEngine.KeyCode and the key names Input uses for them.
namespace UnityEngine
{
	/// <summary>
	/// Only some of Unity's key codes are defined here; the numbers given match Unity's.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	static class KeyNames
	{
		internal static string Of(KeyCode code)
		{
			string n = code.ToString();
			if (code >= KeyCode.Alpha0 && code <= KeyCode.Alpha9) return n.Substring(5);
			if (code >= KeyCode.UpArrow && code <= KeyCode.LeftArrow) return n.Replace("Arrow", "").ToLowerInvariant();
			if (code >= KeyCode.Mouse0 && code <= KeyCode.Mouse2) return "mouse " + n.Substring(5);
			if (code >= KeyCode.RightShift && code <= KeyCode.LeftAlt)
				return (n.StartsWith("Left") ? "left " + n.Substring(4) : "right " + n.Substring(5)).ToLowerInvariant();
			return n.ToLowerInvariant();
		}
	}
}
