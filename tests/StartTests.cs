/*
 * Start launches the program against a fresh temp directory and returns the Game component of
 * /Game(Clone), and Buttons reads the label of each button under a path; the other test classes
 * build on both. Tests run one at a time because the program and its scene are global. The tests
 * cover the main menu, console commands in play mode, and WW2T.Do, which calls the matching
 * Command_ method of added facts in priority order until one returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests {

	public static Game Start() {
		Program.Start(Path.Combine(Path.GetTempPath(), "ww2t-test-" + Guid.NewGuid().ToString("N")));
		return GameObject.Find("/Game(Clone)").GetComponent<Game>();
	}

	public static string[] Buttons(string path) {
		return GameObject.Find(path).GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text).ToArray();
	}

	/// <summary>
	/// Logs "priority what" on each Record action and returns goOn.
	/// </summary>
	class Recorder : AbstractFact {
		public List<string> calls;
		public bool goOn = true;
		public Recorder(int priority_, List<string> calls_) { priority = priority_; calls = calls_; }
		public bool Command_Record(string actor, string what) { calls.Add(priority + " " + what); return goOn; }
	}

	[Fact]
	public void StartsFromTheLoadingSceneIntoTheMainMenu() {
		Start();
		Assert.Equal(new[] { "Exit Game", "Play Match", "Edit Map", "Edit Scenario", "About" }, Buttons("Canvas/Layout/GameBar"));
		Program.Do("click About");
		Assert.Contains("WW2T " + Game.VERSION, GameObject.Find("Canvas/Dialog(Clone)/Panel/Vert Divider/Text").GetComponent<Text>().text);
		Program.Do("click Exit Game");
		Assert.True(UnityEngine.Application.isQuitting);
	}

	[Fact]
	public void TypedConsoleLinesReachTheScenarioPlayer() {
		Start();
		Program.Do("click Play Match");
		Assert.Equal(WW2TMode.ScenarioPlayer, GameObject.Find("/Game(Clone)").GetComponent<Game>().ww2t.ww2tmode);
		Program.Do("SendMessage hello there");
		Assert.EndsWith(Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE + "\n", Program.Log());
		Program.Do("click Exit Play");
		Assert.Contains("Play Match", Buttons("Canvas/Layout/GameBar"));
	}

	[Fact]
	public void DoReachesCommandsInPriorityOrderAndLogsUnhandledActions() {
		Game game = Start();
		List<string> calls = new List<string>();
		// The later priority is added first, so the order in calls comes from priority rather than
		// from insertion.
		Recorder late = new Recorder(300, calls), early = new Recorder(5, calls);
		game.ww2t.Add(late);
		game.ww2t.Add(early);
		game.ww2t.Do(WW2T.ACTOR_ENGINE, "Record", new object[] { "a" });
		Assert.Equal(new[] { "5 a", "300 a" }, calls);
		// Returning false at priority 5 stops the chain, so "b" never reaches 300.
		early.goOn = false;
		game.ww2t.Do(WW2T.ACTOR_ENGINE, "Record", new object[] { "b" });
		Assert.Equal(new[] { "5 a", "300 a", "5 b" }, calls);
		game.ww2t.Remove(early);
		Program.Do("Record True False True c");
		Assert.Equal("300 c", calls.Last());
		Program.Do("NoSuchAction");
		// An action that no fact handles ends up named in the last non-empty log line.
		Assert.Contains("NoSuchAction", Program.Log().Split('\n').Last(l => l.Length > 0));
	}
}
