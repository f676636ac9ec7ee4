// The stand-in's "screen": a text dump of what the last frame drew, where the camera is, and what is shown in the world.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static string ScreenText()
		{
			StringBuilder s = new StringBuilder();
			s.AppendLine("== frame " + Time.frameCount + ", time " + Time.time.ToString("F1") + "s, level " + Application.loadedLevel);
			foreach (string line in GUI.LastFrame) s.AppendLine(line);
			Camera cam = Camera.main;
			if (cam) s.AppendLine("Camera at " + cam.transform.position + " looking " + cam.transform.forward);
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeFlag) continue;
				Renderer r = go.GetComponent<Renderer>();
				if (!r || !r.enabled) continue;
				Animation anim = go.GetComponentInChildren<Animation>();
				string clip = anim && anim.enabled ? anim.PlayingClipName() : null;
				Transform root = go.transform.root;
				string name = root == go.transform ? go.name : root.name + "/" + go.name;
				s.AppendLine("  " + name + " at " + go.transform.position + (clip != null ? " playing " + clip : ""));
			}
			return s.ToString();
		}
	}
}
