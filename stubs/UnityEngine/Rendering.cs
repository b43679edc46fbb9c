// Stand-in for Unity's cameras, screen, canvas, rect transforms, renderers, sprites, materials, assets and audio: plain holders with simple orthographic maths.
using System;

namespace UnityEngine {

	public class MissingReferenceException : Exception { public MissingReferenceException() { } public MissingReferenceException(string message) : base(message) { } }

	public static class Screen {
		/// <summary>
		/// The screen size is fixed here, while Unity reports the actual window or display
		/// resolution.
		/// </summary>
		public static int width = 1920, height = 1080;
		public static bool fullScreen;
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 position { get { return new Vector2(x, y); } }
		public Vector2 size { get { return new Vector2(width, height); } }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// The maths always use an orthographic, unrotated camera looking along +z, while Unity
		/// also handles perspective cameras and rotation.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x * 2 - 1) * orthographicSize * aspect, p.y + (v.y * 2 - 1) * orthographicSize, p.z + v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w) {
			Vector3 p = transform.position;
			return new Vector3(((w.x - p.x) / (orthographicSize * aspect) + 1) / 2, ((w.y - p.y) / orthographicSize + 1) / 2, w.z - p.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}

	public class Canvas : Behaviour {
		public string sortingLayerName = "Default";
		public int sortingLayerID;
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		/// <summary>
		/// The size here always comes from sizeDelta and ignores the anchors, while Unity adds the
		/// parent's size times (anchorMax - anchorMin) when the anchors are apart.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public void GetWorldCorners(Vector3[] corners) {
			Rect r = rect; Vector3 p = position, s = lossyScale;
			corners[0] = p + new Vector3(r.xMin * s.x, r.yMin * s.y, 0);
			corners[1] = p + new Vector3(r.xMin * s.x, r.yMax * s.y, 0);
			corners[2] = p + new Vector3(r.xMax * s.x, r.yMax * s.y, 0);
			corners[3] = p + new Vector3(r.xMax * s.x, r.yMin * s.y, 0);
		}
	}

	public class Sprite : Object {
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}

	public class Material : Object { }

	public class Renderer : Component {
		public int sortingOrder;
		internal virtual Vector3 unitSize { get { return Vector3.one; } }
		public Bounds bounds {
			get { Vector3 u = unitSize, s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(u.x * s.x), Math.Abs(u.y * s.y), Math.Abs(u.z * s.z))); }
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		internal override Vector3 unitSize { get { return sprite == null ? Vector3.one : sprite.bounds.size; } }
	}

	public class TextAsset : Object {
		public string text = "";
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		/// <summary>
		/// The empty body here plays nothing, while Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}
}
