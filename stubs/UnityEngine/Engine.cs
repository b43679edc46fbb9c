// Stand-in for the Unity engine's player loop: the scene's root objects, the frame loop (Start, Update, coroutines, invokes), Time, Application, Debug and PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		internal class Invocation { public MonoBehaviour owner; public string method; public float at; public float repeat; }
		internal static List<GameObject> roots = new List<GameObject>();
		internal static HashSet<GameObject> kept = new HashSet<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<GameObject> prefabs = new List<GameObject>();
		static HashSet<Component> started = new HashSet<Component>();
		public static Action<int> sceneLoader;
		public static float deltaTime = 0.1f;

		public static IEnumerable<GameObject> Roots { get { return roots.ToList(); } }
		public static GameObject NewPrefab(string name) { GameObject go = new GameObject(name, false); prefabs.Add(go); return go; }
		public static void Spawn(GameObject go) { go.prefab = false; roots.Add(go); go.Activate(); }

		public static object Call(object target, string method, params object[] args) {
			object result = null;
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != method) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || ps.Length == args.Length) {
						Guard(() => result = m.Invoke(target, ps.Length == 0 ? null : args));
						return result;
					}
				}
			}
			return null;
		}

		public static void Guard(Action action) {
			try {
				action();
			} catch (Exception e) {
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
			}
		}

		public static void Frame() {
			// Time advances by the fixed deltaTime each frame regardless of real elapsed time,
			// unlike Unity.
			Time.time += deltaTime;
			Time.frameCount++;
			Network.Deliver();
			PhotonNetwork.DispatchIncomingCommands();
			foreach (GameObject root in roots.ToList())
				foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>())
					if (!m.destroyed && m.enabled && m.gameObject.activeInHierarchy && started.Add(m)) Call(m, "Start");
			foreach (GameObject root in roots.ToList())
				foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>())
					if (!m.destroyed && m.enabled && m.gameObject.activeInHierarchy) Call(m, "Update");
			foreach (Invocation i in invokes.ToList()) {
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat < 0) invokes.Remove(i); else i.at += Math.Max(i.repeat, deltaTime);
				if (!i.owner.destroyed) Call(i.owner, i.method);
			}
			foreach (Coroutine c in coroutines.ToList()) if (c.waitUntil <= Time.time) Step(c);
		}

		internal static void Step(Coroutine c) {
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); return; }
			bool more = false;
			Guard(() => more = c.routine.MoveNext());
			if (!more) { coroutines.Remove(c); return; }
			// Only WaitForSeconds delays a coroutine; any other yielded value, including a nested
			// coroutine or IEnumerator, resumes it on the next frame, where Unity would wait for
			// that coroutine to finish.
			if (c.routine.Current is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
		}

		internal static void LoadLevel(int level) {
			foreach (GameObject root in roots.ToList()) if (!kept.Contains(root)) Object.Destroy(root);
			coroutines.RemoveAll(c => c.owner.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
			if (sceneLoader != null) sceneLoader(level);
		}

		public static void Reset() {
			foreach (GameObject root in roots.ToList()) Object.Destroy(root);
			kept.Clear(); coroutines.Clear(); invokes.Clear(); started.Clear(); prefabs.Clear();
			Time.time = 0; Time.frameCount = 0;
			Application.loadedLevel = 0;
			Input.Reset();
			EventSystems.EventSystem.current = null;
		}
	}

	public static class Time {
		public static float time;
		public static int frameCount;
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer }
	public enum SystemLanguage { Catalan, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application {
		/// <summary>
		/// This is the working directory, not Unity's project data folder.
		/// </summary>
		public static string dataPath = System.IO.Directory.GetCurrentDirectory();
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate;
		public static int loadedLevel;
		public static bool isQuitting;
		public static void LoadLevel(int level) { loadedLevel = level; Engine.LoadLevel(level); }
		public static void Quit() { isQuitting = true; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception e) { Console.WriteLine(e); }
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in memory for the process, whereas Unity's PlayerPrefs persist between
		/// runs.
		/// </summary>
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void DeleteKey(string key) { values.Remove(key); }
	}
}
