// Stand-in for Unity's physics (UnityEngine), plain: non-kinematic bodies move by their velocity
// (gravity when useGravity, forces by ForceMode, frozen axes held); a hinge joint keeps its
// connected body at the distance it had when connected; overlapping colliders (a capsule as a
// sphere, a mesh by its world-space triangles) send the enter and exit messages once a contact;
// a body that reaches below a mesh's surface is put back on it. No other collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	[Flags]
	public enum RigidbodyConstraints {
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component {
		public float mass = 1;
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;

		static Vector3 Change(Vector3 v, float mass, ForceMode mode) {
			switch (mode) {
			case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
			case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
			case ForceMode.Impulse: return v / mass;
			default: return v;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mass, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		/// <summary>
		/// The torque is divided by mass here, as a force is, whereas Unity scales torque by the
		/// body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mass, mode); }
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
		/// <summary>Pushes away from the blast, which is lowered by upwardsModifier.</summary>
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode mode = ForceMode.Force) {
			// The radius is not used here, so the full force applies at any distance, whereas
			// Unity applies no force beyond the radius and weakens it linearly with distance
			// inside it.
			Vector3 from = position - Vector3.up * upwardsModifier;
			AddForce((transform.position - from).normalized * force, mode);
		}

		static Vector3 Hold(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z) {
			return new Vector3((c & x) != 0 ? 0 : v.x, (c & y) != 0 ? 0 : v.y, (c & z) != 0 ? 0 : v.z);
		}
		internal void Integrate(float dt) {
			if (useGravity) velocity += Physics.gravity * dt;
			velocity = Hold(velocity, constraints, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
			transform.position += velocity * dt;
			angularVelocity = Hold(angularVelocity, constraints, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
			// Spin never slows or is capped here, whereas Unity's default angular drag of 0.05
			// slows it and maxAngularVelocity limits it.
			float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (turn > 0) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		internal Rigidbody Body() {
			for (Transform t = transform; t != null; t = t.parent) {
				Rigidbody b = t.GetComponent<Rigidbody>();
				if (b != null) return b;
			}
			return null;
		}
	}
	public class CapsuleCollider : Collider {
		public float radius = 0.5f;
		internal float WorldRadius() {
			Vector3 s = transform.lossyScale;
			return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
		internal Vector3[] world = new Vector3[0];
		internal Vector3 min, max;
		internal void Place() {
			world = sharedMesh == null ? new Vector3[0] : sharedMesh.verticesValue.Select(v => transform.TransformPoint(v)).ToArray();
			if (world.Length == 0) return;
			min = max = world[0];
			foreach (Vector3 v in world) {
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
		}
		/// <summary>The triangles near a sphere: each one's closest point, and the height of its plane
		/// under the sphere's centre where the centre lies over it (else NaN).</summary>
		internal IEnumerable<(Vector3 closest, float ground)> Near(Vector3 c, float r) {
			if (c.x + r < min.x || c.x - r > max.x || c.y + r < min.y - 1 || c.y - r > max.y || c.z + r < min.z || c.z - r > max.z) yield break;
			int[] t = sharedMesh.triangles;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 a = world[t[i]], b = world[t[i + 1]], d = world[t[i + 2]];
				Vector3 n = Vector3.Cross(b - a, d - a);
				float ground = float.NaN;
				float u = ((b.z - d.z) * (c.x - d.x) + (d.x - b.x) * (c.z - d.z)) / ((b.z - d.z) * (a.x - d.x) + (d.x - b.x) * (a.z - d.z));
				float v = ((d.z - a.z) * (c.x - d.x) + (a.x - d.x) * (c.z - d.z)) / ((b.z - d.z) * (a.x - d.x) + (d.x - b.x) * (a.z - d.z));
				if (Mathf.Abs(n.y) > 1e-6f && u >= 0 && v >= 0 && u + v <= 1) ground = a.y - (n.x * (c.x - a.x) + n.z * (c.z - a.z)) / n.y;
				yield return (Physics.ClosestOnTriangle(c, a, b, d), ground);
			}
		}
	}
	public class HingeJoint : Component {
		Rigidbody connected;
		internal float distance;
		public Rigidbody connectedBody {
			get { return connected; }
			set {
				connected = value;
				if (value != null) distance = (value.transform.position - transform.position).magnitude;
			}
		}
	}
	public class Collision {
		/// <summary>
		/// Only the other collider is filled in, whereas Unity's Collision also gives the other
		/// object, its body, the contact points and the relative velocity.
		/// </summary>
		public Collider collider;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		const float Touch = 0.01f;

		static IEnumerable<T> Live<T>() where T : Component {
			return Engine.Live().SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToList();
		}

		internal static void Reset() { contacts.Clear(); }

		internal static void Step(float dt) {
			foreach (Rigidbody b in Live<Rigidbody>()) if (!b.isKinematic) b.Integrate(dt);
			SolveJoints();
			List<Collider> colliders = Live<Collider>().ToList();
			foreach (MeshCollider m in colliders.OfType<MeshCollider>()) m.Place();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (a is MeshCollider && b is MeshCollider) continue;
					if (a is MeshCollider) (a, b) = (b, a);
					Rigidbody ra = a.Body(), rb = b.Body();
					if (ra == rb && ra != null) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (trigger ? ra == null && rb == null : (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (Overlap(a, b, !trigger && ra != null && !ra.isKinematic ? ra : null)) now.Add(Key(a, b));
				}
			foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList()) {
				if (pair.Item1.isTrigger || pair.Item2.isTrigger) {
					Send(pair.Item1, "OnTriggerEnter", pair.Item2);
					Send(pair.Item2, "OnTriggerEnter", pair.Item1);
				} else {
					Send(pair.Item1, "OnCollisionEnter", new Collision { collider = pair.Item2 });
					Send(pair.Item2, "OnCollisionEnter", new Collision { collider = pair.Item1 });
				}
			}
			// Only trigger pairs get an exit message here, so a collision that ends sends nothing,
			// whereas Unity sends OnCollisionExit; no Stay messages are sent either.
			foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
				if (pair.Item1.isTrigger || pair.Item2.isTrigger) {
					if (!pair.Item1.destroyed) Send(pair.Item1, "OnTriggerExit", pair.Item2);
					if (!pair.Item2.destroyed) Send(pair.Item2, "OnTriggerExit", pair.Item1);
				}
			contacts.Clear();
			contacts.UnionWith(now);
		}

		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a); }

		/// <summary>Sends a message to the collider's object and to its body's, as Unity does.</summary>
		static void Send(Collider to, string message, object arg) {
			Rigidbody body = to.Body();
			foreach (GameObject g in new[] { to.gameObject, body == null ? null : body.gameObject }.Distinct())
				if (g != null) foreach (Behaviour b in g.components.OfType<Behaviour>().ToList()) Engine.Call(b, message, arg);
		}

		/// <summary>Whether a (a capsule) overlaps b; a mesh under a moving body puts it back on its surface.</summary>
		static bool Overlap(Collider a, Collider b, Rigidbody push) {
			if (!(a is CapsuleCollider ca)) return false;
			Vector3 c = a.transform.position;
			float r = ca.WorldRadius();
			if (b is CapsuleCollider cb) return (b.transform.position - c).magnitude < r + cb.WorldRadius();
			bool hit = false;
			foreach (var (closest, ground) in ((MeshCollider)b).Near(c, r + 1)) {
				bool under = c.y - r < ground && c.y > ground - 1;
				if (push != null && under) {
					push.transform.position += Vector3.up * (ground + r - c.y);
					push.velocity = Vector3.zero;
					c.y = ground + r;
				}
				hit |= under || (closest - c).magnitude < r + Touch;
			}
			return hit;
		}

		internal static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0 && d2 <= 0) return a;
			Vector3 bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0 && d4 <= d3) return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0 && d5 <= d6) return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float denom = 1 / (va + vb + vc);
			return a + ab * (vb * denom) + ac * (vc * denom);
		}

		/// <summary>Keeps each hinge's connected body at its distance, down each chain from its top.</summary>
		static void SolveJoints() {
			List<HingeJoint> joints = Live<HingeJoint>().Where(j => j.connectedBody != null && !j.connectedBody.destroyed).ToList();
			var targets = new HashSet<GameObject>(joints.Select(j => j.connectedBody.gameObject));
			var queue = new Queue<HingeJoint>(joints.Where(j => !targets.Contains(j.gameObject)));
			var done = new HashSet<HingeJoint>();
			while (queue.Count > 0 || done.Count < joints.Count) {
				HingeJoint j = queue.Count > 0 ? queue.Dequeue() : joints.First(x => !done.Contains(x));
				if (!done.Add(j)) continue;
				Rigidbody c = j.connectedBody;
				if (!c.isKinematic) {
					Vector3 d = c.transform.position - j.transform.position;
					Vector3 dir = d.magnitude > 1e-6f ? d.normalized : -Vector3.up;
					c.transform.position = j.transform.position + dir * j.distance;
					Rigidbody own = j.rigidbody;
					float along = Vector3.Dot(c.velocity - (own != null ? own.velocity : Vector3.zero), dir);
					c.velocity -= dir * along;
				}
				foreach (HingeJoint next in joints.Where(x => x.gameObject == c.gameObject)) queue.Enqueue(next);
			}
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live<Collider>()) {
				if (c is CapsuleCollider cc && (c.transform.position - position).magnitude < radius + cc.WorldRadius()) found.Add(c);
				else if (c is MeshCollider m) {
					m.Place();
					if (m.Near(position, radius).Any(t => (t.closest - position).magnitude < radius)) found.Add(c);
				}
			}
			return found.ToArray();
		}
	}
}
