/*
 * Records a command log during a hotseat match, then reloads the match and replays the log. The
 * test captures counter 2's location and the random seed when the recording stops, and expects
 * both again after the replay. The replay runs over engine frames until
 * game.ww2t.isLogReadFromDisk clears.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LogTests {

	/// <summary>
	/// Starts a fresh game and creates and loads match m1 from demo_scenario through clicks. It
	/// returns the Game so the test can read its state.
	/// </summary>
	static Game OpenMatch() {
		Game game = StartTests.Start();
		foreach (string line in new[] { "click Play Match", "click Hotseat", "click Create", "type Create_Match_Offline_Name m1", "click Select Scenario", "click demo_scenario", "click Select Scenario", "click Create Match", "click m1", "click Load" }) {
			Program.Do(line);
		}
		return game;
	}

	[Fact]
	public void AWrittenLogReplaysIntoTheSameState() {
		Game game = OpenMatch();
		Program.Do("click Write Log...");
		Program.Do("type File_Inspector_Input log1");
		Program.Do("click Start Log");
		// Trying to read log1 while it is still being written must put TOOLTIP_LOG_IS_WRITTEN in
		// the log.
		Program.Do("ReadLogFile False False True log1");
		Assert.Contains(Tooltip.TOOLTIP_LOG_IS_WRITTEN, Program.Log());
		Program.Do("click Switch Player");
		foreach (string line in new[] { "EndInspection True True True", "SelectCounter True True True 2", "SelectLocation True True True 30", "SetupUnit True True True" }) {
			Program.Do(line);
		}
		Program.Do("click Stop Log");
		// These expected values are taken right after Stop Log and before the match is left.
		int location = ((Unit)game.ww2t.GetCounterByID(2)).location.id, seed = UnityEngine.Random.seed;
		string[] log = File.ReadAllLines(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_LOG], "log1"));
		// The file must open with the seed marker and end with the last recorded command, which
		// carries the scenarioDefender prefix.
		Assert.StartsWith(WW2T.LOG_RANDOM_SEED, log[0]);
		Assert.EndsWith("scenarioDefender SetupUnit True True True", log[log.Length - 1]);

		Program.Do("click Exit Play");
		foreach (string line in new[] { "click Hotseat", "click m1", "click Load", "click Read Log...", "click log1", "click Load Log" }) {
			Program.Do(line);
		}
		// Runs at most 50 frames. If the replay has not finished by then, the asserts below fail.
		for (int i = 0; i < 50 && game.ww2t.isLogReadFromDisk; i++) {
			Engine.Frame();
		}
		Assert.Equal(location, ((Unit)game.ww2t.GetCounterByID(2)).location.id);
		Assert.Equal(seed, UnityEngine.Random.seed);
	}
}
