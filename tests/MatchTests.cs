/*
 * Plays hotseat matches of the demo scenario from end to end. Each test starts a fresh game with
 * StartTests.Start, sends text commands such as "click <label>" through Program.Do, and checks the
 * game state and the text returned by Program.Log. All helpers read the static game field, so
 * Open, OpenInRally or StartTests.Start must run first in each test. Click and AsActor switch the
 * hotseat view to the other side when needed. OpenInRally builds on Open and reaches the Rally
 * phase by ending both inspections, committing both setups and placing both snipers.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests {

	/// <summary>
	/// Each test assigns this field before using any helper. It is static and shared by the whole
	/// class; xUnit does not run tests of one class in parallel by default.
	/// </summary>
	static Game game;

	/// <summary>
	/// The lines run in the given order, and each one sees the state left by the ones before it.
	/// </summary>
	static void Do(params string[] lines) {
		foreach (string line in lines) {
			Program.Do(line);
		}
	}

	/// <summary>
	/// Returns true when some interactable button has a child Text equal to the label. The two
	/// characters backslash-n in the label become a real newline first, so a multi-line label can
	/// be written as "(Un-)Conceal\\nUnit", the same way the command strings write it.
	/// </summary>
	static bool IsActive(string label) {
		return Program.Find<Button>().Any(b => b.interactable && b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == label.Replace("\\n", "\n"));
	}

	/// <summary>
	/// Sends only one Switch Player. That is enough to show the acting side when there are two
	/// sides.
	/// </summary>
	static void AsActor() {
		if (game.ww2t.guiActor != game.ww2t.scenario.actor) {
			Program.Do("click Switch Player");
		}
	}

	/// <summary>
	/// If the button is not active for the side shown, this switches player once and then clicks
	/// anyway. OpenInRally can therefore repeat a step, such as End Inspection, for the other side
	/// without tracking whose turn it is.
	/// </summary>
	static void Click(string label) {
		if (!IsActive(label)) {
			Program.Do("click Switch Player");
		}
		Program.Do("click " + label);
	}

	/// <summary>
	/// Callers cast the result to the counter type their assertion needs.
	/// </summary>
	static Counter Counter(int id) {
		return game.ww2t.GetCounterByID(id);
	}

	/// <summary>
	/// Both "click Select Scenario" steps are needed, one before and one after choosing
	/// demo_scenario. The first test shows that a match loaded this way stands in the Setup phase.
	/// </summary>
	static void Open() {
		game = StartTests.Start();
		Do("click Play Match", "click Hotseat", "click Create", "type Create_Match_Offline_Name m1", "click Select Scenario", "click demo_scenario", "click Select Scenario", "click Create Match", "click m1", "click Load");
	}

	/// <summary>
	/// AsActor comes first because the sniper commands are sent as the acting side. Every sniper is
	/// placed at location 26; SavedMatches later asserts that counter 22 is in that hex.
	/// </summary>
	static void PlaceSniper(int id) {
		AsActor();
		Do("SelectPlayerCountersNew True True True " + id, "SelectLocation True True True 26", "click Place Sniper", "click Commit Sniper");
	}

	/// <summary>
	/// Each step is clicked twice so that both sides pass it, and each sniper is placed in turn.
	/// The second test asserts that this exact sequence ends in the Rally phase.
	/// </summary>
	static void OpenInRally() {
		Open();
		Click("End Inspection");
		Click("End Inspection");
		Click("Commit Setup");
		Click("Commit Setup");
		PlaceSniper(23);
		PlaceSniper(22);
		Click("End Phase");
		Click("End Phase");
	}

	[Fact]
	public void CreatesAMatchFromTheShippedScenarioAndOpensIt() {
		game = StartTests.Start();
		Do("click Play Match", "click Hotseat", "click Create", "click Create Match");
		// Create Match clicked before a name and a scenario are given must log this prompt.
		Assert.Contains("Select a scenario and give the match a name", Program.Log());
		Do("type Create_Match_Offline_Name m1", "click Select Scenario", "click demo_scenario", "click Select Scenario", "click Defender", "click Create Match");
		// The match is read back from its XML file in the configured matches directory, so the
		// test checks what was written to disk.
		Match created = (Match)Game.DeserializeObject(File.ReadAllText(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], "m1")), new XmlSerializer(typeof(Match)));
		Assert.Equal(new[] { "demo_scenario", Scenario.SCENARIO_DEFENDER }, new[] { created.scenarioName, created.hostRole });
		Do("click m1", "click Load from Autosave");
		// A new match has no autosave yet. Loading from autosave therefore logs a failure and
		// leaves game.ww2t.match null.
		Assert.Contains("Could not find/load match m1", Program.Log());
		Assert.Null(game.ww2t.match);
		Do("click m1", "click Load");
		Assert.Equal(WW2TMode.Scenario, game.ww2t.ww2tmode);
		Assert.Equal(Scenario.PHASE_NAME_SETUP, game.ww2t.scenario.phaseName);
		Assert.Contains("Inspect Scenario OB by Russian", Program.Log());
	}

	[Fact]
	public void BothSidesInspectConcealMakeDummiesPlaceSnipersAndCommitTheSetup() {
		Open();
		Click("End Inspection");
		Click("End Inspection");
		Assert.Contains("Setup Units by Russian", Program.Log());
		AsActor();
		Do("SelectPlayerCountersNew True True True 9", "click (Un-)Conceal\\nUnit");
		Assert.True(((Unit)Counter(9)).IsConcealed());
		Do("SelectLocation True True True 33", "click Create\\nDummy Unit");
		// Single throws unless exactly one dummy exists, so this line also checks that Create
		// Dummy Unit made exactly one.
		Dummy dummy = game.ww2t.scenario.counters.OfType<Dummy>().Single();
		Do("SelectPlayerCountersNew True True True " + dummy.id, "click Remove\\nDummy Unit");
		Assert.Empty(game.ww2t.scenario.counters.OfType<Dummy>());
		Do("SelectPlayerCountersNew True True True 2", "click (Un-)Conceal\\nUnit", "DeselectAll True True True", "SelectCounter True True True 2", "SelectLocation True True True 56", "SetupUnit True True True");
		// Expects counter 2 at location 56 and no concealment points left on setup area counter 0
		// after the concealments above.
		Assert.Equal(new[] { 56, 0 }, new[] { Counter(2).location.id, ((SetupArea)Counter(0)).concealmentPoints });
		Click("Commit Setup");
		Click("Commit Setup");
		PlaceSniper(23);
		PlaceSniper(22);
		Assert.Same(game.ww2t.map.GetLocationByID(26).hex, Counter(23).hex);
		// The expected text has two spaces before German and must match the log exactly.
		Assert.Contains("Sniper placement committed by  German", Program.Log());
		Click("End Phase");
		Click("End Phase");
		Assert.Equal(Scenario.PHASE_NAME_RALLY, game.ww2t.scenario.phaseName);
	}

	[Fact]
	public void AUnitSetsUpInsideItsAreaWithItsSupportWeaponAndIsRefusedOutside() {
		Open();
		Click("End Inspection");
		Click("End Inspection");
		AsActor();
		Do("SelectPlayerCountersNew True True True 9", "SelectLocation True True True 8", "SetupUnit True True True");
		// Location 8 lies outside counter 9's setup area, so the unit stays at its start location
		// 56 and the tooltip is logged.
		Assert.Equal(56, Counter(9).location.id);
		Assert.Contains(Tooltip.TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA, Program.Log());
		Do("SelectLocation True True True 39", "click Setup Unit");
		Assert.Equal(39, Counter(9).location.id);
		Do("SelectCounter True True True 3", "click Setup Assign\\nSupport Weapon");
		// The assigned support weapon takes counter 9 as its possessor and moves to its location,
		// 39.
		Assert.Equal(9, ((SupportWeapon)Counter(3)).isPossessedBy);
		Assert.Equal(39, Counter(3).location.id);
	}

	[Fact]
	public void RallyPhaseRalliesDeploysRecombinesRepairsTransfersAndRecoversWithTheDiceInTheLog() {
		OpenInRally();
		((Unit)Counter(11)).isBroken = true;
		((Unit)Counter(20)).isBroken = true;
		((SupportWeapon)Counter(17)).isMalfunctioned = true;
		((SupportWeapon)Counter(12)).DropFromInfantry();
		// The seed makes the rolls repeatable. The assertions match only the log text before the
		// dice values.
		Do("SetRandomSeed True False True 6");
		Do("SelectPlayerCountersNew True True True 11", "click Rally");
		Assert.Contains("Squad #11  Morale 9 DR", Program.Log());
		Do("SelectPlayerCountersNew True True True 20", "click Self Rally");
		Assert.Contains("Squad #20  Morale 7 DR", Program.Log());
		Do("SelectPlayerCountersNew True True True 19", "click Deploy Squad", "SelectPlayerCountersNew True True True 19", "click Recombine\\nHalf Squad");
		Assert.Contains("Deploy Squad #14 German \nOriginal/Final DR", Program.Log());
		Assert.Contains("Half Squads recombined into Squad #", Program.Log());
		// Counter 16 is selected with 18 added. After the repair, Transfer hands SW 17 to counter
		// 18, as the next assertion checks.
		Do("SelectPlayerCountersNew True True True 16", "SelectCounter True True True 18", "click Repair\\nSupport Weapon");
		Assert.Contains("SW #17  dr", Program.Log());
		Do("SelectPlayerCountersNew True True True 16", "click Transfer\\nSupport Weapon");
		Assert.Equal(18, ((SupportWeapon)Counter(17)).isPossessedBy);
		Do("SelectPlayerCountersNew True True True 13", "SelectCounter True True True 11", "click Recover\\nSupport Weapon");
		Assert.Contains("SW recovered by infantry: 13 with original/final dr of", Program.Log());
		Assert.Equal(13, ((SupportWeapon)Counter(12)).isPossessedBy);
	}

	[Fact]
	public void EndPhaseAndPassesGoThroughAllNinePhasesIntoTheNextTurn() {
		OpenInRally();
		Click("End Phase");
		Click("End Phase");
		Click("End Phase");
		// Counter 11 moves 49, then 21, then 22. A pass follows each move: by button, by the P
		// key, and by the Pass button after Switch Player. That gives the three pass lines counted
		// below.
		Do("SelectPlayerCountersNew True True True 11", "SelectLocation True True True 49", "click Move", "click Pass other Player");
		Do("SelectLocation True True True 21", "click Move");
		// The key is held for exactly one engine frame and then released, so later frames do not
		// see it again.
		Input.pressed.Add(KeyCode.P);
		Engine.Frame();
		Input.pressed.Clear();
		Do("SelectLocation True True True 22", "click Move", "click Switch Player", "click Pass");
		Assert.Equal(3, Program.Log().Split('\n').Count(l => l == "Player scenarioDefender passed"));
		Assert.Equal(22, Counter(11).location.id);
		// This loop has no bound and stops only when the turn number leaves 0.
		while (game.ww2t.scenario.turn == 0) {
			Click("End Phase");
		}
		// Each search starts after the previous match, so the phase-start lines must appear in
		// this order: the names from index 4 onward, then from index 1 onward in the next turn.
		int from = Program.Log().IndexOf("Movement Phase started");
		foreach (string phase in Scenario.PHASE_NAMES.Skip(4).Concat(Scenario.PHASE_NAMES.Skip(1))) {
			from = Program.Log().IndexOf(phase + " Phase started", from + 1);
			Assert.True(from > 0, phase);
		}
		Assert.Equal(new[] { Scenario.SCENARIO_ATTACKER, Scenario.SCENARIO_ATTACKER, Scenario.PHASE_NAME_RALLY }, new[] { game.ww2t.scenario.attacker, game.ww2t.scenario.actor, game.ww2t.scenario.phaseName });
	}

	[Fact]
	public void SavedMatchesOpenAgainWhereTheyWere() {
		OpenInRally();
		Click("End Phase");
		Do("click Save Match", "click Save Match As...", "type File_Inspector_Input m2", "click Save Match As");
		Assert.Equal("m2", game.ww2t.match.name);
		Assert.True(File.Exists(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], "m2")));
		// The match was saved as m2, so loading m1 checks that it keeps its own state: Rally, the
		// defender acting, and sniper 22 still at location 26's hex.
		Do("click Exit Play", "click Hotseat", "click m1", "click Load");
		Assert.Equal(new[] { Scenario.PHASE_NAME_RALLY, Scenario.SCENARIO_DEFENDER }, new[] { game.ww2t.scenario.phaseName, game.ww2t.scenario.actor });
		Assert.Same(game.ww2t.map.GetLocationByID(26).hex, Counter(22).hex);
		Click("End Phase");
		Assert.Equal(Scenario.PHASE_NAME_PREP_FIRE, game.ww2t.scenario.phaseName);
		// Loading from autosave gives the state after the End Phase above, with the attacker
		// acting in Prep Fire.
		Do("click Exit Play", "click Hotseat", "click m1", "click Load from Autosave");
		Assert.Equal(new[] { Scenario.PHASE_NAME_PREP_FIRE, Scenario.SCENARIO_ATTACKER }, new[] { game.ww2t.scenario.phaseName, game.ww2t.scenario.actor });
	}

	[Fact]
	public void SaveMatchAsWithNoNameKeepsTheMatchSavingUnderItsName() {
		Open();
		// With an empty name, Save Match As keeps the name m1, and the following Save Match writes
		// under that name.
		Do("click Save Match As...", "type File_Inspector_Input ", "click Save Match As", "click Save Match");
		Assert.Equal("m1", game.ww2t.match.name);
		Assert.EndsWith("Match m1 saved\n", Program.Log());
	}

	[Fact]
	public void ALocalInspectLeavesTheCommandIndex() {
		Open();
		int index = game.ww2t.scenario.commandIndex;
		// The command index must stay the same after this command.
		Do("InspectHex False False False 3 3");
		Assert.Equal(index, game.ww2t.scenario.commandIndex);
	}

	[Fact]
	public void ACapitulationRefusedGoesOnAndOneAcceptedEndsTheMatch() {
		OpenInRally();
		Do("click Capitulate", "click Capitulate");
		Click("Don't accept Capitulation");
		Assert.Contains("Capitulation not accepted Russian", Program.Log());
		Assert.Null(game.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.Equal(Scenario.SCENARIO_ATTACKER, game.ww2t.scenario.actor);
		// Here the capitulation is sent in command form rather than by button, and Save Match
		// comes before it is accepted.
		Do("click Switch Player", "Capitulate True True True", "click Save Match");
		Click("Accept Capitulation");
		Assert.Contains("Match ended, Scenario Attacker (German) player lost.", Program.Log());
	}

	[Fact]
	public void AtTheLastTurnsEndTheVictoryConditionNamesTheWinner() {
		OpenInRally();
		// The turn is set one below the maximum, and the condition fails first. Giving the
		// attacker control of locations 57 and 58 then makes the attacker win.
		game.ww2t.scenario.turn = game.ww2t.scenario.maxTurns - 1;
		Assert.False(game.ww2t.scenario.victoryCondition.Test(game.ww2t));
		game.ww2t.map.GetLocationByID(57).SetControl(Scenario.SCENARIO_ATTACKER, false);
		game.ww2t.map.GetLocationByID(58).SetControl(Scenario.SCENARIO_ATTACKER, false);
		// This loop has no bound and clicks End Phase until the log reports the end of the match.
		while (!Program.Log().Contains("Match ended")) {
			Click("End Phase");
		}
		Assert.Contains("Match ended, Scenario Attacker (German) player won.", Program.Log());
	}

	[Fact]
	public void ExitPlayReturnsToTheScenarioPlayerMenuAndAStoppedMatchStartsAgain() {
		OpenInRally();
		Do("click Exit Play");
		Assert.Equal(WW2TMode.ScenarioPlayer, game.ww2t.ww2tmode);
		Assert.Null(game.ww2t.scenario);
		Assert.Contains("Hotseat", StartTests.Buttons("Canvas/Layout/GameBar"));
		Do("click Hotseat", "click m1", "click Load");
		// Stopping the player clears the match. StartMatch(false) then has to start again from the
		// Setup phase.
		game.ww2t.StopScenarioPlayer();
		Assert.Null(game.ww2t.match);
		game.ww2t.scenarioPlayer.StartMatch(false);
		Assert.Equal(Scenario.PHASE_NAME_SETUP, game.ww2t.scenario.phaseName);
		Assert.IsType<SetupPhase>(game.ww2t.scenarioPlayer.GetCurrentPhase());
	}
}
