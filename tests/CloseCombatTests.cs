using System.Linq;
using Xunit;

public class CloseCombatTests {

	static CloseCombatAttack CloseCombatAt(int locationID, params int[] unitIDs) {
		Game game = StartTests.Start();
		Program.Do("click Play Match");
		string md5 = string.Empty;
		Match match = new Match("cc", "demo_scenario", Scenario.SCENARIO_ATTACKER);
		match.scenario = Scenario.LoadScenario("demo_scenario", game.vM, ref md5, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		game.ww2t.match = match;
		game.ww2t.Add(match);
		CloseCombatAttack ccA = game.ww2t.scenario.GetCloseCombatAttack(game.ww2t.map.GetLocationByID(locationID));
		foreach (int id in unitIDs) {
			ccA.AddUnit((Unit)game.ww2t.scenario.GetCounterByID(id));
		}
		return ccA;
	}

	[Fact]
	public void OddsAndDRMsFollowLeadersAmbushAndConcealment() {
		CloseCombatAttack ccA = CloseCombatAt(57, 11, 13, 2, 4);
		Assert.Equal("1-1", CloseCombatRule.ODDS_NAMES[ccA.attackerCCTColumns[0]]);
		Assert.Equal("1-2", CloseCombatRule.ODDS_NAMES[ccA.defenderCCTColumns[0]]);
		Assert.Equal(-1, ccA.attackerDRMs[0].result);
		Assert.True(ccA.attackerGroupsOfAttacker[0].isAttacking && ccA.defenderGroupsOfDefender[0].isAttacking);
		ccA.sideWithAmbushStatus = ccA.ww2t.scenario.attacker;
		ccA.ww2t.scenario.GetCounterByID(2).GetType();
		((Unit)ccA.ww2t.scenario.GetCounterByID(2)).isConcealed = true;
		ccA.CalculateOdds();
		Assert.Equal(-2, ccA.attackerDRMs[0].result);
		Assert.Equal(0, ccA.defenderDRMs[0].result);
		Assert.Equal(1, ccA.unitDRMs[2].result);
		Assert.Equal(0, ccA.unitDRMs[11].result);
	}
}
