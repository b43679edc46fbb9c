/*
 * Drives the scenario editor through text commands and checks the infantry fire table's lookups.
 * Each test starts a fresh game with StartTests.Start. The editor tests feed command lines to
 * Program.Do, then check the reopened scenario's counters or the end of Program.Log. The chart
 * tests load the InfantryFireTable from that game's vM and compare the firepower columns and
 * results it returns.
 */
using System.Linq;
using Xunit;

public class ChartTests {

	/// <summary>
	/// Runs the lines in order through Program.Do, so each line acts on the selection and scenario
	/// that the lines before it left.
	/// </summary>
	static void Do(params string[] lines) {
		foreach (string line in lines) {
			Program.Do(line);
		}
	}

	[Fact]
	public void ScenarioEditorAddsAssignsRemovesAndSavesWhatReopens() {
		Game game = StartTests.Start();
		// The assertions show the added counters take ids 22 to 27 in the order they are added and
		// the setup area takes 28. Selecting 25 and then 22 before AssignSW gives light machine
		// gun 25 to squad 22. Removing 27 drops the heavy machine gun, so it is missing from the
		// reopened list.
		Do("click Edit Scenario", "click Select Scenario", "LoadScenario True False True demo_scenario", "SelectHex True True True 3 3",
			"AddSquad True True True German scenarioAttacker 1 467 21", "AddHalfSquad True True True German scenarioAttacker 2 447 21",
			"AddLeader True True True German scenarioAttacker 8 0 21", "AddLightMachineGun True True True German scenarioAttacker MG34 21",
			"AddMediumMachineGun True True True German scenarioAttacker MG42 21", "AddHeavyMachineGun True True True German scenarioAttacker MG08 21",
			"SelectCounter True True True 25", "SelectCounter True True True 22", "AssignSW True True True", "DeselectAll True True True",
			"SelectHex True True True 3 3", "AddSetupArea True True True", "DeselectAll True True True", "SelectSetupArea True True True 28",
			"SetConcealmentPoints True True True 2", "SelectCounter True True True 22", "AssignSetupCondition True True True 1 3", "DeselectAll True True True",
			"SelectCounter True True True 27", "RemoveCounter True True True", "SaveScenarioAs True False True demo_scenario_2",
			"CloseScenario True False True", "click Select Scenario", "LoadScenario True False True demo_scenario_2");
		Scenario scenario = game.ww2t.scenario;
		// Only ids of 22 and up are compared, so the counters demo_scenario already had are left
		// out; the order is that of the counters list after demo_scenario_2 is reopened.
		Assert.Equal(new[] { "Squad", "HalfSquad", "Leader", "LightMachineGun", "MediumMachineGun", "SetupArea" }, scenario.counters.Where(c => c.id >= 22).Select(c => c.GetType().Name));
		Squad squad = (Squad)scenario.GetCounterByID(22);
		Assert.Equal((21, "467", 7), (squad.location.id, squad.variant, squad.morale));
		Assert.Same(squad, ((SupportWeapon)scenario.GetCounterByID(25)).isPossessedByInfantry);
		Assert.Equal((1, 3, 28), (squad.setupCondition.turn, squad.setupCondition.phase, squad.setupCondition.setupAreaID));
		Assert.Equal(2, ((SetupArea)scenario.GetCounterByID(28)).concealmentPoints);
	}

	[Fact]
	public void ScenarioEditorRefusesUnknownCapabilitiesAndLocations() {
		Game game = StartTests.Start();
		Do("click Edit Scenario", "LoadScenario True False True demo_scenario");
		// Counted before the bad commands so the last assertion proves none of them added a
		// counter.
		int counters = game.ww2t.scenario.counters.Count;
		// Each bad line changes one thing from a good line in the test above: the nation, the
		// leader's two numbers, the weapon name, location 999, and a setup area added with no hex
		// selected.
		Do("AddSquad True True True Prussian scenarioAttacker 1 467 21");
		// Only the tail of the whole log is compared, with trailing whitespace trimmed, so the
		// message must be the last thing logged.
		Assert.EndsWith("Capability not found", Program.Log().TrimEnd());
		Do("AddLeader True True True German scenarioAttacker 5 5 21");
		Assert.EndsWith("Capability not found", Program.Log().TrimEnd());
		Do("AddHeavyMachineGun True True True German scenarioAttacker Maxim 21");
		Assert.EndsWith("Capability not found", Program.Log().TrimEnd());
		Do("AddSquad True True True German scenarioAttacker 1 467 999");
		Assert.EndsWith("Location or hex not found", Program.Log().TrimEnd());
		Do("AddSetupArea True True True");
		Assert.EndsWith("No Location(s) selected", Program.Log().TrimEnd());
		Assert.Equal(counters, game.ww2t.scenario.counters.Count);
	}

