/*
 * Lets a player accept the opponent's capitulation and end the match; Test adds nothing to the
 * shared phase checks, so it is refused only by those, including any blocking event other than its
 * own.
 */
using System;
using UnityEngine;

public class AcceptCapitulationRule : AbstractPhaseRule {

	public AcceptCapitulationRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		this.ww2tEvent = ww2tEvent_;
		this.priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	//- UI States Management
	public override Boolean Test_UI(String actor) {
		Boolean canDo = this.Test(actor);

		if (canDo) {
			this.vM.Display("EnableButton", "Accept Capitulation");
			this.tooltip = "Accept your opponent's capitulation and win the match";
		}
		else {
			this.vM.Display("DisableButton", "Accept Capitulation");
		}

		return canDo;
	}

	public override Boolean Test(String actor) {
		this.canDo = base.Test(actor);

		return this.canDo;
	}

	public Boolean Command_AcceptCapitulation(String actor) {
		Boolean canDo = this.Test(actor);

		if (canDo == true) {
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLine();
			viewEvent.AddValue("Capitulation accepted");
			viewEvent.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			this.ww2t.game.vM.Display("ShowEvent", viewEvent);

			// The event is freed before the match ends; attackerWon is true only when actor equals
			// SCENARIO_ATTACKER, otherwise the defender wins.
			this.ww2tEvent.Free();

			//- end the match
			this.ww2t.scenario.attackerWon = actor == Scenario.SCENARIO_ATTACKER ? true : false;
			this.ww2t.scenarioPlayer.EndMatch();

		}
		else {
			this.Log();
		}

		return canDo;
	}

	public Boolean Command_AskCanAcceptCapitulation(String actor, String item) {
		this.ShowTooltip(actor, item);
		return true;
	}
}
