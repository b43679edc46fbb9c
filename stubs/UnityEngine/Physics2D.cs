// Stand-in for Unity's 2D physics: box and polygon colliders on active scene objects, and Raycast/LinecastAll queries that return the colliders met, nearest first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Collider2D : Behaviour {
		public Vector2 offset;
		internal virtual Vector2[] Corners() { return new Vector2[0]; }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		internal override Vector2[] Corners() { return new[] { new Vector2(-size.x, -size.y), new Vector2(size.x, -size.y), new Vector2(size.x, size.y), new Vector2(-size.x, size.y) }.Select(c => c * 0.5f).ToArray(); }
	}

	public class PolygonCollider2D : Collider2D {
		public Vector2[] points = new Vector2[0];
		internal override Vector2[] Corners() { return points; }
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public float distance, fraction;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Cast(origin, direction.normalized, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) { return Cast(start, (end - start).normalized, (end - start).magnitude, layerMask).ToArray(); }

		static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float length, int layerMask) {
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (GameObject root in Engine.roots.ToList()) {
				foreach (Collider2D collider in root.GetComponentsInChildren<Collider2D>()) {
					if (!collider.isActiveAndEnabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
					Vector3 scale = collider.transform.lossyScale;
					// Corners are moved by the position and scaled by lossyScale, but the
					// transform's rotation is never applied, unlike Unity, which rotates colliders
					// with their transforms.
					Vector2[] c = collider.Corners().Select(p => (Vector2)collider.transform.position + new Vector2((p.x + collider.offset.x) * scale.x, (p.y + collider.offset.y) * scale.y)).ToArray();
					float enter = Inside(origin, c) ? 0 : c.Select((a, i) => Cross(origin, direction, a, c[(i + 1) % c.Length])).DefaultIfEmpty(float.PositiveInfinity).Min();
					if (float.IsInfinity(enter) || enter > length) continue;
					hits.Add(new RaycastHit2D { collider = collider, point = origin + direction * enter, distance = enter, fraction = float.IsInfinity(length) || length == 0 ? 0 : enter / length });
				}
			}
			return hits.OrderBy(h => h.distance);
		}

		static bool Inside(Vector2 p, Vector2[] c) {
			bool inside = false;
			for (int i = 0, j = c.Length - 1; i < c.Length; j = i++) {
				if ((c[i].y > p.y) != (c[j].y > p.y) && p.x < (c[j].x - c[i].x) * (p.y - c[i].y) / (c[j].y - c[i].y) + c[i].x) inside = !inside;
			}
			return inside;
		}

		static float Cross(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b) {
			Vector2 edge = b - a, toA = a - origin;
			float denominator = direction.x * edge.y - direction.y * edge.x;
			if (denominator == 0) return float.PositiveInfinity;
			float t = (toA.x * edge.y - toA.y * edge.x) / denominator, u = (toA.x * direction.y - toA.y * direction.x) / denominator;
			return t >= 0 && u >= 0 && u <= 1 ? t : float.PositiveInfinity;
		}
	}
}
