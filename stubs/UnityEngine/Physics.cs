// Stand-in for the Unity engine (UnityEngine): box and sphere colliders in world space, trigger, collision and particle-collision messages, raycasts, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Colliders report world axis-aligned bounds. Each Step pairs the overlapping colliders where
	/// a Rigidbody is involved and sends Enter, Stay and Exit messages. Raycast tests the colliders
	/// one by one. Unlike Unity, Step never moves or separates bodies, so overlapping solid
	/// colliders keep overlapping and keep getting OnCollisionStay.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Bounds bounds { get { return World(); } }
		public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.Clamp(p); }
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Physics.Cast(this, ray, maxDistance, out hit); }
		internal virtual Bounds World() { return new Bounds(transform.position, Vector3.zero); }
		internal Rigidbody attached { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// Rotation only widens this box, and overlap tests and raycasts use it. So a rotated
		/// BoxCollider acts here as its enclosing axis-aligned box, unlike Unity, which tests the
		/// rotated box itself.
		/// </summary>
		internal override Bounds World()
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			Vector3 e = Vector3.Scale(Vector3.Scale(size, t.lossyScale), new Vector3(0.5f, 0.5f, 0.5f));
			Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
			Vector3 w = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(t.TransformPoint(center), w * 2);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}

		internal override Bounds World()
		{
			float r = WorldRadius;
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2);
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		internal Vector3 torque;
		public void AddTorque(float x, float y, float z) { torque = torque + new Vector3(x, y, z); }
	}

	public class Collision
	{
		internal Collider other;
		public GameObject gameObject { get { return other.go; } }
	}

	public struct RaycastHit
	{
		internal Collider c;
		internal float d;
		internal Vector3 p, n;
		public Collider collider { get { return c; } }
		public Transform transform { get { return c == null ? null : c.transform; } }
		public float distance { get { return d; } }
		public Vector3 point { get { return p; } }
		public Vector3 normal { get { return n; } }
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Player", 8 }, { "Platform", 9 }, { "Darkness", 14 } };

		/// <summary>
		/// Only the listed names are known. A layer defined only in a project's own settings gives
		/// -1 in this stub, whereas Unity finds it there.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			int l;
			return layerName != null && layers.TryGetValue(layerName, out l) ? l : -1;
		}
	}

	public static class Physics
	{
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		internal static void Reset() { touching.Clear(); }

		static List<Collider> Live()
		{
			List<Collider> l = new List<Collider>();
			foreach (Object o in EngineHost.FindAll(typeof(Collider))) if (((Collider)o).enabled) l.Add((Collider)o);
			return l;
		}

		static bool Alive(Collider c) { return c && c.enabled && c.go.activeInHierarchy; }

		// radius < 0 marks a box
		static bool Overlap(Bounds a, float ra, Bounds b, float rb)
		{
			if (ra >= 0 && rb >= 0) return (a.center - b.center).sqrMagnitude <= (ra + rb) * (ra + rb);
			if (ra < 0 && rb < 0) return a.Intersects(b);
			if (ra >= 0) { Bounds x = a; a = b; b = x; rb = ra; }
			return (a.Clamp(b.center) - b.center).sqrMagnitude <= rb * rb;
		}

		// after each fixed step: enter / stay / exit between overlapping colliders where one has a Rigidbody
		internal static void Step()
		{
			Collider[] cols = Live().ToArray();
			int n = cols.Length;
			Bounds[] bs = Array.ConvertAll(cols, c => c.bounds);
			float[] xs = Array.ConvertAll(bs, b => b.min.x);
			Array.Sort(xs, cols);
			bs = Array.ConvertAll(cols, c => c.bounds);
			float[] rs = Array.ConvertAll(cols, c => c is SphereCollider ? ((SphereCollider)c).WorldRadius : -1);
			Rigidbody[] bodies = Array.ConvertAll(cols, c => c.attached);
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			List<object[]> events = new List<object[]>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n && bs[j].min.x <= bs[i].max.x; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if ((object)ra == null && (object)rb == null || (object)ra == rb || a.go == b.go || !Overlap(bs[i], rs[i], bs[j], rs[j])) continue;
					long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
					now[key] = new[] { a, b };
					events.Add(new object[] { a, b, touching.ContainsKey(key) ? "Stay" : "Enter" });
				}
			foreach (KeyValuePair<long, Collider[]> e in touching)
				if (!now.ContainsKey(e.Key) && Alive(e.Value[0]) && Alive(e.Value[1])) events.Add(new object[] { e.Value[0], e.Value[1], "Exit" });
			touching = now;
			foreach (object[] e in events)
			{
				Collider a = (Collider)e[0], b = (Collider)e[1];
				Notify(a, b, (string)e[2]);
				Notify(b, a, (string)e[2]);
			}
		}

		static void Notify(Collider self, Collider other, string what)
		{
			bool trigger = self.isTrigger || other.isTrigger;
			string msg = (trigger ? "OnTrigger" : "OnCollision") + what;
			object arg = trigger ? (object)other : new Collision { other = other };
			Deliver(self.go, msg, arg);
			// a playing particle system fills its object's collider: its particles hit what overlaps it
			ParticleSystem ps = self.GetComponent<ParticleSystem>();
			if (ps != null && ps.playing && ps.enableEmission && what != "Exit") Deliver(self.go, "OnParticleCollision", other.go);
			Rigidbody r = self.attached;
			if (r != null && r.go != self.go) Deliver(r.go, msg, arg);
		}

		static void Deliver(GameObject g, string msg, object arg)
		{
			if (!g || !g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour && !c.destroyed) EngineHost.Send(c, msg, arg);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool any = false;
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Live())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.go.layer)) != 0 && Cast(c, ray, maxDistance, out h) && (!any || h.d < hitInfo.d))
				{
					hitInfo = h;
					any = true;
				}
			}
			return any;
		}

		// a ray starting inside a collider does not hit it
		internal static bool Cast(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Vector3 o = ray.origin, d = ray.direction;
			if (d.sqrMagnitude < 1e-12f) return false;
			float t;
			Vector3 n;
			SphereCollider s = c as SphereCollider;
			if (s != null)
			{
				Vector3 m = o - s.bounds.center;
				float r = s.WorldRadius, bq = Vector3.Dot(m, d), cq = Vector3.Dot(m, m) - r * r, disc = bq * bq - cq;
				if (cq <= 0 || bq > 0 || disc < 0) return false;
				t = -bq - (float)Math.Sqrt(disc);
				n = (o + d * t - s.bounds.center).normalized;
			}
			else
			{
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(d[i]) < 1e-9f)
					{
						if (o[i] < lo[i] || o[i] > hi[i]) return false;
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
					if (t1 > tmin) { tmin = t1; axis = i; }
					if (t2 < tmax) tmax = t2;
				}
				if (tmin > tmax || tmin < 0 || axis < 0) return false;
				t = tmin;
				float sg = d[axis] > 0 ? -1 : 1;
				n = axis == 0 ? new Vector3(sg, 0, 0) : axis == 1 ? new Vector3(0, sg, 0) : new Vector3(0, 0, sg);
			}
			if (t > maxDistance) return false;
			hit = new RaycastHit { c = c, d = t, p = o + d * t, n = n };
			return true;
		}
	}
}
