// Stand-in for UnityEngine.GUILayout: the same recorded controls as GUI, without geometry (areas, groups and options are accepted and ignored).
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		/// <summary>
		/// The scroll position comes back unchanged, so nothing in this stub ever scrolls, unlike
		/// Unity, which returns the position as the user has moved it.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label: " + text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label: " + text); }

		// An empty box shows its style's name, as such boxes draw the style's picture.
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box: " + text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Record("Box: " + (string.IsNullOrEmpty(text) && style != null && style.name != "" ? "(" + style.name + ")" : text));
		}
		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Box: " + GUI.NameOf(image)); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(value, text); }

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return GUI.Toolbar(selected, texts); }
		public static int Toolbar(int selected, Texture[] images, GUIStyle style, params GUILayoutOption[] options)
		{
			string[] names = new string[images.Length];
			for (int i = 0; i < images.Length; i++) names[i] = GUI.NameOf(images[i]);
			return GUI.Toolbar(selected, names);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.Slider(value, leftValue, rightValue); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { return GUI.Slider(value, leftValue, rightValue); }
		public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options) { return GUI.Slider(value, topValue, bottomValue); }

		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Text(text, -1, false, "TextField"); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Text(text, maxLength, false, "TextField"); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.Text(text, maxLength, false, "TextField"); }
	}
}
