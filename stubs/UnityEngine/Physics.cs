// Stand-in for Unity's engine (UnityEngine): the physics part (Rigidbody, Collider, BoxCollider, Collision, RaycastHit, Physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;	// radians per second, world space
		public bool isKinematic;
		public float mass = 1f;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	// No contact response: bodies move by their velocities, and the start of an overlap of two boxes is reported.
	public static class Physics
	{
		static HashSet<long> touching = new HashSet<long>();

		internal static void Clear() { touching.Clear(); }

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsPrefab; }
		static bool Dynamic(Rigidbody r) { return r != null && !r.isKinematic; }

		static void Box(BoxCollider b, out Vector3 center, out Vector3 half)
		{
			Transform t = b.transform;
			Vector3 s = t.lossyScale;
			center = t.TransformPoint(b.center);
			half = new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), Math.Abs(b.size.z * s.z)) * 0.5f;
		}

		// World axis-aligned bounds of the rotated box.
		static void Bounds(BoxCollider b, out Vector3 min, out Vector3 max)
		{
			Box(b, out Vector3 c, out Vector3 h);
			Quaternion q = b.transform.rotation;
			Vector3 ax = q * new Vector3(h.x, 0, 0), ay = q * new Vector3(0, h.y, 0), az = q * new Vector3(0, 0, h.z);
			Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			min = c - e;
			max = c + e;
		}

		internal static void Step(float dt)
		{
			foreach (Component c in Engine.components.ToArray())
				if (c is Rigidbody r && !r.destroyed && !r.isKinematic && r.gameObject.activeInHierarchy && !r.gameObject.IsPrefab)
				{
					// Velocities are never changed, so no gravity, drag or forces apply, unlike a
					// Unity Rigidbody, which falls under gravity by default.
					r.transform.position += r.velocity * dt;
					float w = r.angularVelocity.magnitude;
					if (w > 0) r.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, r.angularVelocity) * r.transform.rotation;
				}

			List<BoxCollider> boxes = new List<BoxCollider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Vector3> mins = new List<Vector3>(), maxs = new List<Vector3>();
			foreach (Component c in Engine.components)
				if (c is BoxCollider b && Live(b))
				{
					Rigidbody r = b.attachedRigidbody;
					Bounds(b, out Vector3 min, out Vector3 max);
					boxes.Add(b);
					bodies.Add(r != null && r.gameObject.activeInHierarchy ? r : null);
					mins.Add(min);
					maxs.Add(max);
				}

			HashSet<long> now = new HashSet<long>();
			List<int[]> starts = new List<int[]>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ReferenceEquals(ra, rb)) continue;	// both static, or parts of one body
					bool trigger = boxes[i].isTrigger || boxes[j].isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
					Vector3 a0 = mins[i], a1 = maxs[i], b0 = mins[j], b1 = maxs[j];
					// The test uses the world axis-aligned bounds, so rotated boxes can be
					// reported as touching where Unity's exact box test finds a gap.
					if (a0.x >= b1.x || b0.x >= a1.x || a0.y >= b1.y || b0.y >= a1.y || a0.z >= b1.z || b0.z >= a1.z) continue;
					int ia = boxes[i].id, ib = boxes[j].id;
					long key = ((long)Math.Min(ia, ib) << 32) | (uint)Math.Max(ia, ib);
					now.Add(key);
					if (!touching.Contains(key)) starts.Add(new[] { i, j });
				}
			touching = now;

			foreach (int[] p in starts)
			{
				BoxCollider a = boxes[p[0]], b = boxes[p[1]];
				Rigidbody ra = bodies[p[0]], rb = bodies[p[1]];
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, ra, "OnTriggerEnter", b);
					Send(b, rb, "OnTriggerEnter", a);
				}
				else
				{
					Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
					Send(a, ra, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb, relativeVelocity = va - vb });
					Send(b, rb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra, relativeVelocity = vb - va });
				}
			}
		}

		// To the collider's object and, when the body sits elsewhere, the body's object; disabled scripts get it too, like Unity.
		static void Send(Collider self, Rigidbody body, string message, object arg)
		{
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
			foreach (GameObject g in targets)
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour m && !m.destroyed) Engine.Call(m, message, new[] { arg });
			}
		}

		/// <summary>
		/// The default mask of -1 includes every layer, whereas Unity's default
		/// DefaultRaycastLayers leaves out the Ignore Raycast layer.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0) return false;
			bool found = false;
			float best = maxDistance;
			foreach (Component comp in Engine.components)
			{
				if (!(comp is BoxCollider b) || !Live(b) || (layerMask & (1 << b.gameObject.layer)) == 0) continue;
				Box(b, out Vector3 c, out Vector3 h);
				Quaternion inv = Quaternion.Inverse(b.transform.rotation);
				Vector3 lo = inv * (origin - c), ld = inv * d;
				float[] o = { lo.x, lo.y, lo.z }, dir = { ld.x, ld.y, ld.z }, half = { h.x, h.y, h.z };
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1;
				float sign = 0;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++)
				{
					if (Math.Abs(dir[k]) < 1e-9f) { miss = Math.Abs(o[k]) > half[k]; continue; }
					float t1 = (-half[k] - o[k]) / dir[k], t2 = (half[k] - o[k]) / dir[k];
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tmin) { tmin = t1; axis = k; sign = dir[k] > 0 ? -1 : 1; }
					tmax = Math.Min(tmax, t2);
					miss = tmin > tmax;
				}
				if (miss || axis < 0 || tmin < 0 || tmin > best) continue;	// rays starting inside a box do not hit it
				Vector3 n = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
				best = tmin;
				found = true;
				hitInfo = new RaycastHit { point = origin + d * tmin, normal = b.transform.rotation * n, distance = tmin, collider = b };
			}
			return found;
		}
	}
}
