/*
 * Checks and carries out an Advance: the attacker moves selected Units from one Location into a
 * single adjacent selected Location, possibly enemy-held or offboard. Test validates each Unit and
 * stores location, originLocation and advancingUnits, which Command_Advance reuses after running
 * Test again, so the command acts on a fresh check. The command then marks Units advanced, moves
 * and possibly exhausts them, updates the moving stack, reveals Dummy counters, runs concealment
 * checks in open ground and refreshes the inspection and UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdvanceRule : AbstractPhaseRule {

	/// <summary>
	/// Per-Unit MF cost of the move; after Test it holds the last checked Unit's cost, after
	/// Command_Advance the highest cost among the moved Units.
	/// </summary>
	public float mfCost;

	private Location location;
	private Location originLocation;
	private List<Unit> advancingUnits;

	public AdvanceRule(Phase phase_) : base(phase_) {
		this.priority = 110;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	//- UI States Management
	public override Boolean Test_UI(String actor) {
		Boolean canDo = this.Test(actor);

		if (canDo) {
			this.vM.Display("EnableButton", "Advance");
			this.tooltip = "Advance Unit (even into enemy Location)";
		}
		else {
			this.vM.Display("DisableButton", "Advance");
		}

		return canDo;
	}

	public override Boolean Test(String actor) {
		this.canDo = base.Test(actor);

		//- defender? too bad...
		if (actor != this.ww2t.scenario.attacker) {
			this.tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			this.canDo = false;
		}

		//- is there at least one Unit selected?
		if (this.canDo && this.ww2t.selection.GetUnits(actor, actor).Count == 0 || this.ww2t.selection.GetLocations(actor).Count != 1) {
			this.tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_HEX_AND_STACK;
			this.canDo = false;
		}

		//- is Advance possible?
		if (this.canDo) {

			//- pre-compute data
			this.location = this.ww2t.selection.GetLocations(actor)[0];
			this.mfCost = 0;
			this.originLocation = null;
			this.advancingUnits = new List<Unit>();

			foreach (Unit unit in this.ww2t.selection.GetUnits(actor, actor)) {


				//- a Just Arrived Unit can join an enemy Hex? -> no
				if (unit.IsOffboard() == true && !unit.IsSetupTurn()) {
					this.tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					this.canDo = false;
					break;
				}

				//- must all come from the same Location
				if (originLocation == null) {
					originLocation = unit.location;

					//- selected Location must be adjacent (reversed test)
					if (!originLocation.IsADJACENT(location)) {
						this.tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
						this.canDo = false;
						break;
					}
				}
				else if (originLocation != unit.location) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_UNITS_FROM_ONE_LOCATION;
					this.canDo = false;
					break;
				}

				//- not already advanced
				if (unit.hasAdvanced) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_ALREADY_ADVANCED;
					this.canDo = false;
					break;
				}

				//- not Pinned
				if (unit.isPinned) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_PINNED;
					this.canDo = false;
					break;
				}

				//- not Broken
				if (unit.isBroken) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_BROKEN;
					this.canDo = false;
					break;
				}

				//- not Melee
				if (unit.isInMelee) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_MELEE;
					this.canDo = false;
					break;
				}

				//- not TI
				if (unit.isTemporarilyImmobilized) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_TI;
					this.canDo = false;
					break;
				}

				//- MF cost (+ exit penalty for building)
				StackingLimit stackingLimit = location.stackingLimit;
				// Cost is the terrain MF from the Unit's Location to the target plus the exit
				// penalty the target's stacking limit reports for adding this Unit.
				Single newExitPenalty = stackingLimit.SimulateAddCounter(unit);
				this.mfCost = this.ww2t.terrainChart.GetMF(unit.location, this.location) + newExitPenalty;

				Boolean exhaust = false;

				//- enough MF to be allowed to go to the target Location
				if (this.mfCost > unit.GetMFWithWouldBeBonuses()) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_MF;
					this.canDo = false;
					break;
				}

				//- use all MF?
				if (this.mfCost >= 4 || this.mfCost == unit.GetMFWithWouldBeBonuses()) {
					exhaust = true;
				}

				//- if exhaust but Unit cannot
				if (exhaust && unit.isExhausted) {
					this.tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_CX;
					this.canDo = false;
					break;
				}

				this.advancingUnits.Add(unit);

			} //- foreach

			if (this.canDo && this.advancingUnits.Count == 0) {
				this.tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_MOVEABLE_UNIT;
				this.canDo = false;
			}

		} //- is Advance possible?

		return this.canDo;
	}

	public Boolean Command_Advance(String actor) {
		Boolean canDo = this.Test(actor);

		if (canDo == true) {
			this.mfCost = 0;
			Single extraPenalty = 0;

			//- exhaust only usefull units
			MovingStackQuery movingStackQuery = this.ww2t.scenario.QueryMovingStack(this.advancingUnits);
			// The Units moved come from the moving stack built for advancingUnits at
			// originLocation, not straight from advancingUnits.
			MovingStack movingStack = this.ww2t.scenario.GetMovingStack(movingStackQuery, this.advancingUnits, this.originLocation);

			Boolean goOffboard = false;
			// Offboard only when leaving an onboard hex for an offboard one; those Units leave
			// play after moving.
			if (!this.originLocation.hex.IsOffboard() && this.location.hex.IsOffboard()) {
				goOffboard = true;
			}

			foreach (Unit unit in movingStack.GetUnits()) {
				StackingLimit stackingLimit = this.location.stackingLimit;
				Single newExitPenalty = stackingLimit.SimulateAddCounter(unit);
				extraPenalty = this.ww2t.terrainChart.GetMF(unit.location, this.location) + newExitPenalty;

				//-has advanced
				unit.hasAdvanced = true;

				if (extraPenalty >= 4 || extraPenalty == unit.GetMFWithWouldBeBonuses()) {
					unit.Exhaust();
				}

				//- target Location
				unit.Move(extraPenalty, this.location);

				//- handle offboard movement
				if (goOffboard) {
					unit.RemoveFromPlay();
				}

				//- remember unit's extraPenalty which decrease MF
				this.mfCost = Mathf.Max(extraPenalty, this.mfCost);

			} //- foreach

			movingStack.Advance(this.location, this.mfCost);

			movingStack.SyncUnits(movingStack.GetUnits());

			//- if offboard movement, display menu
			if (goOffboard) {
				MovementRule.ShowMovedOffboardEvent(this.ww2t, actor, this.originLocation, this.location);
			}

			//- reveal Dummy Counters?
			else {
				Boolean revealedDummyCounter = false;
				// Entering an onboard Location unconceals any defender Dummy there and reports the
				// removed stack once.
				foreach (Unit unit in this.location.GetUnits(this.ww2t.scenario.defender)) {
					if (unit.Is(typeof(Dummy))) {
						unit.Unconceal();
						revealedDummyCounter = true;
					}
				}

				if (revealedDummyCounter) {
					MovementRule.ShowDummyStackRemovedEvent(this.ww2t, this.ww2t.scenario.defender, this.location);
				}
			}

			//- Out of LOS
			if (this.location.hex.IsOpenGroundForMovement()) {
				ConcealmentCheck concealmentCheck = new ConcealmentCheck(this.ww2t);
				concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, true);
				concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, this.ww2t.scenario.GetOtherSide(actor));

				movingStack.SyncUnits(movingStack.GetUnits());
			}

			//- refresh
			if (actor == this.ww2t.guiActor) {
				this.ww2t.inspection.InspectPlayerCountersNew(location.hex, actor);
			}
			else {
				this.ww2t.inspection.Refresh();
			}

			//- finally deselect Location
			this.ww2t.selection.DeselectAllLocations(actor);

			//- refresh UI
			this.phase.Test_UI(this.ww2t.guiActor);
		}
		else {
			this.Log();
		}

		return canDo;
	}

	public Boolean Command_AskCanAdvance(String actor, String item) {
		this.ShowTooltip(actor, item);
		return true;
	}
}
