// Stand-in for Unity's rendering objects as plain data: cameras, lights, renderers, materials, textures, particles, settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float depth;
		public float farClipPlane = 1000;
		// The viewport, 0..1 of the screen.
		public Rect rect = new Rect(0, 0, 1, 1);

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (!go.activeFlag || go.tag != "MainCamera") continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }

		// Perspective projection from the camera's pose: x and y 0..1 over the viewport, z the distance along forward.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			Rect px = pixelRect;
			float halfHeight = z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = px.height > 0 ? px.width / px.height : 1;
			return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect px = pixelRect;
			return new Vector3(px.x + v.x * px.width, px.y + v.y * px.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect px = pixelRect;
			return new Vector3(px.width != 0 ? (p.x - px.x) / px.width : 0, px.height != 0 ? (p.y - px.y) / px.height : 0, p.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
	}

	public enum QualityLevel { Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5 }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Always true here, whatever the hardware, where Unity reports what the device supports.
		/// </summary>
		public static bool supportsImageEffects { get { return true; } }
		/// <summary>
		/// A fixed name here, where Unity reports the actual graphics device.
		/// </summary>
		public static string graphicsDeviceName { get { return "Stand-in"; } }
	}

	public class Texture : Object
	{
		internal int w, h;
		internal Texture() { }
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// A texture's pixels: clear until set (placeholder art is blank); reads clamp to the edges, as Unity's.
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; }
		public Color GetPixel(int x, int y)
		{
			if (pixels == null) return Color.clear;
			return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (pixels == null) pixels = new Color[w * h];
			pixels[y * w + x] = color;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		internal Material() { }
	}

	public class Renderer : Component, IEngineCopied
	{
		Material[] mats;
		public bool enabled = true;

		// This renderer's own material, made on first use.
		Material[] Mats()
		{
			if (mats == null || mats.Length == 0) mats = new Material[] { new Material { name = name + " (Instance)" } };
			return mats;
		}
		public Material material { get { return Mats()[0]; } set { Mats()[0] = value; } }
		public Material[] materials
		{
			get { return (Material[])Mats().Clone(); }
			set { mats = value != null ? (Material[])value.Clone() : null; }
		}

		void IEngineCopied.CopyTo(Object copy, Dictionary<Object, Object> map)
		{
			if (mats != null) ((Renderer)copy).mats = (Material[])mats.Clone();
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy;
	}

	// Particles are born at the emitter with maxEnergy seconds to live, move by their velocity and die when it runs out.
	public class ParticleEmitter : Component
	{
		readonly List<Particle> live = new List<Particle>();
		float emitDebt;
		internal float emissionRate = 50;

		public bool emit = true;
		public float maxEnergy = 3;

		public Particle[] particles
		{
			get { return live.ToArray(); }
			set { live.Clear(); if (value != null) live.AddRange(value); }
		}

		/// <summary>
		/// New particles start at the emitter with zero velocity and exactly maxEnergy, whereas
		/// Unity's legacy emitter draws energy between minEnergy and maxEnergy and gives particles
		/// its set velocities.
		/// </summary>
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				live.Add(new Particle { position = transform.position, energy = maxEnergy });
		}
		public void ClearParticles() { live.Clear(); }

		internal override void Tick(float dt)
		{
			int kept = 0;
			for (int i = 0; i < live.Count; i++)
			{
				Particle p = live[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				if (p.energy > 0) live[kept++] = p;
			}
			live.RemoveRange(kept, live.Count - kept);
			if (!emit) { emitDebt = 0; return; }
			emitDebt += emissionRate * dt;
			int n = (int)emitDebt;
			emitDebt -= n;
			Emit(n);
		}
	}
}
