// Stand-in for Unity's physics: every collider is a box; rigidbodies move by their velocity; ray, sphere
// and overlap queries against the boxes; trigger enter events. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public struct RaycastHit {
		public float distance;
		public Collider collider;
		public Vector3 point;
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
		internal Vector3 Local(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - transform.position) - center;
	}

	public class BoxCollider : Collider { }

	public class Rigidbody : Component {
		public float mass = 1;
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyInterpolation interpolation;
		// a force acting over one fixed step
		public void AddRelativeForce(Vector3 force) {
			if (!isKinematic) velocity += transform.rotation * force * (Time.fixedDeltaTime / mass);
		}
	}

	public static class Physics {
		internal static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		static IEnumerable<Collider> Colliders(int mask) => Engine.objects.ToArray()
			.Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);

		// distance along the ray to the box grown by radius; -1 for a miss or a ray that starts inside
		static float Cast(Collider c, Vector3 origin, Vector3 direction, float radius) {
			Vector3 o = c.Local(origin), d = Quaternion.Inverse(c.transform.rotation) * direction;
			Vector3 h = c.size / 2 + new Vector3(radius, radius, radius);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-9f) {
					if (Math.Abs(o[i]) > h[i]) return -1;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near > far || near < 0 ? -1 : near;
		}

		static float Gap(Collider c, Vector3 p) {
			Vector3 l = c.Local(p), h = c.size / 2;
			return (l - new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z))).magnitude;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			SphereCast(origin, 0, direction, out hitInfo, maxDistance, layerMask);

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default;
			direction = direction.normalized;
			foreach (Collider c in Colliders(layerMask)) {
				float t = Cast(c, origin, direction, radius);
				if (t >= 0 && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
					hitInfo = new RaycastHit { distance = t, collider = c, point = origin + direction * t };
			}
			return hitInfo.collider != null;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask).Length > 0;

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Colliders(layerMask).Where(c => Gap(c, position) <= radius).ToArray();

		// one fixed step: move the bodies, then send OnTriggerEnter to pairs that start to overlap
		internal static void Simulate() {
			float dt = Time.fixedDeltaTime;
			foreach (GameObject g in Engine.objects.ToArray()) {
				Rigidbody rb = g.GetComponent<Rigidbody>();
				if (rb == null || rb.isKinematic || !g.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += Vector3.down * (9.81f * dt);
				g.transform.position += rb.velocity * dt;
			}
			// Each box is tested by its axis-aligned bounds, so a rotated box overlaps more than
			// its real shape does. Unity tests the true box.
			var boxes = Colliders(~0).Select(c => {
				Quaternion q = c.transform.rotation;
				Vector3 h = c.size / 2, rx = q * Vector3.right, ry = q * Vector3.up, rz = q * Vector3.forward;
				Vector3 e = new Vector3(Math.Abs(rx.x) * h.x + Math.Abs(ry.x) * h.y + Math.Abs(rz.x) * h.z,
					Math.Abs(rx.y) * h.x + Math.Abs(ry.y) * h.y + Math.Abs(rz.y) * h.z,
					Math.Abs(rx.z) * h.x + Math.Abs(ry.z) * h.y + Math.Abs(rz.z) * h.z);
				return (c, mid: c.transform.position + q * c.center, e, body: c.GetComponent<Rigidbody>() != null);
			}).ToArray();
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			for (int i = 0; i < boxes.Length; i++)
				for (int j = i + 1; j < boxes.Length; j++) {
					var a = boxes[i]; var b = boxes[j];
					if (!(a.c.isTrigger || b.c.isTrigger) || !(a.body || b.body) || a.c.gameObject == b.c.gameObject) continue;
					Vector3 d = a.mid - b.mid, s = a.e + b.e;
					if (Math.Abs(d.x) > s.x || Math.Abs(d.y) > s.y || Math.Abs(d.z) > s.z) continue;
					(int, int) key = (Math.Min(a.c.id, b.c.id), Math.Max(a.c.id, b.c.id));
					now.Add(key);
					if (touching.Contains(key)) continue;
					// Only the collider's own object gets the message here. Unity also sends it to
					// the Rigidbody's object when the collider sits on a child.
					Engine.SendTo(a.c.gameObject, "OnTriggerEnter", b.c);
					Engine.SendTo(b.c.gameObject, "OnTriggerEnter", a.c);
				}
			// Only enter events are sent here. Unity also sends OnTriggerStay while a pair
			// overlaps and OnTriggerExit when it separates.
			touching = now;
		}
	}
}
