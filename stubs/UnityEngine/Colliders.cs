// Stand-in for Unity's colliders and CharacterController: shapes whose world bounds the physics stand-in tests.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// World-space axis-aligned bounds of the shape.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// The Rigidbody on this object or the nearest parent that has one (Unity's attachedRigidbody).
		internal Rigidbody Body()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
				if (body) return body;
			}
			return null;
		}

		// Enabled, on an active scene object, and not switched off by its body's detectCollisions.
		internal bool Live()
		{
			if (destroyed || !enabled || go == null || go.destroyed || go.isAsset || !go.activeFlag) return false;
			Rigidbody body = Body();
			return !body || body.detectCollisions;
		}

		internal static Bounds Capsule(Transform t, Vector3 center, float radius, float height, int direction)
		{
			Vector3 s = t.lossyScale, axis = Vector3.zero;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			axis[direction] = 1;
			float r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			float half = Math.Max(height * s[direction] / 2 - r, 0);
			Vector3 c = t.TransformPoint(center), a = t.rotation * axis * half;
			Bounds b = new Bounds(c + a, Vector3.zero);
			b.Encapsulate(c - a);
			b.extents += new Vector3(r, r, r);
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2);
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2;
		public int direction = 1;

		public override Bounds bounds { get { return Capsule(transform, center, radius, height, direction); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2;

		public override Bounds bounds { get { return Capsule(transform, center, radius, height, 1); } }

		// Moves by motion; the terrain stops the capsule's bottom, and standing on it reports CollidedBelow.
		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			// Unlike Unity, which sweeps the capsule against every collider and slides along them,
			// the whole motion is applied at once and only the terrain check below can change it,
			// so CollidedSides and CollidedAbove are never returned.
			t.position += motion;
			CollisionFlags flags = CollisionFlags.None;
			float ground;
			if (Terrain.GroundAt(t.position, out ground))
			{
				float lift = ground - bounds.min.y;
				if (lift > -0.001f)
				{
					if (lift > 0) t.position += new Vector3(0, lift, 0);
					flags = CollisionFlags.CollidedBelow;
				}
			}
			return flags;
		}
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }
}
