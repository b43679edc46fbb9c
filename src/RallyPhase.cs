using System;
using UnityEngine;

/// <summary>
/// The attacker acts first. The phase ends only after both sides have ended it.
/// </summary>
public class RallyPhase : AbstractPhase {

	public RallyPhase() {
		this.priority = 170;
	}

	public override void IsInitialized() {
		base.IsInitialized();

		//- rules
		rules.Add(new RallyRule(this));
		rules.Add(new SelfRallyRule(this));
		rules.Add(new TransferSWRule(this));
		rules.Add(new RecoverSWRule(this));
		rules.Add(new RepairSWRule(this));
		rules.Add(new DeploySquadRule(this));
		rules.Add(new RecombineHalfSquadRule(this));
		// These setup rules are created without an event.
		rules.Add(new SetupUnitRule(this, null));
		rules.Add(new SetupAssignSWRule(this, null));
		rules.Add(new CapitulateRule(this));

		//- give rules to the world
		foreach (Rule rule in rules) {
			this.ww2t.Add(rule);
		}
	}

	public override void StartPhase() {

		//- active player
		this.ww2t.scenario.actor = this.ww2t.scenario.attacker;

		//- tired Infantries can rally during the next Rally Phase attempt
		this.ww2t.scenario.infantriesAttemptedRally.Clear();

		//- Half-Squad Infantries can deploy during the next Rally Phase attempt
		this.ww2t.scenario.infantriesAttemptedDeploy.Clear();

		//- Half-Squad Infantries can recombine during the next Rally Phase attempt
		this.ww2t.scenario.infantriesAttemptedRecombine.Clear();

		//- SW can be repaired during the next Rally Phase attempt
		this.ww2t.scenario.infantrySWRepairAttempts.Clear();

		//- SW can be recovered during the next Rally Phase attempt
		this.ww2t.scenario.infantryRecoveryAttempts.Clear();

		//- reset Fire groups
		this.ww2t.scenario.ResetFireGroups();

		//- switch the Phase Step
		this.ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;

		this.vM.Log("Rally Phase started");
	}

	public override void EndPhase() {

		//- deactivate Desperation Morale Level
		foreach (Counter counter in this.ww2t.scenario.counters) {
			if (counter.Is(typeof(Infantry))) {
				Infantry infantry = (Infantry)counter;
				if (infantry.isDesperationMorale) {
					infantry.isDesperationMorale = false;
					infantry.Refresh();
				}
			}
		}

		//- reset field promotion for the Attacker if it applied this turn
		this.ww2t.scenario.attackerFieldPromotionMMC = Counter.NONE;

		this.vM.Log("Rally Phase ended");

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
			Debug.Log("tooltip "+this.tooltipEndPhase);
			this.vM.Log(this.tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}
	//- PHASE MANAGEMENT

	//- scenario UI
	public override void Refresh() {
		// The Rally menu is enabled for the GUI player before the base refresh runs.
		this.vM.Display("EnableScenarioRallyMenu", this.ww2t.guiActor);
		base.Refresh();
	}
	//- scenario UI
}
