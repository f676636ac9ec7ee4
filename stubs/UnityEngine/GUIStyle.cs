// Stand-in for UnityEngine.GUISkin, GUIStyle, GUIStyleState and RectOffset: named styles as plain data.
namespace UnityEngine
{
	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		internal GUIStyle FindStyle(string styleName)
		{
			// Only button, window and customStyles are searched here. Unity's skin also holds box,
			// label, textField and its other built-in styles, and in this stub those names are not
			// found.
			if (string.Equals(styleName, button.name, System.StringComparison.OrdinalIgnoreCase)) return button;
			if (string.Equals(styleName, window.name, System.StringComparison.OrdinalIgnoreCase)) return window;
			foreach (GUIStyle s in customStyles)
				if (s != null && string.Equals(styleName, s.name, System.StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}

	public class GUIStyle
	{
		public string name = "";
		public RectOffset padding = new RectOffset();
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
		public float fixedHeight;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			padding = new RectOffset { left = other.padding.left, right = other.padding.right, top = other.padding.top, bottom = other.padding.bottom };
			normal = new GUIStyleState { background = other.normal.background };
			hover = new GUIStyleState { background = other.hover.background };
			fixedHeight = other.fixedHeight;
		}

		// A style named in a control call is looked up in the current skin.
		public static implicit operator GUIStyle(string str) { return GUI.skin.FindStyle(str) ?? new GUIStyle { name = str }; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}
}
