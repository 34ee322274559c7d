// Stand-in for the Unity engine's physics (UnityEngine is not rebuilt here), kept plain: box
// colliders, which may be turned about z; rays; and a step that moves rigidbodies under gravity,
// pushes them out of colliders that have no rigidbody and reports contacts and trigger overlaps.
// No friction, spin or mass.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		Vector3 worldCenter { get { return transform.position + transform.rotation * center; } }

		/// <summary>The world box that holds the turned box.</summary>
		public override Bounds bounds {
			get {
				Quaternion rotation = transform.rotation;
				Vector3 half = size * .5f;
				Vector3 extents = Vector3.zero;
				Vector3[] axes = { rotation * Vector3.right * half.x, rotation * Vector3.up * half.y, rotation * Vector3.forward * half.z };
				foreach(Vector3 axis in axes)
					extents += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
				return new Bounds(worldCenter, extents * 2f);
			}
		}

		/// <summary>Where a ray from outside enters the box, within maxDistance.</summary>
		internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Quaternion rotation = transform.rotation;
			Quaternion inverse = Quaternion.Inverse(rotation);
			Vector3 o = inverse * (origin - worldCenter);
			Vector3 d = inverse * direction;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x * .5f, size.y * .5f, size.z * .5f };
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			Vector3 localNormal = Vector3.zero;
			for(int i = 0; i < 3; i++) {
				if(Mathf.Abs(ds[i]) < 1e-8f) {
					if(Mathf.Abs(os[i]) > hs[i])
						return false;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				if(t1 > t2) {
					float swap = t1; t1 = t2; t2 = swap;
				}
				if(t1 > tEnter) {
					tEnter = t1;
					localNormal = Vector3.zero;
					float side = ds[i] > 0f ? -1f : 1f;
					if(i == 0) localNormal.x = side; else if(i == 1) localNormal.y = side; else localNormal.z = side;
				}
				tExit = Mathf.Min(tExit, t2);
			}
			if(tEnter > tExit || tEnter < 0f || tEnter > maxDistance)
				return false;
			hit.point = origin + direction * tEnter;
			hit.normal = rotation * localNormal;
			hit.distance = tEnter;
			hit.collider = this;
			return true;
		}

		/// <summary>Whether two boxes overlap, by the separating axes in the x-y plane; normal points
		/// from this box to the other, depth is the overlap along it.</summary>
		internal bool Overlaps(BoxCollider other, out Vector3 normal, out float depth)
		{
			normal = Vector3.zero;
			depth = float.PositiveInfinity;
			Bounds a = bounds, b = other.bounds;
			Vector3 between = b.center - a.center;
			if(Mathf.Abs(between.z) >= a.extents.z + b.extents.z)
				return false;
			Vector3[] axes = { transform.right, transform.up, other.transform.right, other.transform.up };
			foreach(Vector3 axis in axes) {
				Vector3 n = new Vector3(axis.x, axis.y, 0f).normalized;
				float distance = Vector3.Dot(between, n);
				float overlap = Radius(n) + other.Radius(n) - Mathf.Abs(distance);
				if(overlap <= 0f)
					return false;
				if(overlap < depth) {
					depth = overlap;
					normal = distance >= 0f ? n : -n;
				}
			}
			return true;
		}

		/// <summary>A body whose centre is above the top of this box, within its length, rests on it;
		/// depth is how far it sinks below the top along the box's up.</summary>
		internal bool Supports(BoxCollider body, out float depth)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (body.bounds.center - worldCenter);
			depth = body.Radius(transform.up) + size.y * .5f - local.y;
			return transform.up.y > .5f && local.y > size.y * .5f && Mathf.Abs(local.x) < size.x * .5f + body.Radius(transform.right);
		}

		float Radius(Vector3 axis)
		{
			Quaternion rotation = transform.rotation;
			return Mathf.Abs(Vector3.Dot(rotation * Vector3.right, axis)) * size.x * .5f
				+ Mathf.Abs(Vector3.Dot(rotation * Vector3.up, axis)) * size.y * .5f
				+ Mathf.Abs(Vector3.Dot(rotation * Vector3.forward, axis)) * size.z * .5f;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		internal Vector3 m_VelocityChange;
		internal List<Collider> m_Contacts = new List<Collider>();

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>The force is applied at the next physics step, on a mass of 1.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			m_VelocityChange += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 normal;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		// Bodies stay this far inside what they rest on, so they keep touching it.
		const float k_Slop = .005f;
		static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach(RaycastHit hit in RaycastAll(origin, direction, distance, layerMask)) {
				if(found == false || hit.distance < hitInfo.distance) {
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		/// <summary>Every enabled collider in the layer mask that the ray enters within distance.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(BoxCollider box in Colliders()) {
				RaycastHit hit;
				if((layerMask & (1 << box.gameObject.layer)) != 0 && box.Raycast(origin, direction.normalized, distance, out hit))
					hits.Add(hit);
			}
			return hits.ToArray();
		}

		static List<BoxCollider> Colliders()
		{
			List<BoxCollider> colliders = new List<BoxCollider>();
			foreach(GameObject gameObject in EngineLoop.SceneObjects()) {
				foreach(Component component in gameObject.m_Components) {
					BoxCollider box = component as BoxCollider;
					if(box && box.enabled)
						colliders.Add(box);
				}
			}
			return colliders;
		}

		internal static void Simulate(float deltaTime)
		{
			List<BoxCollider> colliders = Colliders();
			foreach(GameObject gameObject in EngineLoop.SceneObjects()) {
				Rigidbody body = gameObject.GetComponent<Rigidbody>();
				if(!body)
					continue;
				BoxCollider box = body.GetComponent<BoxCollider>();
				if(body.isKinematic == false)
					Move(body, box && box.enabled && box.isTrigger == false ? box : null, colliders, deltaTime);
				if(box && box.enabled) {
					foreach(BoxCollider trigger in colliders) {
						Vector3 normal;
						float depth;
						if(trigger.isTrigger && trigger != box && trigger.Overlaps(box, out normal, out depth)) {
							body.SendMessage("OnTriggerStay", trigger, SendMessageOptions.DontRequireReceiver);
							trigger.SendMessage("OnTriggerStay", box, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
		}

		static void Move(Rigidbody body, BoxCollider box, List<BoxCollider> colliders, float deltaTime)
		{
			body.velocity += body.m_VelocityChange;
			body.m_VelocityChange = Vector3.zero;
			if(body.useGravity)
				body.velocity += s_Gravity * deltaTime;
			body.position += body.velocity * deltaTime;
			if(box == null) {
				body.m_Contacts.Clear();
				return;
			}

			List<Collider> touching = new List<Collider>();
			List<Collision> collisions = new List<Collision>();
			foreach(BoxCollider other in colliders) {
				Vector3 normal;
				float depth;
				if(other == box || other.isTrigger || other.rigidbody || other.Overlaps(box, out normal, out depth) == false)
					continue;
				// A body resting on a box is lifted straight up out of it, so it runs over joins
				// between boxes and up slopes; others are pushed out the shortest way.
				Vector3 push = normal;
				if(other.Supports(box, out depth)) {
					normal = other.transform.up;
					push = Vector3.up / normal.y;
				}
				if(depth > k_Slop)
					body.position += push * (depth - k_Slop);
				float into = Vector3.Dot(body.velocity, normal);
				if(into < 0f)
					body.velocity -= normal * into;

				ContactPoint contact = new ContactPoint();
				contact.normal = normal;
				Collision collision = new Collision();
				collision.gameObject = other.gameObject;
				collision.contacts = new ContactPoint[] { contact };
				touching.Add(other);
				collisions.Add(collision);
			}
			for(int i = 0; i < touching.Count; i++)
				body.SendMessage(body.m_Contacts.Contains(touching[i]) ? "OnCollisionStay" : "OnCollisionEnter", collisions[i], SendMessageOptions.DontRequireReceiver);
			body.m_Contacts = touching;
		}
	}
}
