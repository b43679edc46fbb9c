// Stand-in for Unity's Input and KeyCode: no key is pressed and the mouse stays still unless a test sets it.
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Unlike Unity's KeyCode, whose members have set values (Tab is 9, Space 32) and are far more,
	/// these few are numbered 0, 1, 2 in order.
	/// </summary>
	public enum KeyCode {
		Tab, Escape, Space, UpArrow, DownArrow,
		A, D, F, H, P, S, V, W, X, Y, Z,
		LeftShift, Mouse0, Mouse1
	}

	public static class Input {
		public static HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		public static HashSet<KeyCode> released = new HashSet<KeyCode>();
		public static Vector2 mouseScrollDelta;
		public static Vector3 mousePosition;
		public static string inputString = "";
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
		public static bool anyKey { get { return held.Count > 0 || pressed.Count > 0; } }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains(KeyCode.Mouse0 + button); }
		public static void Reset() { held.Clear(); pressed.Clear(); released.Clear(); mouseScrollDelta = Vector2.zero; mousePosition = Vector3.zero; inputString = ""; }
	}
}
