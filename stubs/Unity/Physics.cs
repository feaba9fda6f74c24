// Stand-in for Unity's physics (UnityEngine): plain bodies, colliders and hinge joints.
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
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {}
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {}
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode mode = ForceMode.Force) {}
	}

	public class Collider : Component {
		public bool isTrigger;
	}
	public class CapsuleCollider : Collider {
		public float radius = 0.5f;
	}
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
	}
	public class HingeJoint : Component {
		public Rigidbody connectedBody;
	}
	public class Collision {
		public Collider collider;
	}

	public static class Physics {
		internal static void Step(float dt) {}
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
	}
}
