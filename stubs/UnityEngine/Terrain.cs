// Stand-in for Unity's Terrain and TerrainData: a flat terrain of a given size, its height and the settings the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		static readonly List<Terrain> made = new List<Terrain>();

		public TerrainData terrainData;
		public float treeDistance = 5000;
		public float treeBillboardDistance = 50;
		public float treeCrossFadeLength = 5;
		public float detailObjectDistance = 80;
		public float basemapDistance = 1000;
		public float heightmapPixelError = 5;
		public int heightmapMaximumLOD;

		public Terrain() { made.Add(this); }

		// The most recently made terrain that is enabled on an active scene object.
		public static Terrain activeTerrain
		{
			get
			{
				made.RemoveAll(t => t.destroyed);
				for (int i = made.Count - 1; i >= 0; i--)
				{
					GameObject go = made[i].go;
					if (go != null && !go.isAsset && go.activeFlag && made[i].enabledFlag) return made[i];
				}
				return null;
			}
		}

		// Height of the surface above the terrain's own position, as Unity's SampleHeight.
		public float SampleHeight(Vector3 worldPosition) { return terrainData ? terrainData.flatHeight : 0; }

		// World height of the active terrain's surface under p, when p lies within its extent.
		internal static bool GroundAt(Vector3 p, out float y)
		{
			y = 0;
			Terrain t = activeTerrain;
			if (!t || !t.terrainData) return false;
			Vector3 o = t.transform.position, size = t.terrainData.size;
			if (p.x < o.x || p.x > o.x + size.x || p.z < o.z || p.z > o.z + size.z) return false;
			y = o.y + t.terrainData.flatHeight;
			return true;
		}
	}

	public class TerrainData : Object
	{
		public Vector3 size;
		public float flatHeight;
		public Texture2D lightmap;

		public float GetInterpolatedHeight(float x, float y) { return flatHeight; }
		public Vector3 GetInterpolatedNormal(float x, float y) { return Vector3.up; }
	}
}
