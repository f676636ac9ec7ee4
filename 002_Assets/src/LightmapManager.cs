/*
 * Sets one of the listed textures as the terrain lightmap, choosing defaultLightmap in Awake.
 */
using Boo.Lang;
using System;
using UnityEngine;
[System.Serializable]
public class LightmapManager : MonoBehaviour {
	public TerrainData terrain;
	public Texture2D[] lightmaps;
	public int defaultLightmap;

	public void Awake () {
		SetLightmap(defaultLightmap);
	}
	public void Update () {
	}
	/// <summary>
	/// index must be a boxed int within the bounds of lightmaps.
	/// </summary>
	public void SetLightmap ( object index ) {
		terrain.lightmap = lightmaps[ (int)index ];
	}
	public void Main () {
	}
}
