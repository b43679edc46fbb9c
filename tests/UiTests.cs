/*
 * Drives the interface through Program.Do commands, such as "click" on a label and "type" into a
 * named field, then checks scene objects found by path. OpenScenario loads demo_scenario in the
 * scenario editor, and OpenMatch creates a hotseat match m1 on it and loads it; both start a fresh
 * program through StartTests.Start. Click turns a world point into a mouse position through the
 * map camera and holds a button for exactly one Engine.Frame, so map clicks take the player's
 * route through colliders. CounterObject finds a counter's view object by id and returns null once
 * the counter is gone.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests {

	/// <summary>
	/// This is the content of the file explorer list; the same path lists both scenarios and
	/// matches.
	/// </summary>
	const string FILES = "Canvas/Layout/Center/Center/Spacer/File Inspector/File Inspector Background/Scroll Rect File Inspector/Scroll Rect Content";

	/// <summary>
	/// Texts come in hierarchy order, so tests index into them, with [0] being the heading.
	/// </summary>
	static string[] Texts(string path) {
		return GameObject.Find(path).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
	}

	static Game OpenScenario() {
		Game game = StartTests.Start();
		Program.Do("click Edit Scenario");
		Program.Do("click Select Scenario");
		Program.Do("click demo_scenario");
		Program.Do("click Load");
		return game;
	}

	static Game OpenMatch() {
		Game game = StartTests.Start();
		Program.Do("click Play Match");
		Program.Do("click Hotseat");
		Program.Do("click Create");
		Program.Do("type Create_Match_Offline_Name m1");
		// Select Scenario opens the explorer the first time and takes the chosen file the second
		// time, as the input field check in the match test shows.
		Program.Do("click Select Scenario");
		Program.Do("click demo_scenario");
		Program.Do("click Select Scenario");
		Program.Do("click Create Match");
		Program.Do("click m1");
		Program.Do("click Load");
		return game;
	}

	static void Click(Game game, int button, Vector2 worldPos) {
		Input.mousePosition = game.vM.mapCamera.WorldToScreenPoint(worldPos);
		// Mouse0 plus 1 is Mouse1, which is used below to inspect a hex.
		Input.pressed.Add(KeyCode.Mouse0 + button);
		Engine.Frame();
		// Cleared after the frame so the press does not repeat on later frames.
		Input.pressed.Clear();
	}

	static GameObject CounterObject(int id) {
		// Transform.Find searches only the direct children of Counters.
		Transform counter = GameObject.Find("Map View(Clone)/Counters").transform.Find("Counter " + id);
		return counter == null ? null : counter.gameObject;
	}

	[Fact]
	public void FileExplorerListsTheScenariosLoadsTheChosenOneAndCancelCloses() {
		Game game = StartTests.Start();
		Program.Do("click Edit Scenario");
		Program.Do("click Select Scenario");
		// The expected names come from the scenario directory and must match the listed buttons in
		// the same order.
		string[] files = Directory.GetFiles(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]).Select(Path.GetFileName).ToArray();
		Assert.Equal(files, GameObject.Find(FILES).GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text).ToArray());
		Program.Do("click Cancel Load Scenario");
		// Cancel closes the explorer without leaving the scenario editor.
		Assert.False(game.vM.fileExplorer.activeSelf);
		Assert.Equal(WW2TMode.ScenarioEditor, game.ww2t.ww2tmode);
		Program.Do("click Select Scenario");
		Program.Do("click demo_scenario");
		Program.Do("click Load");
		Assert.Equal("demo_scenario", game.ww2t.scenario.name);
		Assert.False(game.vM.fileExplorer.activeSelf);
	}

	[Fact]
	public void FileExplorerCreatesAMatchOnAScenarioAndOpensItFromTheMatchList() {
		Game game = StartTests.Start();
		Program.Do("click Play Match");
		Program.Do("click Hotseat");
		Program.Do("click Create");
		Program.Do("type Create_Match_Offline_Name m1");
		Program.Do("click Select Scenario");
		// Cancelling the explorer returns to the Create Match dialog, which is still open.
		Program.Do("click Cancel");
		Assert.True(game.vM.createMatch.activeSelf);
		Program.Do("click Select Scenario");
		Program.Do("click demo_scenario");
		Program.Do("click Select Scenario");
		Assert.Equal("demo_scenario", GameObject.Find("Create Match Offline Scenario").GetComponent<InputField>().text);
		Program.Do("click Create Match");
		Assert.Contains("m1", Texts(FILES));
		Program.Do("click m1");
		Program.Do("click Load");
		Assert.Equal(WW2TMode.Scenario, game.ww2t.ww2tmode);
		Assert.Equal("m1", game.ww2t.match.name);
		Assert.False(game.vM.fileExplorer.activeSelf);
	}

	[Fact]
	public void InspectorsShowTheHexAndTheCountersAndClickingOneSelectsIt() {
		Game game = OpenScenario();
		Program.Do("InspectHex True True True 6 1");
		// The inspector text names the hex and then lists each terrain entry by part and level.
		Assert.Equal("Hex 6,1\nexternal level 0: OpenGround\ncenter level 0: StoneBuilding\ncenter level 1: StoneBuilding\n", Texts("Canvas/Layout/Center/Right/Hex Inspector")[0]);
		Program.Do("InspectPlayerCountersNew True True True 2");
		// The first line names the hex and side, and the counters follow in the inspector's own
		// order rather than by id.
		Assert.Equal(new[] { "Hex 6,1 Russian", "#2 Russian Squad fp 4, range 4, morale 7, good order", "#4 Russian Leader leadership -1, morale 8, good order", "#5 Russian Squad fp 4, range 4, morale 7, good order", "#3 Russian LightMachineGun fp 2, range 6, breakdown 11, functioning", "#6 Russian HeavyMachineGun fp 6, range 12, breakdown 11, functioning" }, Texts("Canvas/Layout/Center/Left/Counter Inspector"));
		Program.Do("click #3 Russian LightMachineGun fp 2, range 6, breakdown 11, functioning");
		// Clicking a line makes that counter the only selected one.
		Assert.Equal(new[] { 3 }, game.ww2t.selection.GetPlayerCounters(WW2T.ACTOR_ENGINE).Select(c => c.id));
		Program.Do("InspectCountersAttacker True True True");
		string[] lines = Texts("Canvas/Layout/Center/Left/Counter Inspector");
		Assert.Equal("German", lines[0]);
		// Substring(1) drops the #, so "#11 ..." yields 11, and the attacker list runs from 11 to
		// 21.
		Assert.Equal(new[] { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21 }, lines.Skip(1).Select(l => int.Parse(l.Split(' ')[0].Substring(1))));
	}

	[Fact]
	public void MapToolBarHidesCountersWatchesTheOpponentAndShowsTheScenarioDescription() {
		Game game = OpenScenario();
		Assert.Equal(new[] { "Show/Hide Counters [H]", "Show/Hide Objectives [V]", "Watch opponent [F]", "Show Scenario Description" }, StartTests.Buttons("Canvas/Layout/Center/Center/Panel MapToolBar"));
		Program.Do("click Show/Hide Counters [H]");
		// GameObject.Find finds only active objects, so hidden counters leave no match.
		Assert.False(GameObject.Find("Map View(Clone)/Counters") != null);
		Program.Do("click Show/Hide Counters [H]");
		Assert.True(CounterObject(2).activeInHierarchy);
		Program.Do("click Watch opponent [F]");
		// With watching on, moving counter 13 to location 30 moves the map camera onto it; the
		// Vector2 casts compare only x and y.
		game.ww2t.GetCounterByID(13).SetLocation(game.ww2t.map.GetLocationByID(30));
		Assert.Equal((Vector2)CounterObject(13).transform.position, (Vector2)game.vM.mapCamera.transform.position);
		Program.Do("click Show Scenario Description");
		Assert.Equal(game.ww2t.scenario.description, Texts("Scenario Description(Clone)/Description")[0]);
		GameObject victoryConditions = GameObject.Find("Scenario Description(Clone)/Victory Conditions");
		Assert.Equal(game.ww2t.scenario.descriptionVictoryConditions, victoryConditions.GetComponent<Text>().text);
		// Toggling objectives while the description is open hides its victory conditions.
		Program.Do("click Show/Hide Objectives [V]");
		Assert.False(victoryConditions.activeSelf);
		Program.Do("click CLOSE");
		Assert.Null(GameObject.Find("Scenario Description(Clone)"));
	}

	[Fact]
	public void ShowHideObjectivesMarksTheVictoryConditionLocationsWithTheDescriptionClosed() {
		Game game = OpenMatch();
		Program.Do("click Show/Hide Objectives [V]");
		// With the description closed, the same toggle places Objective markers on victory
		// locations such as 57 and 58, at their hex's world position.
		Assert.Equal(game.ww2t.map.GetLocationByID(57).hex.worldPos, (Vector2)GameObject.Find("Map View(Clone)/Objective 57").transform.position);
		Assert.NotNull(GameObject.Find("Map View(Clone)/Objective 58"));
		Program.Do("click Show/Hide Objectives [V]");
		Assert.Null(GameObject.Find("Map View(Clone)/Objective 57"));
	}

	[Fact]
	public void SaveScenarioAfterSaveScenarioAsLeavesTheOriginal() {
		OpenScenario();
		string original = File.ReadAllText(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], "demo_scenario"));
		// Save As switches the target name, so the later Save must not write to demo_scenario.
		Program.Do("SaveScenarioAs True True True ostfront_7");
		Program.Do("click Save Scenario");
		Assert.Equal(original, File.ReadAllText(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], "demo_scenario")));
	}

	[Fact]
	public void MapShowsEachCounterOnItsHexAndFollowsSelectingMovingAndRemoving() {
		Game game = OpenScenario();
		foreach (PlayerCounter counter in game.ww2t.scenario.counters.OfType<PlayerCounter>()) {
			// Each view sits at its position in the hex, scaled by Map.SCALE.
			Assert.Equal((Vector2)(counter.GetPositionInHex() * Map.SCALE), (Vector2)CounterObject(counter.id).transform.position);
		}
		// There is one view child per player counter, and no more.
		Assert.Equal(game.ww2t.scenario.counters.OfType<PlayerCounter>().Count(), GameObject.Find("Map View(Clone)/Counters").transform.childCount);
		Program.Do("SelectCounter True True True 14");
		Assert.True(CounterObject(14).transform.Find("Selected").gameObject.activeSelf);
		Assert.False(CounterObject(15).transform.Find("Selected").gameObject.activeSelf);
		Program.Do("SelectCounter True True True 12");
		Program.Do("AssignSW True True True");
		// After AssignSW, counter 12 shares the position of 14, and RemoveCounter then removes
		// both views.
		Assert.Equal(CounterObject(14).transform.position, CounterObject(12).transform.position);
		Program.Do("RemoveCounter True True True");
		Assert.Null(CounterObject(14));
		Assert.Null(CounterObject(12));
	}

	[Fact]
	public void SaveMatchAsAndStartLogUseTheTypedNameOnceTheExplorerIsClosed() {
		Game game = OpenMatch();
		Program.Do("click Save Match As...");
		// The name typed into the explorer input is used once the explorer closes, both for saving
		// and for the log.
		Program.Do("type File_Inspector_Input m2");
		Program.Do("click Save Match As");
		Assert.True(File.Exists(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], "m2")));
		Program.Do("click Write Log...");
		Program.Do("type File_Inspector_Input log1");
		Program.Do("click Start Log");
		Assert.True(game.ww2t.isLogWrittenToDisk);
		Assert.False(game.vM.fileExplorer.activeSelf);
	}

	[Fact]
	public void MapInputClicksReachCountersTerrainAndReportFlagsThroughTheirColliders() {
		Game game = OpenScenario();
		Click(game, 0, CounterObject(20).transform.position);
		// A left click on squad 20 selects 20 together with 21; the ids are sorted because the
		// selection order is not checked.
		Assert.Equal(new[] { 20, 21 }, game.ww2t.selection.GetPlayerCounters(WW2T.ACTOR_ENGINE).Select(c => c.id).OrderBy(i => i));
		// Button 1 on hex 3,3 fills the hex inspector.
		Click(game, 1, game.ww2t.map.GetHex(3, 3).worldPos);
		Assert.StartsWith("Hex 3,3\n", Texts("Canvas/Layout/Center/Right/Hex Inspector")[0]);
		PlayerCounter squad = (PlayerCounter)game.ww2t.GetCounterByID(20);
		squad.Report(ReportEvent.PINNED_ID);
		// Refresh brings the report into the view, which then shows its flag.
		squad.Refresh();
		GameObject flag = CounterObject(20).transform.Find("Report").gameObject;
		Assert.True(flag.activeSelf);
		// Clicking the flag lists the counter's reports and hides the flag.
		Click(game, 0, flag.transform.position);
		Assert.Equal(new[] { "#20 " + ReportEvent.PINNED_ID }, Texts("Canvas/Counter Report/Counter Report Divider"));
		Assert.False(flag.activeSelf);
	}

	[Fact]
	public void TheOpponentSeesNeitherHiddenUnitsNorConcealedDetailsNorSelectionsTillPlayersSwitch() {
		Game game = OpenMatch();
		Unit german = (Unit)game.ww2t.GetCounterByID(11);
		german.Hide();
		german.Conceal();
		// A hidden, concealed unit stays visible to its own side.
		german.Refresh();
		Assert.True(CounterObject(11).activeSelf);
		Program.Do("click Switch Player");
		Assert.False(CounterObject(11).activeSelf);
		Program.Do("InspectPlayerCountersNew True True True 11");
		// To the opponent, the concealed unit shows only as "?".
		Assert.Equal("#11 German ?", Texts("Canvas/Layout/Center/Left/Counter Inspector")[1]);
		Program.Do("SelectHex True True True 1 1");
		// Selecting hex 1,1 shows a marker named for the defender on location 7, and switching
		// back hides it.
		GameObject marker = GameObject.Find("Map View(Clone)/Location 7 " + WW2T.ACTOR_DEFENDER);
		Assert.True(marker.activeSelf);
		Program.Do("click Switch Player");
		Assert.False(marker.activeSelf);
		Assert.True(CounterObject(11).activeSelf);
		Program.Do("InspectPlayerCountersNew True True True 11");
		Assert.StartsWith("#11 German Squad", Texts("Canvas/Layout/Center/Left/Counter Inspector")[1]);
	}
}
