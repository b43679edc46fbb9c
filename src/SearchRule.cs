/*
 * Decides whether the attacker's selected units may search their own location during movement and,
 * if so, carries out the search. Test checks the selection unit by unit and stores the results in
 * fields: the moving units, their shared origin location, the chosen leader and the accumulated
 * drm. Test_UI and Command_Search both call Test first and then read those fields. Command_Search
 * spends 1 MF per unit and marks each unit TI. It then rolls one die, turns the modified roll into
 * a hide number and queues residual fire, search and MF expenditure events for the origin
 * location.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable, XmlType (TypeName = "SearchRule")]
public class SearchRule : AbstractPhaseRule
{
    /// <summary>
    /// The fields below are filled by Test and read by Test_UI and Command_Search, so they match
    /// the selection only right after a Test that returned true.
    /// </summary>
    [NonSerialized]
    private List<Unit> movingUnits;
    [NonSerialized]
    private List<MMC> mmcs;
    [NonSerialized]
    private Leader leader;
    [NonSerialized]
    private float drm;
    [NonSerialized]
    private float leadershipDRM;

    [NonSerialized]
    private MovingStackQuery movingStackQuery;
    [NonSerialized]
    private Location originLocation;

    public SearchRule (Phase phase_) : base (phase_)
    {
        priority = 180;
    }

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool Test_UI (string actor)
    {
        bool canSearch = Test (actor);
        if (canSearch) {
            vM.Display("EnableButton", "Search");
            // drm here is the value just computed by the Test call above.
            tooltip = "Search for hidden Units, ends move, becomes TI, drm " + drm.ToString();
        } else {
            vM.Display ("DisableButton", "Search");
        }
        return canSearch;
    }

    public override bool Test (string actor)
    {
        // Each check below runs only while canDo is still true, so the tooltip names the first
        // condition that failed.
        canDo = base.Test (actor);

        // only attacker
        if (canDo && actor != ww2t.scenario.attacker) {
            tooltip = Tooltip.TOOLTIP_SEARCH_ACTOR;
            canDo = false;
        }

        // one Unit must be selected
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
            tooltip = Tooltip.TOOLTIP_SEARCH_SELECT;
            canDo = false;
        }

        // selected Units
        if (canDo) {
            // Per-evaluation state is reset before the selection is walked, so values from an
            // earlier call do not add up.
            drm = 0;
            leadershipDRM = 0;
            
            mmcs = new List<MMC> ();
            originLocation = null;
            movingUnits = new List<Unit> ();
            leader = null;
            // check all
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                // all units are onboard
                if (unit.IsOffboard ()) {
                    tooltip = Tooltip.TOOLTIP_SEARCH_OFFBOARD;
                    canDo = false;
                    break;
                }

                // no unit must be pinned
                if (unit.isPinned) {
                    tooltip = Tooltip.TOOLTIP_SEARCH_PINNED;
                    canDo = false;
                    break;
                }
                    
                // all units are good order
                if (! unit.IsInGoodOrder ()) {
                    tooltip = Tooltip.TOOLTIP_SEARCH_GOOD_ORDER;
                    canDo = false;
                    break;
                }

                // all units have MF
                if (unit.hasMoveEnded || unit.GetMFWithWouldBeBonuses () < 1.0f) {
                    tooltip = Tooltip.TOOLTIP_SEARCH_MF;
                    canDo = false;
                    break;
                }

                // none have fired
                if (unit.hasPrepFired || unit.isBoundingFire) {
                    tooltip = Tooltip.TOOLTIP_SEARCH_FIRE;
                    canDo = false;
                    break;
                }

                // none have assaulted
                if (unit.isAssaulting) {
                    tooltip = Tooltip.TOOLTIP_SEARCH_ASSAULTING;
                    canDo = false;
                    break;
                }

                // valid type 
                if (unit.Is(typeof(Squad))) {
                    // A squad lowers drm by 1 when it is the first MMC and by 2 after that; a half
                    // squad adds nothing when first and -1 otherwise. Example: squad, squad, half
                    // squad gives -1, -2, -1 = -4.
                    if (mmcs.Count == 0) {
                        drm -= 1;
                    } else {
                        drm -= 2;
                    }
                    mmcs.Add (unit as MMC);
                } else if (unit.Is(typeof(HalfSquad))) {
                    if (mmcs.Count > 0) {
                        drm -= 1;
                    }
                    mmcs.Add (unit as MMC);
                } else if (unit.Is(typeof(Leader))) {
                    Leader move_leader = unit as Leader;
                    // Among the selected leaders, the one with the lowest GetLeadershipDRM is
                    // kept, and only its value goes into leadershipDRM.
                    if (leader == null || move_leader.GetLeadershipDRM() < leader.GetLeadershipDRM()) {
                        if (! move_leader.isPinned) {
                            leader = move_leader;
                            leadershipDRM = leader.GetLeadershipDRM ();
                        }
                    }
                }

                // Each exhausted unit, of any type, raises drm by 1.
                if (unit.isExhausted) {
                    drm += 1;
                }

                movingUnits.Add (unit);

                // all units are from the same location
                if (originLocation == null) {
                    // The first unit fixes originLocation; any later unit at another location
                    // stops the check.
                    originLocation = unit.location;
                } else if (originLocation != unit.location) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }
            }
            // Leadership is added once, after the loop. Example: -4 from MMCs, +1 for one
            // exhausted unit and a leader of -1 give drm -4.
            drm += leadershipDRM;
        }

		if (canDo) {
			movingStackQuery = ww2t.scenario.QueryMovingStack (movingUnits);
			// A stack that mixes new and old units is refused, unless the query reports that only
			// non-movement MF have been spent.
			if ( movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && ! movingStackQuery.hasSpentNonMovementMFOnly ) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
				canDo = false;
			}
		}

		if (canDo) {
			// Any unfinished bypass stack, or dash stack below, in the scenario blocks a search
			// until that move is ended.
			MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack ();
			if (bypassStack != null) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
				canDo = false;
			}
		}

		if (canDo) {
			MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack ();
			if (dashStack != null) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
				canDo = false;
			}
		}

        return canDo;
    }

    public bool Command_Search (string actor)
    {
        // Test is repeated so that the fields used below match the current selection.
        bool search = Test (actor);
        if (search) {
			MovingStack movingStack = ww2t.scenario.GetMovingStack (movingStackQuery, movingUnits, originLocation);
			// change status from exhausted to TI
			foreach (Unit moveUnit in movingStack.GetUnits()) {
				// Each unit spends 1 MF without leaving originLocation before it is set TI.
				moveUnit.Move (1.0f, originLocation);
				moveUnit.TI ();
				moveUnit.Refresh ();
			}

			// search
			DiceRoll diceRoll = ww2t.dice.Roll (1);
			int searchDR = diceRoll.sum;
			// drm is a float and is truncated to an int when it is added to the die roll.
			int finalDR = searchDR + (int)drm;
			// finalDR is clamped to 0..6 and turned into hideDR = 6 minus the clamped value.
			// Example: a roll of 3 with drm -2 gives finalDR 1 and hideDR 5; finalDR -1 gives 6,
			// and finalDR 8 gives 0.
			int hideDR = 6 - Mathf.Max (Mathf.Min (finalDR, 6), 0);
			movingStack.Search (originLocation, 1); // used by ai to stop when Close Combat

			// change stack
			movingStack.SyncUnits (movingStack.GetUnits()); // for spotter and target
			ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
			// The concealment check works on the stack's synced units and then requests a reveal
			// against the other side.
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits(), true, false);
			concealmentCheck.RequestRevealEvent (movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide (actor));

            // Fire against the hidden units
            ww2t.scenario.QueueEvent (new WW2TResidualFirepowerEvent (
                WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, originLocation));

            // Both residual firepower events are non-blocking, while the search and MF events
            // queued after them are blocking; all target originLocation.
            ww2t.scenario.QueueEvent (new WW2TFireLaneResidualFirepowerEvent (
                WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, originLocation));

			// event for the Search diceroll
			ww2t.scenario.QueueEvent (new WW2TSearchEvent (
                WW2TEvent.BLOCKING,
				ww2t.scenario.attacker, 
				originLocation, 
                hideDR,
                searchDR,
                finalDR,
                (int) drm ));

            // One MF is recorded with origin and destination both set to originLocation, matching
            // the Move call above.
            ww2t.scenario.QueueEvent (new WW2TMFExpenditureInMovementPhaseEvent (
                WW2TEvent.BLOCKING,
                ww2t.scenario.attacker,
                "Search (MF spent)",
                originLocation,
                originLocation, 
                1));

			// refresh
			if (actor == ww2t.guiActor) {
				// The GUI player gets a fresh inspection of the searched hex; otherwise the
				// current inspection is only refreshed.
				ww2t.inspection.InspectPlayerCountersNew (originLocation.hex, actor);
			} else {
				ww2t.inspection.Refresh ();
			}

			// Location selection is cleared before the phase re-tests its buttons for the GUI
			// actor.
			ww2t.selection.DeselectAllLocations (actor); 
			phase.Test_UI (ww2t.guiActor);
        } else {
            // When Test fails, no unit is changed and only Log is called.
            Log ();
        }
        return search;
    }

    public bool Command_AskCanSearch (string actor, string item)
    {
        // Passes actor and item to ShowTooltip and always returns true, whatever Test last
        // decided.
        ShowTooltip (actor, item);
        return true;
    }

}
