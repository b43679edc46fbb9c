/*
 * Lets the attacker's single selected MMC try to throw a smoke grenade into its own location, an
 * adjacent one, or the location one level below in its own building hex. Test checks the unit and
 * the target. It stores the MMC, the target, whether the target is the thrower's own location, and
 * the moving-stack query in fields that Command_PlaceSmoke reads after re-running Test. The
 * command spends MF and rolls one die for success, plus a second die that can drop an upward throw
 * back. It then creates or refreshes the grenade counter, runs concealment checks, and queues
 * residual firepower and MF events.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceSmokeRule : AbstractPhaseRule {
	/// <summary>
	/// Rebuilt on each test; it holds at most the one selected MMC, because exactly one unit must
	/// be selected.
	/// </summary>
	private List<Unit> movingUnits;
	private MMC placingMMC;
	private MovingStackQuery movingStackQuery;
	private Location targetLocation;
	/// <summary>
	/// True when the target is the thrower's own location; Command_PlaceSmoke derives the cost from
	/// it, 1 MF if true and 2 otherwise.
	/// </summary>
	private bool isSameLocation;

	public PlaceSmokeRule (Phase phase_) : base(phase_) {
		priority = 180;
	}
	public override void IsInitialized(){
		base.IsInitialized ();
	}
	public override bool Test_UI(string actor) {
		bool ok = Test (actor);
		if (ok) {
			vM.Display ("EnableButton", "Place Smoke");
			// placingMMC is non-null here because Test only succeeds after assigning it.
			tooltip = "Attempt to place Smoke grenade on dr<=" + placingMMC.smokePlacementExponent;
		} else {
			vM.Display ("DisableButton", "Place Smoke");
		}
		return ok;
	}
	public override bool Test(string actor){
		canDo = base.Test (actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_ACTOR;
			canDo = false;
		}
		if (canDo && ww2t.selection.GetUnits (actor, actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT;
			canDo = false;
		}
		if (canDo) {
			placingMMC = null;
			movingUnits = new List<Unit> ();
			foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
				if (unit.Is (typeof(MMC))) {
					MMC mmc = (MMC)unit;
					//MMC have to have capablity
					if (mmc.smokePlacementExponent == 0) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_CAPABILITY;
						canDo = false;
						break;
					}
					//unit cant be offboard
					if (unit.IsOffboard ()) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_OFFBOARD;
						canDo = false;
						break;
					}
					//cannot be pinned
					if (unit.isPinned) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_PINNED;
						canDo = false;
						break;
					}
					//can't be broken
					if (!unit.IsInGoodOrder ()) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_GOOD_ORDER;
						canDo = false;
						break;
					}
					//move can't have ended
					if (unit.hasMoveEnded) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF;
						canDo = false;
						break;
					}
					//can't have fired
					if (unit.hasPrepFired || unit.isBoundingFire) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_FIRE;
						canDo = false;
						break;					
					}
					//cannot have been placed smoke this phase already
					if (mmc.smokePlacedMF > 0) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_HAS_PLACED;
						canDo = false;
						break;
					}
					placingMMC = mmc;
					movingUnits.Add (placingMMC);
				}
			}
			// A selected unit that is not an MMC leaves placingMMC null and is rejected here.
			if (canDo && placingMMC == null){
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT;
				canDo = false;
			}
		}
		// possible smoke targets are own location, any adjacent location or a location below an adjacent airborne (must be higher than the SC's level)
		if (canDo && ww2t.selection.GetLocations (actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT_LOC;
			canDo = false;
		}
		float mfPlaceSmoke = 0;
		if (canDo) {
			isSameLocation = false;
			targetLocation = ww2t.selection.GetAttackerLocation (); 
			// Cost is 1 MF for the thrower's own location and 2 MF for an adjacent one. It is also
			// 2 MF for the location exactly one level below in the same hex, when the thrower is
			// in a building whose hex has an open-ground hexside. Any other target is rejected.
			if (placingMMC.location == targetLocation) {
				isSameLocation = true;
				mfPlaceSmoke = 1;
			}else if (placingMMC.location.IsADJACENT (targetLocation)) {
				mfPlaceSmoke = 2;
			} else if (placingMMC.hex == targetLocation.hex && 
						placingMMC.location.terrain.Is(typeof (Building))&& 
						placingMMC.location.hex.HasOpenGroundHexSide()&& placingMMC.location.level - targetLocation.level == 1){
				mfPlaceSmoke = 2;
			} else {
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_LOC;
				canDo = false;
			}
		}
		if (canDo) {
			// Example: with 2 MF left, an adjacent throw costing 2 passes, but an assaulting MMC
			// would be left with 0 MF and is refused.
			if (placingMMC.GetMFWithWouldBeBonuses () < mfPlaceSmoke) {
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF_LEFT;
				canDo = false;
			} else if (placingMMC.isAssaulting && placingMMC.GetMFWithWouldBeBonuses() - mfPlaceSmoke == 0) {
				tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
				canDo = false;
			}
		}
		if (canDo) {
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
		return canDo;
	}
	public bool Command_PlaceSmoke(string actor) {
		bool ok = Test (actor);
		if (ok) {
			MovingStack movingStack = ww2t.scenario.GetMovingStack (movingStackQuery, movingUnits, placingMMC.location);
			float mfPlaceSmoke = isSameLocation? 1f : 2f;
			Location locationToPlace = targetLocation;
			// MF are spent before the roll, so they are paid whether the throw succeeds or not.
			placingMMC.PlaceSmokeGrenade (mfPlaceSmoke, placingMMC.location);
			placingMMC.Refresh ();
			movingStack.PlaceSmoke (placingMMC.location, mfPlaceSmoke);
			movingStack.SyncUnits (movingStack.GetUnits ());
			ViewEvent ve = new ViewEvent (placingMMC.location) ;
			ve.AddLine ();
			ve.AddValue ("Place Smoke", Color.black);
			ve.AddValue(ww2t.scenario.GetNationalityBySide(actor),Color.blue);
			ve.AddLine ();
			ve.AddValue ("Throwing MMC #" + placingMMC.id + " in Loc #" + placingMMC.location.id);
			ve.AddLine ();
			// Example with an exponent of 3: a dr of 1 to 3 succeeds, 4 or 5 fails, and 6 fails
			// and also ends the MMC's move; the 6 is tested first, so it fails even when it is not
			// above the exponent.
			DiceRoll roll = ww2t.dice.Roll (1);
			int dr = roll.sum;
			ve.AddValue ("Original dr " + dr);
			if (dr == 6) {
				ve.AddValue ("Failed, Movement ended");
				placingMMC.EndMove ();
			} else if (dr <= placingMMC.smokePlacementExponent){
				ve.AddValue ("Succeeded");
				//determine if airborne
				if (targetLocation.level > placingMMC.location.level) {
					DiceRoll roll2 = ww2t.dice.Roll (1);
					int dr2 = roll2.sum;
					if (dr2 > 3) {
						//put smoke back in own location
						locationToPlace = placingMMC.location;
						ve.AddLine ();
						ve.AddValue ("Rolled back into Location #"+placingMMC.location.id);
					}
				}
				// A grenade already in the location is reset to strength 3 instead of a second
				// counter being added.
				if (locationToPlace.GetSmokeGrenade () != null) {
					locationToPlace.GetSmokeGrenade ().strength = 3f;
					locationToPlace.GetSmokeGrenade ().Refresh ();
				} else {
					SmokeGrenade smokeGrenade = new SmokeGrenade(locationToPlace.id);				
					ww2t.scenario.AddCounter (smokeGrenade);
				}
			} else {
				ve.AddValue ("Failed");
			}
			ww2t.game.vM.Display ("ShowEvent", ve);
			// Concealment checks and the queued events run whether the throw succeeded or failed.
			ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits (), true, false);
			concealmentCheck.RequestRevealEvent (movingStack.GetUnits (), actor, ww2t.scenario.GetOtherSide (actor));
			//Residual fire power from the location of the placing unit
			ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, placingMMC.location));
			ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, placingMMC.location));
			ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Place Smoke (MF spent)", placingMMC.location,
				placingMMC.location, mfPlaceSmoke));
			if (actor == ww2t.guiActor) {
				ww2t.inspection.InspectPlayerCountersNew (placingMMC.location.hex, actor);
			} else {
				ww2t.inspection.Refresh ();
			}
			// With no location selected, the following Test_UI fails the one-location check and
			// disables the button.
			ww2t.selection.DeselectAllLocations (actor);
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log ();
		}
		return ok;
	}
	/// <summary>
	/// Always returns true; it only shows the tooltip left by the last test.
	/// </summary>
	public bool Command_AskCanPlaceSmoke (string actor, string item){
		ShowTooltip (actor, item);
		return true;
	}
}
