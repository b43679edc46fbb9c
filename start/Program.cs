// Start program: does Unity's part for WW2T. It builds the prefabs and scenes that scene.txt describes, begins with the loading scene, turns frames, and turns stdin lines into clicks, typed fields and console input, printing what the game logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// Prefab roots by name; Set resolves GameObject fields against these.
	/// </summary>
	static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static Dictionary<int, List<string>> scenes = new Dictionary<int, List<string>>();
	static List<Type> types;
	static int printedLogLength;
	/// <summary>
	/// Field assignments deferred until every object of a batch exists; Wire runs them and then
	/// clears the list.
	/// </summary>
	static List<Action> pending = new List<Action>();

	public static int Main(string[] args) {
		System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; });
		// The first argument is the data folder, defaulting to ww2t-data under the temp directory;
		// a second argument "relay" also starts a PhotonRelay.
		Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ww2t-data"));
		if (args.Length > 1 && args[1] == "relay") {
			new PhotonRelay(PhotonNetwork.PhotonServerSettings.ServerAddress, PhotonNetwork.PhotonServerSettings.ServerPort);
		}
		string line;
		while (!UnityEngine.Application.isQuitting && (line = NextLine()) != null) {
			Do(line);
		}
		return 0;
	}

	static string NextLine() {
		// Reading on a task lets frames keep running every 500 ms while no input arrives, so timed
		// work such as log replay still advances.
		Task<string> reading = Task.Run(Console.ReadLine);
		while (!reading.Wait(500)) {
			Frames();
		}
		return reading.Result;
	}

	public static void Start(string dataPath) {
		if (Environment.GetEnvironmentVariable("WW2T_WEBSERVICE_URL") == null) {
			Environment.SetEnvironmentVariable("WW2T_WEBSERVICE_URL", MatchServer.Start());
		}
		// Default data is copied only when the config file is missing, so an existing data folder
		// keeps its edits.
		if (!File.Exists(Path.Combine(dataPath, "ww2t_config.txt"))) {
			CopyFolder(Path.Combine(AppContext.BaseDirectory, "data"), dataPath);
		}
		UnityEngine.Application.dataPath = dataPath;
		UnityEngine.Application.isQuitting = false;
		Engine.Reset();
		prefabs.Clear();
		scenes.Clear();
		printedLogLength = 0;
		types = new[] { typeof(Game), typeof(GameObject), typeof(Text) }.SelectMany(t => t.Assembly.GetTypes()).ToList();
		Read(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "scene.txt")));
		Engine.sceneLoader = Load;
		Load(0);
		// Allows up to 100 frames for the level 0 scene to load another level.
		for (int i = 0; i < 100 && UnityEngine.Application.loadedLevel == 0; i++) {
			Engine.Frame();
		}
		Frames();
	}

	public static void Do(string line) {
		Console.WriteLine("> " + line);
		Engine.Guard(() => Handle(line));
		Frames();
	}

	static void Handle(string line) {
		if (line.StartsWith("click ")) {
			// A label with line breaks is written with a literal \n, which is turned back into a
			// real break here.
			string label = line.Substring(6).Replace("\\n", "\n");
			// Among interactable buttons with exactly that label, the last one found wins, so a
			// button later in the active hierarchy takes precedence over an earlier duplicate.
			Button button = Find<Button>().LastOrDefault(b => b.interactable && b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == label);
			if (button == null) {
				Console.WriteLine("No active button " + line.Substring(6));
			} else {
				button.onClick.Invoke();
			}
		} else if (line.StartsWith("type ")) {
			// The syntax is type Object_Name text: underscores in the name become spaces, and the
			// rest of the line, spaces included, becomes the field text, or empty text when
			// absent.
			string[] parts = line.Substring(5).Split(new[] { ' ' }, 2);
			GameObject target = GameObject.Find(parts[0].Replace('_', ' '));
			InputField field = target == null ? null : target.GetComponent<InputField>();
			if (field == null) {
				Console.WriteLine("No input field " + parts[0]);
			} else {
				field.text = parts.Length > 1 ? parts[1] : string.Empty;
			}
		} else if (line == "show") {
			foreach (GameObject root in Engine.Roots) {
				Show(root.transform);
			}
		} else if (line.StartsWith("show ")) {
			GameObject target = GameObject.Find(line.Substring(5));
			if (target == null) {
				Console.WriteLine("No object " + line.Substring(5));
			} else {
				Show(target.transform);
			}
		} else {
			// Any other line is entered into the console input as if typed there.
			ConsoleInputNew console = Find<ConsoleInputNew>().FirstOrDefault();
			console.inputField.text = line;
			console.CaptureInput();
		}
	}

	static void Show(Transform t) {
		// Inactive subtrees are skipped, and so is the console view, whose text Frames already
		// prints.
		if (!t.gameObject.activeInHierarchy || t.GetComponent<ConsoleViewNew>() != null) {
			return;
		}
		Text text = t.GetComponentInChildren<Text>();
		if (t.GetComponent<Button>() != null) {
			// A button prints as one bracketed label, marked when not interactable, and its
			// children are not walked.
			Console.WriteLine("[" + (text == null ? t.name : text.text).Replace("\n", "\\n") + "]" + (t.GetComponent<Button>().interactable ? "" : " (not interactable)"));
		} else if (t.GetComponent<InputField>() != null) {
			Console.WriteLine(t.name.Replace(' ', '_') + ": " + t.GetComponent<InputField>().text);
		} else {
			if (t.GetComponent<Text>() != null && text.text.Length > 0) {
				Console.WriteLine(text.text.Replace("\n", "\\n"));
			}
			foreach (Transform child in t) {
				Show(child);
			}
		}
	}

	public static string Log() {
		ConsoleViewNew view = Find<ConsoleViewNew>().FirstOrDefault();
		return view == null ? string.Empty : view.GetComponentInChildren<Text>().text;
	}

	public static IEnumerable<T> Find<T>() {
		return Engine.Roots.Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<T>());
	}

	static void Frames() {
		for (int i = 0; i < 5; i++) {
			Engine.Frame();
		}
		string log = Log();
		// Prints only the text added since the last call; if the log shrinks, nothing prints until
		// it grows past the old length.
		if (log.Length > printedLogLength) {
			Console.Write(log.Substring(printedLogLength));
			printedLogLength = log.Length;
		}
	}

	static void Read(string[] lines) {
		List<string> target = null;
		foreach (string raw in lines) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			// A "scene N" line starts a new block, and the lines after it belong to that block
			// until the next header.
			if (line.StartsWith("scene ")) {
				target = scenes[int.Parse(line.Substring(6))] = new List<string>();
			} else if (line.StartsWith("prefab ")) {
				target = null;
				Build(new[] { line.Substring(7) }, prefabs, true);
			} else {
				target.Add(line);
			}
		}
		// Deferred fields are set only after all prefabs exist, since they may reference one
		// another by name.
		Wire();
	}

	static void Wire() {
		foreach (Action set in pending) {
			set();
		}
		pending.Clear();
	}

	static void Load(int level) {
		Dictionary<string, GameObject> roots = new Dictionary<string, GameObject>();
		// Each load builds fresh objects from the stored lines, so reloading a level never reuses
		// earlier instances.
		Build(scenes[level], roots, false);
		Wire();
		foreach (GameObject root in roots.Values) {
			Engine.Spawn(root);
		}
	}

	static void Build(IEnumerable<string> lines, Dictionary<string, GameObject> roots, bool isPrefab) {
		foreach (string line in lines) {
			// The line syntax is Root/Child/Grandchild: words. Missing path segments are created,
			// and each word either marks the object inactive, sets name=value, or adds the named
			// component.
			string[] sides = line.Split(':');
			string[] path = sides[0].Trim().Split('/');
			GameObject go = roots.ContainsKey(path[0]) ? roots[path[0]] : roots[path[0]] = Engine.NewPrefab(path[0]);
			for (int i = 1; i < path.Length; i++) {
				Transform child = go.transform.Find(path[i]);
				if (child == null) {
					child = Engine.NewPrefab(path[i]).transform;
					child.SetParent(go.transform, false);
				}
				go = child.gameObject;
			}
			if (sides.Length < 2) {
				continue;
			}
			foreach (string word in sides[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
				if (word == "inactive") {
					go.SetActive(false);
				} else if (word.Contains("=")) {
					GameObject target = go;
					pending.Add(() => Set(target, word.Split('=')[0], word.Split('=')[1]));
				} else {
					go.AddComponent(types.First(t => t.Name == word && typeof(Component).IsAssignableFrom(t)));
				}
			}
		}
	}

	static void Set(GameObject go, string name, string value) {
		if (name == "layer") {
			go.layer = int.Parse(value);
			return;
		}
		// The first component declaring a public field of that name receives the value; later
		// components are not checked.
		foreach (Component c in go.GetComponents<Component>()) {
			FieldInfo f = c.GetType().GetField(name);
			if (f == null) {
				continue;
			}
			if (f.FieldType == typeof(GameObject)) {
				// Prefab names use underscores for spaces, so Main_Menu looks up Main Menu.
				f.SetValue(c, prefabs[value.Replace('_', ' ')]);
			} else if (f.FieldType == typeof(GameObject[])) {
				f.SetValue(c, value.Split(',').Select(v => prefabs[v.Replace('_', ' ')]).ToArray());
			} else if (typeof(Component).IsAssignableFrom(f.FieldType)) {
				// Component fields take a child path under this object and receive that child's
				// component of the field's type.
				f.SetValue(c, go.transform.Find(value.Replace('_', ' ')).GetComponent(f.FieldType));
			} else if (f.FieldType == typeof(Vector2)) {
				f.SetValue(c, Point(value));
			} else if (f.FieldType == typeof(Vector2[])) {
				f.SetValue(c, value.Split(';').Select(Point).ToArray());
			} else if (f.FieldType.IsEnum) {
				f.SetValue(c, Enum.Parse(f.FieldType, value));
			} else if (f.FieldType.IsArray) {
				// For other arrays the value is a length: slots=3 creates three
				// default-constructed elements.
				Array array = Array.CreateInstance(f.FieldType.GetElementType(), int.Parse(value));
				for (int i = 0; i < array.Length; i++) {
					array.SetValue(Activator.CreateInstance(f.FieldType.GetElementType()), i);
				}
				f.SetValue(c, array);
			} else {
				// Remaining fields convert from text with the current culture, with underscores
				// again becoming spaces.
				f.SetValue(c, Convert.ChangeType(value.Replace('_', ' '), f.FieldType));
			}
			return;
		}
		throw new ArgumentException("No field " + name + " on " + go.name);
	}

	static Vector2 Point(string value) {
		string[] xy = value.Split(',');
		// Points are written x,y, for example 1.5,2; Vector2[] values separate points with
		// semicolons.
		return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
	}

	static void CopyFolder(string from, string to) {
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from)) {
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
		}
		foreach (string dir in Directory.GetDirectories(from)) {
			CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}
}
