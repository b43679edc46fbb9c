using System;
using UnityEngine;

/// <summary>
/// RoutRule is given the LowCrawlRule instance, and RoutPhase keeps RoutRule so EndPhase can clear
/// its paths.
/// </summary>
public class RoutPhase : AbstractPhase {

	private RoutRule routRule;

	public RoutPhase() {
		this.priority = 120;
	}

	public override void IsInitialized() {
		base.IsInitialized();

		//- rules
		rules.Add(new VoluntaryBreakRule(this));

		// Creating LowCrawlRule first lets the same instance serve both RoutRule and the rules
		// list.
		LowCrawlRule lowCrawlRule = new LowCrawlRule(this);
		rules.Add(lowCrawlRule);

		this.routRule = new RoutRule(this, lowCrawlRule);
		rules.Add(this.routRule);

		//- give rules to the world
		foreach (Rule rule in rules) {
			this.ww2t.Add(rule);
		}
	}

	public override void StartPhase() {

		//- active player
		this.ww2t.scenario.actor = this.ww2t.scenario.attacker;

		//- reset friendly Units' MF
		foreach (Counter counter in this.ww2t.scenario.counters) {
			if (counter.Is(typeof(Unit))) {

				Unit unit = (Unit)counter;

				//- reset MF
				unit.ResetMovement();
			}
		}

		//- clean
		this.ww2t.scenario.ClearKnownEnemyUnitsDuringRout();

		//- switch the Phase Step
		this.ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;

		this.vM.Log("Rout Phase started");
	}

	public override void EndPhase() {

		//- stop Low Crawl mode
		this.routRule.ClearPaths();

		//- reset all Moving Stacks
		this.ww2t.scenario.ResetMovingStacks();

		//- clean
		this.ww2t.scenario.ClearKnownEnemyUnitsDuringRout();

		this.vM.Log("Rout Phase ended");

		//- next Phase
		this.ww2t.scenarioPlayer.NextPhase();
	}

	//- UI States Management
	public override void Test_UI(string actor) {
		base.Test_UI(actor);

		if (actor == this.ww2t.guiActor) {
	 		foreach (Rule rule in rules) {
	 			rule.Test_UI(actor);
	 		}
		}
	}
	//- UI States Management

	//- PHASE MANAGEMENT
	public override Boolean TestCanEndPhase(String actor) {
		this.canEndPhase = base.TestCanEndPhase(actor);

		if (this.canEndPhase) {
			if (actor == this.ww2t.scenario.attacker && this.ww2t.scenario.attackerHasEndedPhase) {
				this.tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
				this.canEndPhase = false;
			}
			else if (actor == this.ww2t.scenario.defender && this.ww2t.scenario.defenderHasEndedPhase) {
				this.tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
				this.canEndPhase = false;
			}
		}

		return this.canEndPhase;
	}

	public override void EndPhaseCommand(String actor) {
		if (this.TestCanEndPhase(actor)) {
			if (actor == this.ww2t.scenario.attacker) {
				this.ww2t.scenario.attackerHasEndedPhase = true;
			}
			else {
				this.ww2t.scenario.defenderHasEndedPhase = true;
			}

			this.vM.Log("Phase ended for player " + actor);

			//- disable the button till actor's next turn
			this.vM.Display("DisableButton", "End Phase");

			//- finish?
			if (this.ww2t.scenario.attackerHasEndedPhase && this.ww2t.scenario.defenderHasEndedPhase) {
				this.EndPhase();
			}
			else {
				//- expect next actor reaction?
				if (this.ww2t.scenario.attackerHasEndedPhase) {
					this.ww2t.scenario.PassToOtherPlayer(actor);
					this.ww2t.scenarioPlayer.Test(); //- automatic end Phase because nothing can be done for the new actor?
				}

				this.Test_UI(actor);
			}
		}
		else {
			this.vM.Log(this.tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}
	//- PHASE MANAGEMENT

	//- scenario UI
	public override void Refresh() {
		this.vM.Display("EnableScenarioRoutMenu", this.ww2t.guiActor);
		base.Refresh();
	}
	//- scenario UI
}
