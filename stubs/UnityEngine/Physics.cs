// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ
	}

	public enum RigidbodyInterpolation
	{
		None,
		Interpolate,
		Extrapolate
	}

	// Keeps its values; the host loop calls Step once per frame. No collision detection.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force)
		{
			velocity += force / mass * Time.fixedDeltaTime;
		}

		internal void Step(float dt)
		{
			Vector3 v = velocity;
			if (useGravity)
				v.y += Physics.gravityY * dt;
			velocity = v * (1 / (1 + drag * dt));
			transform.position += velocity * dt;
		}
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; }
		public Vector3 normal { get; }

		public ContactPoint(Vector3 point, Vector3 normal)
		{
			this.point = point;
			this.normal = normal;
		}
	}

	// Built by the host and passed with OnCollision* messages.
	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; }

		public Collision(Collider collider, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.contacts = contacts;
		}
	}

	public struct Ray
	{
		public Vector3 origin { get; }
		public Vector3 direction { get; }

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		internal const float gravityY = -9.81f;
		// No collision detection, so no layer pairs to ignore.
		public static void IgnoreLayerCollision(int a, int b)
		{
		}

		// Slab test of the ray against every BoxCollider's world box (position + center, size); nearest wins.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (BoxCollider box in EngineHost.All<BoxCollider>())
			{
				// The box is axis-aligned around the transform's position, ignoring its rotation
				// and scale, which Unity's BoxCollider applies.
				Vector3 c = box.transform.position + box.center, s = box.size / 2;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] lo = { c.x - Math.Abs(s.x), c.y - Math.Abs(s.y), c.z - Math.Abs(s.z) };
				float[] hi = { c.x + Math.Abs(s.x), c.y + Math.Abs(s.y), c.z + Math.Abs(s.z) };
				// Because tmin starts at 0, a ray whose origin lies inside a box hits it at
				// distance 0. Unity does not report colliders that contain the ray's origin.
				float tmin = 0, tmax = found ? hit.distance : distance;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f)
					{
						miss = o[i] < lo[i] || o[i] > hi[i];
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					tmin = Math.Max(tmin, Math.Min(t1, t2));
					tmax = Math.Min(tmax, Math.Max(t1, t2));
					miss = tmin > tmax;
				}
				if (!miss)
				{
					hit = new RaycastHit { collider = box, point = ray.origin + ray.direction * tmin, distance = tmin };
					found = true;
				}
			}
			return found;
		}
	}
}
