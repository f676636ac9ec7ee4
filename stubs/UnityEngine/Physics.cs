// Stand-in for Unity's physics: colliders, rigidbodies, triggers and raycasts against collider bounds and terrain.
namespace UnityEngine
{
	public static class Physics
	{
		internal static void Step(float dt) { }
	}
	public class Collider : Component { }
	public class Rigidbody : Component { }
	public struct LayerMask { }
	public class Terrain : Behaviour { }
	public class TerrainData : Object { }
}
