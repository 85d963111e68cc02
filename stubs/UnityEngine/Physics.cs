// Plain stand-in for the Unity engine: sphere colliders, rigidbodies that fall under gravity,
// raycasts against colliders (triggers too) and trigger enter/stay/exit messages.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every collider is a sphere: a SphereCollider uses its own radius, and any other Collider is
	/// a point of radius zero. Raycasts solve the ray against each sphere. Step adds gravity to
	/// velocity and moves each body, then compares this step's trigger overlaps with the last
	/// step's to choose enter, stay or exit.
	/// </summary>
	public enum ForceMode { Force, Impulse, VelocityChange }

	public class Collider : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool isTrigger;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		internal virtual Vector3 worldCenter { get { return transform.position; } }
		internal virtual float worldRadius { get { return 0f; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		internal override float worldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity, angularVelocity;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			// There is no mass here. Force adds force times deltaTime, and Impulse acts like
			// VelocityChange. Unity divides both Force and Impulse by the body's mass.
			velocity += mode == ForceMode.Force ? force * Time.deltaTime : force;
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque : torque * Time.deltaTime;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { Rigidbody rb = collider != null ? collider.attachedRigidbody : null; return rb != null ? rb.transform : collider?.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (var c in Engine.colliders)
			{
				if (!Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 m = ray.origin - c.worldCenter;
				float r = c.worldRadius, b = Vector3.Dot(m, ray.direction), q = Vector3.Dot(m, m) - r * r;
				if (q <= 0f || b > 0f) continue;
				float disc = b * b - q;
				if (disc < 0f) continue;
				float t = -b - Mathf.Sqrt(disc);
				if (t > distance || (any && t >= hitInfo.distance)) continue;
				any = true;
				hitInfo.distance = t;
				hitInfo.point = ray.GetPoint(t);
				hitInfo.normal = (hitInfo.point - c.worldCenter).normalized;
				hitInfo.collider = c;
			}
			return any;
		}

		/// Moves non-kinematic bodies and sends trigger messages between overlapping spheres where one
		/// is a trigger and one has a rigidbody.
		internal static void Step(float dt)
		{
			foreach (var rb in Engine.bodies.ToArray())
			{
				if (rb.destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
				if (rb.angularVelocity != Vector3.zero)
					rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
			}
			var cols = Engine.colliders.FindAll(Live);
			var now = new HashSet<(Collider, Collider)>();
			var hasBody = new bool[cols.Count];
			var centers = new Vector3[cols.Count];
			var radii = new float[cols.Count];
			for (int i = 0; i < cols.Count; i++)
			{
				hasBody[i] = cols[i].attachedRigidbody != null;
				centers[i] = cols[i].worldCenter;
				radii[i] = cols[i].worldRadius;
			}
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!(a.isTrigger || b.isTrigger) || !(hasBody[i] || hasBody[j]) || a.gameObject == b.gameObject) continue;
					float r = radii[i] + radii[j];
					if ((centers[i] - centers[j]).sqrMagnitude <= r * r) now.Add((a, b));
				}
			foreach (var pair in now)
				Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var pair in touching)
				if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed) Notify(pair, "OnTriggerExit");
			touching = now;
		}

		static void Notify((Collider, Collider) pair, string message)
		{
			if (!pair.Item1.destroyed) Engine.Send(pair.Item1.gameObject, message, pair.Item2);
			if (!pair.Item2.destroyed) Engine.Send(pair.Item2.gameObject, message, pair.Item1);
		}
	}
}
