/*
 * Lets the attacker, while moving, have an infantry unit that possesses a demolition charge set it
 * into an adjacent selected location. Test validates the selection and, as side effects, stores
 * the target location, the charge, the placing infantry, the MF cost and the moving-stack query in
 * fields. Command_PlaceDC re-runs Test and then relies on those fields, so the two must stay in
 * step. Test_UI enables the button and shows the MF cost, and Command_AskCanPlaceDC shows the
 * tooltip left by the last test.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceDCRule : AbstractPhaseRule {
	/// <summary>
	/// Set by Test to the terrain MF from the placer's location to the target plus the stacking
	/// penalty; Command_PlaceDC overwrites it with the highest per-unit cost in the moving stack.
	/// </summary>
	public float mfCost;
	private Location location;
	private Infantry placingInfantry;
	private List<Unit> movingUnits;
	private DemolitionCharge dc;
	private MovingStackQuery movingStackQuery;

	public PlaceDCRule (Phase phase_) : base(phase_) {
		priority = 150;
	}
	public override void IsInitialized(){
		base.IsInitialized ();
	}
	public override bool Test_UI(string actor) {
		bool ok = Test (actor);
		if (ok) {
			vM.Display ("EnableButton", "Place\nDemolition Charge");
			tooltip = "Place DC for MF " + mfCost;
		} else {
			vM.Display ("DisableButton", "Place\nDemolition Charge");
		}
		return ok;
	}
	/// <summary>
	/// Checks run in order, and each failure sets its own tooltip and skips the rest, so the
	/// tooltip names the first rule broken. The actor must be the attacker, with at least one own
	/// counter and exactly one location selected.
	/// </summary>
	public override bool Test(string actor){
		canDo = base.Test (actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_PLACE_DC;
			canDo = false;
		}
		if (canDo) {
			if (ww2t.selection.GetPlayerCounters (actor, actor).Count == 0 || ww2t.selection.GetLocations (actor).Count != 1) {
				tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
				canDo = false;
			}
		}
		if (canDo) {
			location = ww2t.selection.GetLocations (actor) [0];
			// Reset on each call so values from an earlier test cannot leak into this one; if no
			// DC is among the selected weapons, dc stays null and the check after the loop
			// rejects.
			mfCost = 0f;
			dc = null;
			placingInfantry = null;
			List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons (actor, actor);
			foreach (SupportWeapon sw in sws) {
				// The offboard check runs for every selected weapon before non-DC weapons are
				// skipped by continue; only DCs go through the remaining checks, and if several
				// are selected the last one checked is kept.
				if (sw.IsOffboard () && !sw.IsSetupTurn()){
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				if (sw.Is (typeof(DemolitionCharge))){
					dc = ((DemolitionCharge) sw);
					//has to be possessed
					if (!dc.isPossessed) {
						tooltip = Tooltip.TOOLTIP_PLACE_DC_UNPOSSESSED;
						canDo = false;
						break;
					}
				} else {
					continue;
				}
				//can't already be placing
				if (dc.isIntendedToPlace) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_ALREADY;
					canDo = false;
					break;
				}
				placingInfantry = dc.isPossessedByInfantry;
				//has to be adjacent
				if (!placingInfantry.location.IsADJACENT (location)) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_ADJACENT;
					canDo = false;
					break;
				}
				//move can't have ended
				if (placingInfantry.hasMoveEnded) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
					canDo = false;
					break;
				}
				//can't be pinned
				if (placingInfantry.isPinned) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
					canDo = false;
					break;
				}
				//can't be temporarily immobilized
				if (placingInfantry.isTemporarilyImmobilized) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
					canDo = false;
					break;
				}
				//can't have prep fired
				if (placingInfantry.hasPrepFired) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
					canDo = false;
					break;
				}
				if (placingInfantry.isBoundingFire) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
					canDo = false;
					break;
				}
				//placing infantry needs to be in GoodOrder
				if (!placingInfantry.IsInGoodOrder()) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_UNIT_GOOD_ORDER;
					canDo = false;
					break;
				}
				StackingLimit stackingLimit = location.stackingLimit;
				// Example: a terrain cost of 2 and a stacking penalty of 0 give mfCost 2; infantry
				// with 4 MF, counting would-be bonuses, passes, and infantry with 1 MF fails.
				float stackingMFPenalty = stackingLimit.SimulateAddCounter (placingInfantry);
				mfCost = ww2t.terrainChart.GetMF (placingInfantry.location, location) + stackingMFPenalty;
				if (placingInfantry.GetMFWithWouldBeBonuses() < mfCost) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
					canDo = false;
					break;
				}
				if (placingInfantry.isAssaulting) {
					// An assaulting unit must keep some MF and may not have passed another
					// location; with 2 MF and a cost of 2 the remainder is 0, so placement is
					// refused.
					if (placingInfantry.GetMFWithWouldBeBonuses() - mfCost == 0) {
						tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
						canDo = false;
						break;
					} else if (placingInfantry.differentLocationsPassed.Count >= 1) {
						tooltip = Tooltip.TOOLTIP_ASSAULT_ONE_LOCATION;
						canDo = false;
						break;
					}
				}
			}
			if (canDo) {
				if (dc == null || placingInfantry == null) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
					canDo = false;
				}
			}
			if (canDo) {
				// A one-unit list is queried so the usual movement stack rules apply: no mixing of
				// old and new units unless only non-movement MF were spent, and no unfinished
				// bypass or dash stack.
				movingUnits = new List<Unit> ();
				movingUnits.Add (placingInfantry);
				movingStackQuery = ww2t.scenario.QueryMovingStack (movingUnits);
				if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
					canDo = false;
				} else {
					MovingStack stack = ww2t.scenario.GetLastUnfinishedBypassStack ();
					if (stack != null) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
						canDo = false;
					} else {
						stack = ww2t.scenario.GetLastUnfinishedDashStack ();
						if (stack != null) {
							tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
							canDo = false;
						}
					}
				}
			}
		}
		return canDo;
	}
	public bool Command_PlaceDC(string actor) {
		bool ok = Test (actor);
		if (ok) {
			// mfCost restarts at 0 so the Max below yields the largest cost among the stack's
			// units; that value goes to PlaceDC and to the blocking MF expenditure event.
			mfCost = 0f;
			float unitMFCost = 0f;
			MovingStack movingStack = ww2t.scenario.GetMovingStack (movingStackQuery, movingUnits, placingInfantry.location);
			foreach (Unit unit in movingStack.GetUnits()) {
				StackingLimit stackingLimit = location.stackingLimit;
				float stackingMFPenalty = stackingLimit.SimulateAddCounter (unit);
				unitMFCost = ww2t.terrainChart.GetMF (unit.location, location) + stackingMFPenalty;
				unit.Move (unitMFCost ,placingInfantry.location);
				unit.Refresh ();
				mfCost = Mathf.Max (unitMFCost, mfCost);
			}
			// Records the target and the owner's state at placement on the charge: exhausted, an
			// elite MMC, or a nationality different from the charge's.
			dc.placedLocation = location.id;
			dc.isIntendedToPlace = true;
			if (placingInfantry.isExhausted) {
				dc.ownerWasCX = true;
			}
			if (dc.isPossessedByInfantry.Is (typeof(MMC))) {
				MMC mmc = ((MMC)dc.isPossessedByInfantry);
				if (mmc.clazz == MMC.CLAZZ_ELITE){
					dc.ownerWasElite = true;
				}
			}
			if (dc.isPossessedByInfantry.nationality != dc.nationality) {
				dc.dcWasCaptured = true;
			}
			dc.Refresh ();
			movingStack.PlaceDC (placingInfantry.location, location, mfCost);
			if (actor == ww2t.guiActor) {
				ww2t.inspection.InspectPlayerCountersNew (location.hex, actor);
			} else {
				ww2t.inspection.Refresh ();
			}
			// With no location selected afterwards, the following Test_UI fails the one-location
			// check and disables the button.
			ww2t.selection.DeselectAllLocations (actor);
			ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits (), true, false);
			concealmentCheck.RequestRevealEvent (movingStack.GetUnits (), actor, ww2t.scenario.GetOtherSide(actor));
			//Residual fire power from location were the DC are placed
			ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
			ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
			// Unlike the two non-blocking residual firepower events, the MF expenditure event is
			// blocking, and it gives the placer's own location as both start and end.
			ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Place DC (MF spent)", placingInfantry.location,
				placingInfantry.location, mfCost));
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log ();
		}
		return ok;
	}
	/// <summary>
	/// Always returns true; it only shows the tooltip left by the last test.
	/// </summary>
	public bool Command_AskCanPlaceDC (string actor, string item){
		ShowTooltip (actor, item);
		return true;
	}
}