	/// <summary>
	/// A fresh game is started only for its vM, from which the chart is loaded.
	/// </summary>
	static InfantryFireTable Ift() {
		return InfantryFireTable.LoadChart(StartTests.Start().vM);
	}

	[Fact]
	public void FirepowerTakesTheHighestColumnNotAboveItThenShifts() {
		InfantryFireTable ift = Ift();
		// 7.9 falls to 6, the highest column not above it, and 50 falls to 36. With a shift of one
		// up, 30 gives 36, and 36 stays at 36. With one down, 6 gives 4, and 1.5 falls to 1 and
		// then to 0, the value 0.5 gets unshifted.
		Assert.Equal(0, ift.GetFirepower(0.5f, 0));
		Assert.Equal(1, ift.GetFirepower(1, 0));
		Assert.Equal(6, ift.GetFirepower(7.9f, 0));
		Assert.Equal(36, ift.GetFirepower(50, 0));
		Assert.Equal(36, ift.GetFirepower(30, 1));
		Assert.Equal(36, ift.GetFirepower(36, 1));
		Assert.Equal(4, ift.GetFirepower(6, -1));
		Assert.Equal(0, ift.GetFirepower(1.5f, -1));
	}

	[Fact]
	public void ResultComesFromTheColumnAndTheFinalDRClampedToTheRows() {
		InfantryFireTable ift = Ift();
		// Firepower 1.5 falls to the 1 column. Final DR 2 + (-5) = -3 still gives that column's
		// KIA 1. The result keeps the DRM -5 as passed and reports the column used, 1, as fpIFT.
		InfantryFireTableResult r = ift.GetResult(1.5f, 2, -5, 0);
		Assert.Equal((InfantryFireTableResult.KIA, 1, -5f, 1f), (r.result, r.number, r.drm, r.fpIFT));
		Assert.Equal(InfantryFireTableResult.PTC, ift.GetResult(1.5f, 3, 1, 0).result);
		r = ift.GetResult(1.5f, 5, 0, 0);
		Assert.Equal((InfantryFireTableResult.NONE, false), (r.result, r.inflictsDMOnAlreadyBrokenUnits));
		// A shift of one moves firepower 2 to the 4 column, which fpIFT reports; DR 5 there gives
		// NMC, where the 1 column gave no result for DR 5.
		Assert.Equal((InfantryFireTableResult.NMC, 4f), (ift.GetResult(2, 5, 0, 1).result, ift.GetResult(2, 5, 0, 1).fpIFT));
		Assert.Equal((InfantryFireTableResult.CR, 2), (ift.GetResult(8, 3, 0, 0).result, ift.GetResult(8, 3, 0, 0).number));
		// Firepower 40 falls to the 36 column, and final DR 2 - 4 = -2 gives KIA 6.
		Assert.Equal((InfantryFireTableResult.KIA, 6), (ift.GetResult(40, 2, -4, 0).result, ift.GetResult(40, 2, -4, 0).number));
		// In the same column final DR 14 still gives PTC, while 18 gives no result.
		Assert.Equal(InfantryFireTableResult.PTC, ift.GetResult(40, 12, 2, 0).result);
		Assert.Equal(InfantryFireTableResult.NONE, ift.GetResult(40, 12, 6, 0).result);
		// Firepower below every column gives no result and fpIFT 0, even on the low DR of 2.
		r = ift.GetResult(0.5f, 2, 0, 0);
		Assert.Equal((InfantryFireTableResult.NONE, 0f), (r.result, r.fpIFT));
	}
}
