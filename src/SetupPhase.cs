/*
 * Runs the Setup Phase: at its start Units' MF are reset, sniper counters are placed for sides
 * with a SAN of 2 or more, the setupFirst side becomes actor and a blocking inspect event is
 * queued. Each side ends setup through EndPhaseCommand; once both have, EndPhase hides Setup
 * Areas, assigns initial control of hexes and buildings from where Units stand, and moves to the
 * next Phase. The attacker and defender ended flags on the scenario are the state shared between
 * those steps.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class SetupPhase : AbstractPhase {

	public SetupPhase() : base() {
		this.priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();

		//- give rules to the world
		foreach (Rule rule in rules) {
			this.ww2t.Add(rule);
		}
	}

	public override void StartPhase() {

		//- SetupAttacker Units before Defender Units
		foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker)) {
			MovementPhase.ResetUnitMF(unit);
		}
		foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender)) {
			MovementPhase.ResetUnitMF(unit);
		}

		//- sniper must be placed
		this.CreateSniperCounters();

		//- active player
		this.ww2t.scenario.actor = this.ww2t.scenario.setupFirst;

		//- switch the Phase Step
		this.ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;

		this.vM.Log("Setup Phase started");

		// Queued as a blocking event for the current actor, so phase rules refuse with
		// TOOLTIP_EVENT_BLOCKING while it is pending.
		this.ww2t.scenario.QueueEvent(new WW2TInspectScenarioOBEvent(WW2TEvent.BLOCKING, this.ww2t.scenario.actor));
	}

	private void CreateSniperCounters () {
		// Each side with a SAN of 2 or more gets one Sniper, placed in whichever hex
		// GetFirstUnoccupiedHex finds at that moment.
		if (this.ww2t.scenario.sanAttacker >= 2) {
			Hex hex = GetFirstUnoccupiedHex();
			Sniper sniper = new Sniper(this.ww2t.scenario.GetNationalityBySide(this.ww2t.scenario.attacker), this.ww2t.scenario.attacker, hex);
			this.ww2t.scenario.AddSniper(sniper);
			sniper.Refresh();
		}

		if (this.ww2t.scenario.sanDefender >= 2) {
			Hex hex = GetFirstUnoccupiedHex();
			Sniper sniper = new Sniper(this.ww2t.scenario.GetNationalityBySide(this.ww2t.scenario.defender), this.ww2t.scenario.defender, hex);
			this.ww2t.scenario.AddSniper(sniper);
			sniper.Refresh();
		}
	}

	/// <summary>
	/// Scans map.hexagons in stored order, skipping offboard hexes, and returns the first with no
	/// player counters, or null if none.
	/// </summary>
	private Hex GetFirstUnoccupiedHex () {

		//- look for unoccupied Hex
		Hex hex = null;
		foreach (Hex h in this.ww2t.map.hexagons) {
			if (h.IsOffboard()) {
				continue;
			}

			if (h.GetPlayerCounters().Count == 0) {
				hex = h;
				break;
			}
		}

		return hex;
	}

	public override void EndPhase() {

		//- hide Setup Areas
		foreach (Counter counter in this.ww2t.scenario.counters) {
			if (counter.Is(typeof(SetupArea))) {
				counter.Hide();
			}
		}

		//- control ground and locations with at least one Unit in it, else defending side
		this.vM.Log("Setting up controlled hexes/locations/buildings at Scenario start...");

		// Only onboard Units count; a side whose Units are all offboard, or which has none, counts
		// as absent.
		Boolean noOnboardAttacker = true;
		foreach (Unit attacker in this.ww2t.scenario.GetUnits(Scenario.SCENARIO_ATTACKER)) {
			if (attacker.IsOnboard()) {
				noOnboardAttacker = false;
				break;
			}
		}

		Boolean noOnboardDefender = true;
		foreach (Unit defender in this.ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER)) {
			if (defender.IsOnboard()) {
				noOnboardDefender = false;
				break;
			}
		}

		//- assault mode
		if (noOnboardAttacker && !noOnboardDefender) {
			foreach (Hex hex in this.ww2t.map.hexagons) {
				hex.SetControl(Scenario.SCENARIO_DEFENDER);
			}
		}
		//- assault mode
		else if (noOnboardDefender && !noOnboardAttacker) {
			foreach (Hex hex in this.ww2t.map.hexagons) {
				hex.SetControl(Scenario.SCENARIO_ATTACKER);
			}
		}
		else {
			// Otherwise control follows occupation: attacker hexes first, then defender, so a hex
			// holding both sides ends under defender control. With neither side onboard, no
			// control is set.
			foreach (Unit unit in this.ww2t.scenario.GetUnits(Scenario.SCENARIO_ATTACKER)) {
				if (unit.IsOnboard()) {
					unit.hex.SetControl(Scenario.SCENARIO_ATTACKER);

					if (unit.location.terrain.Is(typeof(Building))) {
						Building building = (Building)unit.location.terrain;
						// A Building goes to a side only when no enemy Unit is inside it.
						if (!building.ContainsEnemyUnit(Scenario.SCENARIO_DEFENDER)) {
							building.SetControl(Scenario.SCENARIO_ATTACKER);
						}
					}

					unit.Refresh();
				}
			}

			foreach (Unit unit in this.ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER)) {
				if (unit.IsOnboard()) {
					unit.hex.SetControl(Scenario.SCENARIO_DEFENDER);

					if (unit.location.terrain.Is(typeof(Building))) {
						Building building = (Building)unit.location.terrain;
						if (!building.ContainsEnemyUnit(Scenario.SCENARIO_ATTACKER)) {
							building.SetControl(Scenario.SCENARIO_DEFENDER);
						}
					}

					unit.Refresh();
				}
			}
		}
		//- control ground and locations with at least one Unit in it, else defending side

		this.vM.Log("Setup Phase ended");

		//- next Phase
		this.ww2t.scenarioPlayer.NextPhase();
	}

	//- UI States Management
	public override void Test_UI(string actor) {
		base.Test_UI(actor);

		// Rule buttons refresh only for the player at this screen.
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

		// A side that already ended setup cannot end it again.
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

			this.vM.Log("Setup finished by " + actor);

			//- disable the button till actor's next turn
			this.vM.Display("DisableButton", "End Phase");

			//- finish?
			if (this.ww2t.scenario.attackerHasEndedPhase && this.ww2t.scenario.defenderHasEndedPhase) {
				this.EndPhase();
			}
			else {
				//- expect next actor reaction?
				if ((this.ww2t.scenario.actor == this.ww2t.scenario.attacker && this.ww2t.scenario.attackerHasEndedPhase)
					|| (this.ww2t.scenario.actor == this.ww2t.scenario.defender && this.ww2t.scenario.defenderHasEndedPhase)) {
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
		// Enables the Setup menu for the screen's player before the base refresh.
		this.vM.Display("EnableScenarioSetupMenu", this.ww2t.guiActor);
		base.Refresh();
	}
	//- scenario UI
}
