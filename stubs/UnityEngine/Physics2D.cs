// Stand-in for Unity's 2D physics: box colliders on active scene objects, and Raycast/Linecast queries that return the colliders met, nearest first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance, fraction;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Cast(origin, direction.normalized, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return LinecastAll(start, end, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return LinecastAll(start, end, DefaultRaycastLayers); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) { return Cast(start, (end - start).normalized, (end - start).magnitude, layerMask).ToArray(); }

		static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float length, int layerMask) {
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (GameObject root in Engine.roots.ToList()) {
				foreach (BoxCollider2D box in root.GetComponentsInChildren<BoxCollider2D>()) {
					if (!box.isActiveAndEnabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
					Vector3 scale = box.transform.lossyScale;
					Vector2 center = (Vector2)box.transform.position + new Vector2(box.offset.x * scale.x, box.offset.y * scale.y);
					Vector2 half = new Vector2(Math.Abs(box.size.x * scale.x), Math.Abs(box.size.y * scale.y)) * 0.5f;
					float enter = 0, exit = length;
					if (!Slab(origin.x, direction.x, center.x - half.x, center.x + half.x, ref enter, ref exit) || !Slab(origin.y, direction.y, center.y - half.y, center.y + half.y, ref enter, ref exit)) continue;
					hits.Add(new RaycastHit2D { collider = box, point = origin + direction * enter, distance = enter, fraction = float.IsInfinity(length) || length == 0 ? 0 : enter / length });
				}
			}
			return hits.OrderBy(h => h.distance);
		}

		static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit) {
			if (direction == 0) return origin >= min && origin <= max;
			float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
			enter = Math.Max(enter, Math.Min(t1, t2));
			exit = Math.Min(exit, Math.Max(t1, t2));
			return enter <= exit;
		}
	}
}
