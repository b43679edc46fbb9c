/*
 * Plays close combat on a changed copy of demo_scenario in a hotseat match. It checks ambush
 * withdrawal, melee, withdrawal from melee, saving of close combat groups, mop up, and odds and
 * DRMs. Play loads the scenario, sets its phase, moves chosen counters and lets the caller change
 * it further. It then saves the result as test_scenario and plays a match on it with random seed
 * 1. The tests then switch between the two players with SwitchPlayer and check the scenario, the
 * log and the close combat inspector's texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CloseCombatTests {

	/// <summary>
	/// The keys of moves are counter ids and the values are new location ids; counters not named
	/// keep their location. md5 is passed by ref from the load to the save.
	/// </summary>
	static Game Play(string phaseName, Dictionary<int, int> moves, Action<Scenario> change) {
		Game game = StartTests.Start();
		Program.Do("click Play Match");
		string md5 = string.Empty;
		Scenario s = Scenario.LoadScenario("demo_scenario", game.vM, ref md5, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		s.phaseName = phaseName;
		foreach (Counter c in s.counters) {
			if (moves.ContainsKey(c.id)) {
				c.locationID = moves[c.id];
			}
		}
		// change runs before SaveScenario, so its edits are in test_scenario, the file the match
		// is created from.
		change(s);
		Scenario.SaveScenario(s, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], "test_scenario", game.vM, ref md5);
		Program.Do("click Hotseat");
		Program.Do("CreateMatch True False True test test_scenario scenarioAttacker");
		// A fixed seed gives the same dice on every run; the asserted outcomes of the commits
		// depend on it.
		Program.Do("SetRandomSeed True False True 1");
		Program.Do("Play True False True test false");
		return game;
	}

	static Game PlayCloseCombat() {
		// Counter 9 goes to 48, 20 and 21 to 57, and 14, 15 and 19 to 59. Every Unit in 59 is then
		// set in melee, giving the ambush at 48, the close combat at 57 and the melee at 59 that
		// the tests play.
		return Play(Scenario.PHASE_NAME_CLOSE_COMBAT, new Dictionary<int, int> { { 9, 48 }, { 20, 57 }, { 21, 57 }, { 14, 59 }, { 15, 59 }, { 19, 59 } }, s => {
			foreach (Counter c in s.counters) {
				if (c.Is(typeof(Unit)) && c.locationID == 59) {
					((Unit)c).isInMelee = true;
				}
			}
		});
	}

	static void Do(params string[] lines) {
		foreach (string line in lines) {
			Program.Do(line);
		}
	}

	/// <summary>
	/// Returns the text of every Text under the inspector content, in hierarchy order, so each
	/// string is one whole displayed line.
	/// </summary>
	static string[] Inspector() {
		return GameObject.Find("Canvas/Layout/Center/Center/Spacer/Close Combat Inspector/Close Combat Inspector Content").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
	}

	[Fact]
	public void CloseCombatPhaseFromAmbushToMelee() {
		Game game = PlayCloseCombat();
		Scenario scenario = game.ww2t.scenario;
		Assert.Contains("Decide whether to withdraw from Ambush in Loc #48", Program.Log());
		// Counter 11 withdraws from the ambush in 48 to location 13, which resolves 48's close
		// combat attack.
		Do("SelectPlayerCountersNew True False True 11", "SelectLocationAdd True False True 13", "click Withdraw\\nfrom Ambush");
		Assert.Equal(13, scenario.GetCounterByID(11).locationID);
		Assert.True(scenario.GetCloseCombatAttack(game.ww2t.map.GetLocationByID(48)).isResolved);
		Do("click Don't Withdraw\\nfrom Ambush");
		Do("SelectLocation True False True 59", "click Lock Leader", "SwitchPlayer True False True");
		Do("SelectLocation True False True 59", "AssignSMCToCCMMC True True True 10 7", "click Lock Leader");
		Do("SelectLocation True False True 57", "AssignSMCToCCMMC True True True 4 2", "click Lock Leader", "SwitchPlayer True False True");
		Do("SelectLocation True False True 57", "AssignUnitToCCGroup True True True 1 2");
		// Unit 20 joins group 1. The first SwitchCCAttackMode leaves the group not attacking, as
		// the inspector line shows.
		Do("AssignUnitToCCGroup True True True 1 20", "SwitchCCAttackMode True True True 1");
		Assert.Contains("Group #1 #20 vs #2,#4 odds 1-2 DRM -1 not attacking", Inspector());
		// The second toggle makes group 1 attack again. Toggling group 2, which does not exist,
		// logs the tooltip for a missing row.
		Do("SwitchCCAttackMode True True True 1", "SwitchCCAttackMode True True True 2");
		Assert.EndsWith(Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS + "\n", Program.Log());
		Assert.Equal(new[] { "German CC attacks in Loc #57", "Group #0  vs  odds >10-1 DRM -1 not attacking", "Group #1 #20 vs #2,#4 odds 1-2 DRM -1 attacking", "Russian CC attacks in Loc #57", "Group #0 #2,#4 vs #20 odds 1-1 DRM 0 attacking" }, Inspector());
		// Each side commits 57 in turn; the log then holds group 1's rolls, and 20 and 2 remain in
		// melee.
		Do("click Commit\\nClose Combat", "SwitchPlayer True False True", "SelectLocation True False True 57", "click Commit\\nClose Combat");
		Assert.Contains("Group #1 originalDR", Program.Log());
		Assert.True(((Unit)scenario.GetCounterByID(20)).isInMelee && ((Unit)scenario.GetCounterByID(2)).isInMelee);
		// Counter 19 withdraws from the melee in 59 to 39 before that location is committed.
		Do("SwitchPlayer True False True", "DeselectAll True False True", "SelectCounter True False True 19", "SelectLocationAdd True False True 39", "click Withdraw\\nfrom Melee");
		// Seed 3, set just before the second commit, decides the dice after which counter 7 is no
		// longer in the scenario.
		Do("SelectLocation True False True 59", "click Commit\\nClose Combat", "SwitchPlayer True False True", "SelectLocation True False True 59", "SetRandomSeed True False True 3", "click Commit\\nClose Combat");
		Assert.Null(scenario.GetCounterByID(7));
		Assert.Equal(39, scenario.GetCounterByID(19).locationID);
		// Every defender unit still in 59, and counter 14, stay in melee.
		Assert.All(game.ww2t.map.GetLocationByID(59).GetUnits(scenario.defender).Concat(new[] { (Unit)scenario.GetCounterByID(14) }), u => Assert.True(u.isInMelee));
	}

	[Fact]
	public void CloseCombatGroupsAreSavedWithTheMatch() {
		Game game = PlayCloseCombat();
		Do("click Don't Withdraw\\nfrom Ambush", "click Don't Withdraw\\nfrom Ambush", "SelectLocation True False True 48", "click Lock Leader", "SelectLocation True False True 59", "click Lock Leader", "SwitchPlayer True False True");
		Do("SelectLocation True False True 59", "click Lock Leader", "SelectLocation True False True 57", "AssignSMCToCCMMC True True True 4 2", "click Lock Leader", "SwitchPlayer True False True");
		Do("SelectLocation True False True 57", "AssignUnitToCCGroup True True True 1 2", "AssignUnitToCCGroup True True True 1 20");
		// The attack at 57 is serialized before SaveMatch, and the attack rebuilt after leaving
		// and replaying must serialize to the same XML.
		string saved = Game.SerializeObject(game.ww2t.scenario.GetCloseCombatAttack(game.ww2t.map.GetLocationByID(57)), new XmlSerializer(typeof(CloseCombatAttack)));
		Do("SaveMatch True False True", "ExitPlay True False True", "click Hotseat", "Play True False True test false");
		CloseCombatAttack ccA = game.ww2t.scenario.GetCloseCombatAttack(game.ww2t.map.GetLocationByID(57));
		Assert.Equal(saved, Game.SerializeObject(ccA, new XmlSerializer(typeof(CloseCombatAttack))));
		Assert.Equal(new[] { 2, 4 }, ccA.defenderGroupsOfAttacker[1].units.Select(u => u.id));
		Assert.Equal(2, ccA.smcToMMC[(SMC)game.ww2t.scenario.GetCounterByID(4)].id);
		Assert.True(ccA.attackerGroupsOfAttacker[1].isAttacking);
		// Three odds columns come back in all, attacker columns first.
		Assert.Equal(new[] { 13, 4, 5 }, ccA.attackerCCTColumns.Concat(ccA.defenderCCTColumns));
	}

	[Fact]
	public void MopUpClearsABuildingOfBrokenEnemies() {
		// The phase is prep fire, and counter 5, which stays in 44 with 2, 3 and 4, is set broken
		// before the match starts.
		Game game = Play(Scenario.PHASE_NAME_PREP_FIRE, new Dictionary<int, int> { { 20, 57 }, { 21, 57 }, { 2, 44 }, { 3, 44 }, { 4, 44 } }, s => ((Unit)s.counters.Find(c => c.id == 5)).isBroken = true);
		Do("SelectPlayerCountersNew True False True 20", "click Mop Up\\nBuilding");
		// Mop up removes counter 5, and location 58 ends up controlled by the attacker.
		Assert.Null(game.ww2t.scenario.GetCounterByID(5));
		Assert.True(game.ww2t.map.GetLocationByID(58).IsControlledBy(game.ww2t.scenario.attacker));
	}

	[Fact]
	public void OddsAndDRMsFollowLeadersAmbushAndConcealment() {
		Game game = Play(Scenario.PHASE_NAME_PREP_FIRE, new Dictionary<int, int>(), s => { });
		Scenario scenario = game.ww2t.scenario;
		CloseCombatAttack ccA = scenario.GetCloseCombatAttack(game.ww2t.map.GetLocationByID(57));
		// The units are added straight to the attack at 57 with no moves and no commands.
		foreach (int id in new[] { 11, 13, 2, 4 }) {
			ccA.AddUnit((Unit)scenario.GetCounterByID(id));
		}
		Assert.Equal("1-1", CloseCombatRule.ODDS_NAMES[ccA.attackerCCTColumns[0]]);
		Assert.Equal("1-2", CloseCombatRule.ODDS_NAMES[ccA.defenderCCTColumns[0]]);
		Assert.Equal(-1, ccA.attackerDRMs[0].result);
		ccA.sideWithAmbushStatus = scenario.attacker;
		((Unit)scenario.GetCounterByID(2)).isConcealed = true;
		// With ambush given to the attacker and #2 concealed, recalculating sets the attacker's
		// DRM from -1 to -2, the defender's to 0 and unit 2's own DRM to +1.
		ccA.CalculateOdds();
		Assert.Equal(-2, ccA.attackerDRMs[0].result);
		Assert.Equal(0, ccA.defenderDRMs[0].result);
		Assert.Equal(1, ccA.unitDRMs[2].result);
		((Unit)scenario.GetCounterByID(13)).isBroken = true;
		// With #13 broken, the attacker's DRM returns to -1 and unit 13's own DRM is -2.
		ccA.CalculateOdds();
		Assert.Equal(-1, ccA.attackerDRMs[0].result);
		Assert.Equal(-2, ccA.unitDRMs[13].result);
	}
}
