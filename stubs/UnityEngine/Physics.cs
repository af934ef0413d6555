// Stand-in for the Unity engine (UnityEngine): plain physics queries (OverlapSphere, RaycastAll, CapsuleCast)
// against the world bounds of enabled colliders on active objects; Rigidbody and colliders kept as state
// (nothing moves by itself; the capsule stands along y). Trigger messages (OnTriggerEnter ...) are sent by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		internal Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		internal Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 a = min, b = max;
			return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
		}

		internal bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, c = o.min, d = o.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}

		internal static Bounds Around(Transform t, Vector3 localCenter, Vector3 localSize)
		{
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = localCenter + Vector3.Scale(localSize * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = t.TransformPoint(corner);
				lo = new Vector3(Math.Min(lo.x, w.x), Math.Min(lo.y, w.y), Math.Min(lo.z, w.z));
				hi = new Vector3(Math.Max(hi.x, w.x), Math.Max(hi.y, w.y), Math.Max(hi.z, w.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		// Layers past the engine's own are named on first use, in order (8, 9, ...).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			// Past 32 names the answer is -1. Unity instead answers -1 for every name not defined
			// in the project's layers, rather than adding it.
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return Bounds.Around(transform, center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * (radius * 2f);
				size.y = Math.Max(height, radius * 2f);
				return Bounds.Around(transform, center, size);
			}
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		FreezeRotationX = 16, FreezeRotationZ = 64
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public RigidbodyConstraints constraints;

		/// <summary>
		/// Setting moves the transform at once; Unity's Rigidbody.position moves the body and
		/// updates the transform only after the next physics step.
		/// </summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		/// <summary>
		/// Turns the transform at once; Unity applies MoveRotation during the next physics step.
		/// </summary>
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders()
		{
			foreach (Object o in World.FindAll(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled) yield return c;
			}
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> hits = new List<Collider>();
			foreach (Collider c in Colliders())
				if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) hits.Add(c);
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in Colliders())
			{
				float t; Vector3 n;
				if (RayBox(origin, d, c.bounds, out t, out n) && t <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n });
			}
			return hits.ToArray();
		}

		// The capsule (two sphere centres, radius) moved along direction: the first collider its box touches,
		// leaving out those it already touches where it starts.
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			Vector3 lo = new Vector3(Math.Min(point1.x, point2.x), Math.Min(point1.y, point2.y), Math.Min(point1.z, point2.z)) - Vector3.one * radius;
			Vector3 hi = new Vector3(Math.Max(point1.x, point2.x), Math.Max(point1.y, point2.y), Math.Max(point1.z, point2.z)) + Vector3.one * radius;
			Bounds start = new Bounds((lo + hi) * 0.5f, hi - lo);
			// An infinite maxDistance is cut to 1000 units here; Unity casts without that limit.
			float reach = float.IsInfinity(maxDistance) ? 1000f : maxDistance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				Bounds b = c.bounds;
				if (b.Intersects(start)) continue;
				// Grow the collider's box by the capsule's half size, then it is a ray from the capsule's centre.
				Bounds grown = new Bounds(b.center, b.size + start.size);
				float t; Vector3 n;
				if (RayBox(start.center, d, grown, out t, out n) && t <= reach && (!found || t < hitInfo.distance))
				{
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = t, normal = n, point = b.ClosestPoint(start.center + d * t) };
				}
			}
			return found;
		}

		static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
		{
			t = 0f; normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 lo = b.min, hi = b.max;
			int axis = -1; float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Math.Abs(di) < 1e-8f) { if (oi < l || oi > h) return false; continue; }
				float t1 = (l - oi) / di, t2 = (h - oi) / di;
				float s = -1f;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin < 0f || axis < 0) return false;   // starts inside: not a hit, as the engine's rays
			t = tmin;
			normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}
	}
}
