/*
 * Central game state and command bus. Add registers a fact: it sets the fact's ww2t and vM fields
 * and indexes each of its public Command_ methods by name in priority order. Do turns a command
 * into one text line, shows it, logs it to disk and sends it over the network as flagged, then
 * calls the matching handlers in order. ReadLogFile and ParseNetworkCommandString parse those same
 * lines back, so replay and remote play both run through Do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public class WW2T : AbstractFact {

	public static string ACTOR_ATTACKER = "scenarioAttacker";
	public static string ACTOR_DEFENDER = "scenarioDefender";
	public static string ACTOR_ENGINE = "engine";
	/// <summary>
	/// Negative index values for Do; only INCREASE_COMMAND_INDEX asks Do to draw the next scenario
	/// command number, while the others travel in the line as given.
	/// </summary>
	public static int INCREASE_COMMAND_INDEX = -1;
	public static int DONT_INCREASE_COMMAND_INDEX = -2;
	public static int SELECT_COMMAND_INDEX = -3;
	public static int SEND_MESSAGE_COMMAND_INDEX = -4;
	public static string LOG_RANDOM_SEED = "# Random seed is ";

	public Game game;
	public WW2TMode ww2tmode = WW2TMode.Undetermined;
	public string guiActor = ACTOR_ATTACKER;

	public Scenario scenario;
	public ScenarioPlayer scenarioPlayer;
	public ScenarioEditor scenarioEditor;
	public MapEditor mapEditor;
	public Selection selection;
	public Inspection inspection;
	public Dice dice;
	public TerrainChart terrainChart;
	public NationalCapabilitiesChart nationalCapabilitiesChart;
	public InfantryFireTable infantryFireTable;
	public Map map;
	public Match match;
	public WebService webService;

	public List<string> commandLineCache = new List<string>();
	/// <summary>
	/// Set to one past the last entry after each shown command, so GetCommandLineFromCache returns
	/// empty until the position is moved back.
	/// </summary>
	public int commandLineCachePosition;
	public bool isLogWrittenToDisk;
	public bool isLogReadFromDisk;
	private StreamWriter logWriter;

	private List<Fact> facts = new List<Fact>();
	/// <summary>
	/// Maps each Command_ method name to its dispatchers, which Add keeps in ascending priority
	/// order.
	/// </summary>
	private Dictionary<string, List<FactDispatcher>> commands = new Dictionary<string, List<FactDispatcher>>();

	public WW2T(Game game_) {
		game = game_;
		webService = new WebService();
	}

	public override void IsInitialized() {
		base.IsInitialized();
		selection = new Selection(this);
		Add(selection);
		inspection = new Inspection();
		Add(inspection);
		dice = new Dice();
		Add(dice);
		// Created here but registered only in OpenScenarioPlayer, so Do cannot reach its Command_
		// methods until then.
		scenarioPlayer = new ScenarioPlayer(this);
		Add(webService);
	}

	private void LoadCharts() {
		// terrainChart doubles as the loaded flag, so both charts are read and registered only
		// once, however often a mode is opened.
		if (terrainChart == null) {
			terrainChart = TerrainChart.LoadChart(vM);
			Add(terrainChart);
			nationalCapabilitiesChart = NationalCapabilitiesChart.LoadChart(vM);
			Add(nationalCapabilitiesChart);
		}
	}

	public void OpenScenarioPlayer() {
		LoadCharts();
		ww2tmode = WW2TMode.ScenarioPlayer;
		Add(scenarioPlayer);
	}

	public void OpenScenarioEditor() {
		LoadCharts();
		ww2tmode = WW2TMode.ScenarioEditor;
		scenarioEditor = new ScenarioEditor(this);
		Add(scenarioEditor);
	}

	public void CloseScenarioEditor() {
		Remove(scenarioEditor);
		scenarioEditor = null;
		ShowMainMenu();
	}

	public void OpenMapEditor() {
		LoadCharts();
		ww2tmode = WW2TMode.MapEditor;
		mapEditor = new MapEditor();
		Add(mapEditor);
	}

	public void ShowMainMenu() {
		ww2tmode = WW2TMode.Undetermined;
		guiActor = ACTOR_ATTACKER;
		game.SetGameMode(GameMode.MainMenu);
	}

	public void Add(Fact fact) {
		if (fact is AbstractFact) {
			((AbstractFact)fact).ww2t = this;
			((AbstractFact)fact).vM = game.vM;
		}
		facts.Add(fact);
		foreach (MethodInfo mi in fact.GetType().GetMethods()) {
			if (mi.Name.StartsWith("Command_")) {
				if (!commands.ContainsKey(mi.Name)) {
					commands.Add(mi.Name, new List<FactDispatcher>());
				}
				List<FactDispatcher> list = commands[mi.Name];
				// Inserts after the last dispatcher whose priority is not higher. With [160, 180,
				// 200], a new 180 lands at index 2, after the existing 180; with no match, index
				// -1 puts it first.
				int ix = list.FindLastIndex(d => d.GetFactInterface().GetPriority() <= fact.GetPriority());
				list.Insert(ix + 1, new FactDispatcher(fact, mi));
			}
		}
		// Runs after registration and field wiring, so IsInitialized can use ww2t and vM and may
		// add further facts.
		fact.IsInitialized();
	}

	public void Remove(Fact fact) {
		if (fact == null) {
			return;
		}
		facts.Remove(fact);
		foreach (List<FactDispatcher> list in commands.Values) {
			list.RemoveAll(d => d.GetFactInterface() == fact);
		}
		fact.Remove();
	}

	public void Do(string actor, string action) {
		Do(INCREASE_COMMAND_INDEX, actor, action, null, true, true, true);
	}

	public void Do(string actor, string action, object[] parameters) {
		Do(INCREASE_COMMAND_INDEX, actor, action, parameters, true, true, true);
	}

	public void Do(string actor, string action, object[] parameters, bool isLogged, bool sendOverNetwork, bool isShownInLog) {
		Do(INCREASE_COMMAND_INDEX, actor, action, parameters, isLogged, sendOverNetwork, isShownInLog);
	}

	public void Do(int index, string actor, string action, object[] parameters, bool isLogged, bool sendOverNetwork, bool isShownInLog) {
		// Without a scenario, or for unlogged commands, the index stays -1 and the line carries
		// -1.
		if (index == INCREASE_COMMAND_INDEX && scenario != null && isLogged) {
			scenario.commandIndex++;
			index = scenario.commandIndex;
		}
		object[] paras = new object[(parameters == null ? 0 : parameters.Length) + 1];
		paras[0] = actor;
		for (int i = 1; i < paras.Length; i++) {
			// Parameters are turned into text here and converted back to each handler's types
			// below, so local calls, log replay and network lines all reach handlers the same way.
			paras[i] = parameters[i - 1] == null ? null : parameters[i - 1].ToString();
		}
		// For example, Do("scenarioAttacker", "Pass") with command index 4 yields "5
		// scenarioAttacker Pass True True True".
		string line = index + " " + actor + " " + action + " " + isLogged + " " + sendOverNetwork + " " + isShownInLog;
		for (int i = 1; i < paras.Length; i++) {
			line += " " + paras[i];
		}
		if (isShownInLog) {
			vM.Log(line, Game.LOG_TYPE_COMMAND);
			commandLineCache.Add(line);
			commandLineCachePosition = commandLineCache.Count;
		}
		List<FactDispatcher> dispatchers;
		// A command is known only if some Command_ method takes the same number of parameters,
		// actor included; Command_Pass(string) accepts no extra parameters.
		if (!commands.TryGetValue("Command_" + action, out dispatchers) || !dispatchers.Exists(d => d.GetMethodInfo().GetParameters().Length == paras.Length)) {
			vM.Log("Command " + action + " with " + (paras.Length - 1) + " parameters is not known", Game.LOG_TYPE_ERROR);
			return;
		}
		if (isLogged) {
			// Reached only after the check, so unknown commands never enter the log file, although
			// shown ones are already in the cache.
			LogToDisk(line);
		}
		if (sendOverNetwork && game.net != null && game.net.isConnectedToOtherPlayer && game.net.netSync != null && actor == guiActor) {
			game.net.netSync.SendCommand(line);
		}
		// Iterates a snapshot, so handlers that add or remove facts do not disturb the walk.
		foreach (FactDispatcher dispatcher in dispatchers.ToArray()) {
			ParameterInfo[] infos = dispatcher.GetMethodInfo().GetParameters();
			if (infos.Length != paras.Length) {
				continue;
			}
			object[] args = new object[paras.Length];
			for (int i = 0; i < args.Length; i++) {
				// Convert.ChangeType uses the current culture; a string that cannot become the
				// parameter type throws.
				args[i] = paras[i] == null ? null : Convert.ChangeType(paras[i], infos[i].ParameterType);
			}
			// A false result from Call skips the remaining dispatchers, which have equal or higher
			// priority values.
			if (!dispatcher.Call(args)) {
				break;
			}
		}
	}

	public string GetCommandLineFromCache() {
		if (commandLineCachePosition < 0 || commandLineCachePosition >= commandLineCache.Count) {
			return string.Empty;
		}
		return commandLineCache[commandLineCachePosition];
	}

	public void ParseNetworkCommandString(string commandLine) {
		// Unlike log replay, this split drops empty tokens, so repeated delimiters are tolerated;
		// lines with a parsing error are ignored without a message.
		Command c = new Command(commandLine.Split(ConsoleInputNew.DELIMITERS, StringSplitOptions.RemoveEmptyEntries));
		if (!c.hasParsingError) {
			// A non-negative index from the sender is dropped and renumbered locally; negative
			// values pass through unchanged.
			Do(c.index < 0 ? c.index : INCREASE_COMMAND_INDEX, c.actor, c.action, c.methodParametersOnly, c.isLogged, Net.DONT_SEND_OVER_NETWORK, c.isShownInLog);
		}
	}

	public Counter GetCounterByID(int id) {
		if (scenario != null) {
			foreach (Counter counter in scenario.counters) {
				if (counter.id == id) {
					return counter;
				}
			}
		}
		return null;
	}

	public void PlaySound(int id) {
		game.PlaySound(id);
	}

	public void StartLogFile(string logFileName) {
		try {
			logWriter = new StreamWriter(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_LOG], logFileName));
		} catch (Exception e) {
			Game.DefNull(e);
			vM.Log("Could not write log file " + logFileName, Game.LOG_TYPE_ERROR);
			return;
		}
		logWriter.AutoFlush = true;
		isLogWrittenToDisk = true;
		// The seed is the first line written, so replay restores it before any command and random
		// draws repeat.
		LogToDisk(LOG_RANDOM_SEED + UnityEngine.Random.seed);
		vM.Log("Writing log file " + logFileName);
		scenarioPlayer.Test();
	}

	public void StopLogFile(string actor) {
		CleanUpLogOnDestroy();
		vM.Log("Log file closed");
		scenarioPlayer.Test();
	}

	public void LogToDisk(string line) {
		if (isLogWrittenToDisk && logWriter != null) {
			logWriter.WriteLine(line);
		}
	}

	public void CleanUpLogOnDestroy() {
		if (logWriter != null) {
			logWriter.Close();
			logWriter = null;
		}
		isLogWrittenToDisk = false;
	}

	public void ReadLogFileTimed(string actor, string logFileName, string deltaTime) {
		string[] lines;
		try {
			lines = File.ReadAllLines(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_LOG], logFileName));
		} catch (Exception e) {
			Game.DefNull(e);
			vM.Log("Could not read log file " + logFileName, Game.LOG_TYPE_ERROR);
			return;
		}
		// Parsed with the invariant culture, so "0.5" means half a second between commands in any
		// locale.
		game.StartCoroutine(ReadLogFile(lines, float.Parse(deltaTime, System.Globalization.CultureInfo.InvariantCulture)));
	}

	/// <summary>
	/// Runs as a coroutine that waits deltaTime after each command; seed, blank and comment lines
	/// cost no wait.
	/// </summary>
	private System.Collections.IEnumerator ReadLogFile(string[] lines, float deltaTime) {
		isLogReadFromDisk = true;
		if (game.net.isConnectedToOtherPlayer) {
			game.net.netSync.SendStartReadingFromLog();
		}
		foreach (string line in lines) {
			if (line.StartsWith(LOG_RANDOM_SEED)) {
				UnityEngine.Random.seed = int.Parse(line.Substring(LOG_RANDOM_SEED.Length));
			} else if (line.Trim() != string.Empty && !line.StartsWith(Game.CONFIG_COMMENT)) {
				Command c = new Command(line.Split(ConsoleInputNew.DELIMITERS));
				Do(c.index < 0 ? c.index : INCREASE_COMMAND_INDEX, c.actor, c.action, c.methodParametersOnly, c.isLogged, c.doSendOverNetwork, c.isShownInLog);
				yield return new WaitForSeconds(deltaTime);
			}
		}
		isLogReadFromDisk = false;
		if (game.net.isConnectedToOtherPlayer) {
			game.net.netSync.SendStopReadingFromLog();
		}
		vM.Log("Log file read");
	}

	public void CloseScenarioPlayer() {
		bool wasPlaying = ww2tmode == WW2TMode.Scenario;
		if (wasPlaying) {
			StopScenarioPlayer();
		}
		Remove(scenarioPlayer);
		scenarioPlayer = new ScenarioPlayer(this);
		if (wasPlaying) {
			OpenScenarioPlayer();
		} else {
			ShowMainMenu();
		}
	}

	public void StopScenarioPlayer() {
		scenarioPlayer.StopGamePlay();
		inspection.Clear();
		selection.Clear();
		ww2tmode = WW2TMode.ScenarioPlayer;
	}
}
