// Stand-in for Unity's physics: rigidbody motion, trigger messages, raycasts and overlaps against collider bounds and the terrain.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		internal const float Gravity = 9.81f;
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		// One fixed step: bodies move, then trigger enter/stay/exit messages go out.
		internal static void Step(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeFlag) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c is Rigidbody && c) ((Rigidbody)c).Move(dt);
					else if (c is Collider && ((Collider)c).Live()) colliders.Add((Collider)c);
				}
			}
			Triggers(colliders);
		}

		// Only a collider that moves (with a rigidbody, or a CharacterController) can touch: those are paired with the rest.
		static void Triggers(List<Collider> all)
		{
			int n = all.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			bool[] moves = new bool[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = all[i].bounds;
				bodies[i] = all[i].Body();
				moves[i] = bodies[i] != null || all[i] is CharacterController;
			}
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < n; i++)
			{
				if (!moves[i]) continue;
				for (int j = 0; j < n; j++)
				{
					if (j == i || (moves[j] && j < i)) continue;
					Collider a = all[i], b = all[j];
					if ((!a.isTrigger && !b.isTrigger) || !bounds[i].Intersects(bounds[j])) continue;
					if (a.gameObject == b.gameObject || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))) continue;
					long key = Key(a, b);
					now[key] = new Collider[] { a, b };
					Notify(a, b, touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter");
				}
			}
			// A pair that ended because one side was destroyed or switched off ends silently, as in Unity.
			foreach (KeyValuePair<long, Collider[]> pair in touching)
				if (!now.ContainsKey(pair.Key) && pair.Value[0].Live() && pair.Value[1].Live()) Notify(pair.Value[0], pair.Value[1], "OnTriggerExit");
			touching = now;
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? x << 32 | y : y << 32 | x;
		}

		// Each side gets the other collider, on the collider's object and on its rigidbody's object.
		static void Notify(Collider a, Collider b, string message)
		{
			Tell(a, b, message);
			Tell(b, a, message);
		}

		static void Tell(Collider to, Collider other, string message)
		{
			if (!to.gameObject) return;
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = to ? to.Body() : null;
			if (body && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeFlag || (layerMask & 1 << go.layer) == 0) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Collider && ((Collider)c).Live()) yield return (Collider)c;
			}
		}

		// The nearest hit along the ray among colliders on the masked layers (a ray starting inside one misses it) and the terrain.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (direction == Vector3.zero) return false;
			Ray ray = new Ray(origin, direction);
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				float d;
				if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > distance || (found && d >= hitInfo.distance)) continue;
				Vector3 p = ray.GetPoint(d), normal = Vector3.zero;
				int axis = 0;
				for (int i = 1; i < 3; i++)
					if (Math.Abs(p[i] - b.center[i]) / Math.Max(b.extents[i], 1e-6f) > Math.Abs(p[axis] - b.center[axis]) / Math.Max(b.extents[axis], 1e-6f)) axis = i;
				normal[axis] = p[axis] < b.center[axis] ? -1 : 1;
				Rigidbody body = c.Body();
				hitInfo = new RaycastHit { point = p, normal = normal, distance = d, collider = c, hitTransform = body ? body.transform : c.transform };
				found = true;
			}
			Terrain t = Terrain.activeTerrain;
			float ground;
			if (t && t.terrainData && (layerMask & 1 << t.gameObject.layer) != 0 && Math.Abs(ray.direction.y) > 1e-9f)
			{
				float d = (t.transform.position.y + t.terrainData.flatHeight - origin.y) / ray.direction.y;
				Vector3 p = ray.GetPoint(d);
				if (d >= 0 && d <= distance && (!found || d < hitInfo.distance) && Terrain.GroundAt(p, out ground))
				{
					hitInfo = new RaycastHit { point = p, normal = Vector3.up, distance = d, hitTransform = t.transform };
					found = true;
				}
			}
			return found;
		}

		// Colliders on the masked layers whose bounds reach within radius of position.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if (c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
			return found.ToArray();
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		internal Transform hitTransform;
		public Transform transform { get { return hitTransform; } }
	}

	public struct LayerMask
	{
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int value) { LayerMask m; m.mask = value; return m; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public Vector3 angularVelocity = Vector3.zero;
		public bool isKinematic;
		public bool useGravity = true;
		public bool freezeRotation;
		public bool detectCollisions = true;

		// Velocity (with gravity) moves the body; the terrain holds it up; angular velocity turns it.
		internal void Move(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity.y -= Physics.Gravity * dt;
			Transform t = transform;
			Vector3 p = t.position + velocity * dt;
			float ground;
			if (Terrain.GroundAt(p, out ground) && p.y < ground)
			{
				p.y = ground;
				if (velocity.y < 0) velocity.y = 0;
			}
			t.position = p;
			if (!freezeRotation && angularVelocity != Vector3.zero)
				t.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * t.rotation;
		}
	}
}
