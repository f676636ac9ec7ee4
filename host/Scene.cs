// Small helpers the level builders share: objects, skins, placeholder art and the game's text files.
using System.IO;
using UnityEngine;

public static class Scene
{
	// A new object at a local position under parent (null: at the root).
	public static GameObject Make(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}
	public static GameObject Make(string name, Transform parent) { return Make(name, parent, Vector3.zero); }
	public static GameObject Make(string name, Vector3 position) { return Make(name, null, position); }
	public static GameObject Make(string name) { return Make(name, null, Vector3.zero); }

	// A sphere trigger of this radius on go.
	public static SphereCollider Trigger(GameObject go, float radius)
	{
		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = radius;
		return trigger;
	}

	// Art is not written: blank placeholders named after what they stand for.
	public static Texture2D Texture(string name) { return new Texture2D(4, 4) { name = name }; }
	public static Texture2D[] Textures(string prefix, int count)
	{
		Texture2D[] list = new Texture2D[count];
		for (int i = 0; i < count; i++) list[i] = Texture(prefix + i);
		return list;
	}
	// A colour ramp the game samples by pixel (the customizer's gray and tint sliders): width pixels from one colour to the other.
	public static Texture2D Ramp(string name, int width, Color from, Color to)
	{
		Texture2D ramp = new Texture2D(width, 2) { name = name };
		for (int x = 0; x < width; x++)
			for (int y = 0; y < 2; y++) ramp.SetPixel(x, y, Color.Lerp(from, to, x / (float)(width - 1)));
		return ramp;
	}
	public static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	// The art the game loads by path from its Resources folder (Resources.Load without a type): placeholders of that name.
	public static void RegisterResources()
	{
		foreach (string name in new string[] { "keyboard_singleplayer", "keyboard_multiplayer", "wolf_logo_icon",
			"carcass_bones", "carcass_eaten", "carcass_opened", "carcass_whole" })
			Resources.Registered[name] = Texture(name);
		foreach (string name in new string[] { "Sounds/pop4", "Sounds/click" })
			Resources.Registered[name] = Clip(Path.GetFileName(name));
	}

	// The game's skin: window and button styles, and numbered custom styles with placeholder backgrounds.
	public static GUISkin Skin(string name)
	{
		GUISkin skin = new GUISkin { name = name };
		skin.customStyles = new GUIStyle[40];
		for (int i = 0; i < skin.customStyles.Length; i++)
		{
			GUIStyle style = new GUIStyle { name = "style" + i };
			style.normal.background = Texture(name + " style" + i);
			style.hover.background = style.normal.background;
			skin.customStyles[i] = style;
		}
		return skin;
	}

	// A text file that ships with the game (Game/Resources/NAME.txt).
	public static TextAsset Text(string name)
	{
		return new TextAsset(File.ReadAllText(Path.Combine(Resources.Folder, name + ".txt"))) { name = name };
	}
}
