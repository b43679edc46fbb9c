// Stand-in for Unity's Input and KeyCode: no key is pressed and the mouse stays still unless a test sets it.
using System.Collections.Generic;

namespace UnityEngine {

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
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
		public static bool anyKeyDown { get { return pressed.Count > 0; } }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return released.Contains(KeyCode.Mouse0 + button); }
		public static void Reset() { held.Clear(); pressed.Clear(); released.Clear(); mouseScrollDelta = Vector2.zero; mousePosition = Vector3.zero; inputString = ""; }
	}
}
