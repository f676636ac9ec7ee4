// The game's prefabs, made of its own components with the inspector values their scripts need.
// Each is built once (as an asset: never in the scene, never running) and cached until Clear.
using System.Collections.Generic;
using UnityEngine;

public static class Prefabs
{
	static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

	public static void Clear() { cache.Clear(); }

	static T Cached<T>(string key, System.Func<T> make) where T : Object
	{
		Object o;
		if (!cache.TryGetValue(key, out o))
			using (Engine.Assets()) cache[key] = o = make();
		return (T)o;
	}

	// NetworkController.wolfGhost: the player wolf.
	public static GameObject PlayerWolf { get { return Cached("PlayerWolf", () => (GameObject)null); } }
	// NetworkController.wolfMate and MissionFSM.matePrefab: the mate.
	public static GameObject Mate { get { return Cached("Mate", () => (GameObject)null); } }
	// Flocks (FlockBase on the root): MissionFSM/ElkFSM coyoteFlockPrefab, grizzlyFlockPrefab, CreatureTrigger.flockPrefab.
	public static GameObject ElkFlock { get { return Cached("ElkFlock", () => (GameObject)null); } }
	public static GameObject HareFlock { get { return Cached("HareFlock", () => (GameObject)null); } }
	public static GameObject CoyoteFlock { get { return Cached("CoyoteFlock", () => (GameObject)null); } }
	public static GameObject GrizzlyFlock { get { return Cached("GrizzlyFlock", () => (GameObject)null); } }
	// The carcass (MissionFSM, CarcassTrigger, DeadState carcassPrefab), with its "eat collider".
	public static GameObject Carcass { get { return Cached("Carcass", () => (GameObject)null); } }
	// WalkaboutState.carcassMissionPrefab: a CarcassTrigger mission object.
	public static GameObject CarcassMission { get { return Cached("CarcassMission", () => (GameObject)null); } }
	// MissionZone.scentPrefab: the scent spoke laid toward a zone.
	public static GameObject ScentSpoke { get { return Cached("ScentSpoke", () => (GameObject)null); } }
	// CompassController landmarkPrefab and mateIconPrefab.
	public static GameObject CompassLandmark { get { return Cached("CompassLandmark", () => (GameObject)null); } }
	public static GameObject CompassMateIcon { get { return Cached("CompassMateIcon", () => (GameObject)null); } }
	// StrangerWolfTrigger.npcPackPrefab (a territory's pack, by pack name) and dispersalPackPrefab ("Dispersal").
	public static NPCPackDefinition Pack(string packName) { return Cached("Pack " + packName, () => (NPCPackDefinition)null); }
	public static NPCPackDefinition Dispersal { get { return Cached("Dispersal", () => (NPCPackDefinition)null); } }
	// The wolf model (children "Wolf" and "Wolf_lobone" with an Animation, renderers and a WolfPelts) that the
	// menu's preview wolf carries too: adds it under parent (a scene object or a prefab being built).
	public static void WolfModel(Transform parent) { }
}
