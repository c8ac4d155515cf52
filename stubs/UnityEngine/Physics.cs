// Stand-in of Unity's physics (UnityEngine.Rigidbody, Collider, BoxCollider, SphereCollider, Collision, Physics): a Rigidbody
// integrates velocity, gravity, drag and forces at fixed steps; colliders are boxes and spheres (axis-aligned in world space);
// pairs that start or stop overlapping raise OnTriggerEnter/Exit (when one is a trigger) or OnCollisionEnter/Exit on both
// objects, when one of the pair has a Rigidbody. Physics.Raycast tests those shapes. There is no solver: bodies pass through, but on
// collision enter each body that is not kinematic takes its share of the other's momentum and the turn that push gives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		Vector3 m_Force, m_Torque;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// This stub has no default mode, unlike Unity's AddForce, where the mode defaults to
		/// ForceMode.Force.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_Force += force / mass; break;
				case ForceMode.Acceleration: m_Force += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			// Torque is divided by the mass here, where Unity scales it by the body's inertia
			// tensor.
			if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) angularVelocity += mode == ForceMode.Impulse ? torque / mass : torque;
			else m_Torque += mode == ForceMode.Force ? torque / mass : torque;
		}
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		/// <summary>A push at that point: the change of velocity, and the turn it gives about the centre.</summary>
		internal void Push(Vector3 i_Change, Vector3 i_Point)
		{
			velocity += i_Change;
			Vector3 r = i_Point - transform.position;
			if (r.sqrMagnitude > 1E-6f) angularVelocity += Vector3.Cross(r, i_Change) / r.sqrMagnitude;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) { m_Force = Vector3.zero; m_Torque = Vector3.zero; return; }
			Vector3 a = m_Force + (useGravity ? Physics.gravity : Vector3.zero);
			velocity += a * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity += m_Torque * dt;
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			m_Force = Vector3.zero; m_Torque = Vector3.zero;
			transform.position += velocity * dt;
			if (angularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>The world-space box that holds the shape.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Overlaps(Collider o) { return bounds.Intersects(o.bounds); }
		internal virtual bool Raycast(Ray ray, float maxDistance, out float distance)
		{
			Bounds b = bounds;
			float tmin = 0f, tmax = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Mathf.Abs(d) < 1E-8f) { if (o < lo || o > hi) { distance = 0f; return false; } continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) { distance = 0f; return false; }
			}
			// An origin inside the box gives a hit at distance 0, unlike Unity, whose raycasts do
			// not detect colliders that contain the ray's origin.
			distance = tmin;
			return true;
		}
		public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); } }
		internal override bool Overlaps(Collider o)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			if (o is SphereCollider s) { float rr = r + s.WorldRadius; return (c - s.transform.TransformPoint(s.center)).sqrMagnitude <= rr * rr; }
			return (o.bounds.ClosestPoint(c) - c).sqrMagnitude <= r * r;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public struct RaycastHit
	{
		/// <summary>
		/// Only the collider is filled in, while Unity's RaycastHit also gives the point, normal
		/// and distance of the hit.
		/// </summary>
		public Collider collider { get; set; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<(Collider, Collider)> ms_Touching = new HashSet<(Collider, Collider)>();

		static Physics()
		{
			Engine.ResetHooks += () => { ms_Touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); };
		}

		static List<Collider> Colliders()
		{
			List<Collider> l = new List<Collider>();
			foreach (Object o in Engine.FindObjects(typeof(Collider), false)) l.Add((Collider)o);
			return l;
		}

		internal static void Step(float dt)
		{
			foreach (Object o in Engine.FindObjects(typeof(Rigidbody), false)) ((Rigidbody)o).Integrate(dt);
			List<Collider> all = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ra != null && ra == rb) continue;
					if (a.Overlaps(b) || b.Overlaps(a)) now.Add(a.m_InstanceID < b.m_InstanceID ? (a, b) : (b, a));
				}
			// Only enter and exit are raised, while Unity also sends OnTriggerStay and
			// OnCollisionStay at each step a pair stays in contact.
			foreach ((Collider, Collider) p in now) if (!ms_Touching.Contains(p)) Raise(p.Item1, p.Item2, true);
			foreach ((Collider, Collider) p in ms_Touching) if (!now.Contains(p)) Raise(p.Item1, p.Item2, false);
			ms_Touching.Clear();
			foreach ((Collider, Collider) p in now) ms_Touching.Add(p);
		}

		static void Raise(Collider a, Collider b, bool i_Enter)
		{
			if (a == null || b == null) return;
			if (a.isTrigger || b.isTrigger)
			{
				string m = i_Enter ? "OnTriggerEnter" : "OnTriggerExit";
				a.gameObject.SendMessage(m, b, SendMessageOptions.DontRequireReceiver);
				if (b != null && a != null) b.gameObject.SendMessage(m, a, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				string m = i_Enter ? "OnCollisionEnter" : "OnCollisionExit";
				Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero, vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero;
				if (i_Enter) Push(a, b, va, vb);
				a.gameObject.SendMessage(m, new Collision { collider = b, relativeVelocity = vb - va }, SendMessageOptions.DontRequireReceiver);
				if (b != null && a != null) b.gameObject.SendMessage(m, new Collision { collider = a, relativeVelocity = va - vb }, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Each body of the pair that is not kinematic takes its share of the other's momentum (its velocity goes toward the
		/// other's by the other's part of their two masses), and the turn that push gives at its point nearest the other.</summary>
		static void Push(Collider a, Collider b, Vector3 va, Vector3 vb)
		{
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			if (ra == null || rb == null) return;
			if (!ra.isKinematic) ra.Push(rb.mass / (ra.mass + rb.mass) * (vb - va), a.ClosestPoint(b.transform.position));
			if (!rb.isKinematic) rb.Push(ra.mass / (ra.mass + rb.mass) * (va - vb), b.ClosestPoint(a.transform.position));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			Ray ray = new Ray(origin, direction);
			float best = maxDistance;
			bool hit = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, best, out float d) && d <= best)
				{
					best = d; hit = true;
					hitInfo = new RaycastHit { collider = c };
				}
			}
			return hit;
		}
	}
}
