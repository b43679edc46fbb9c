/*
 * Checks and carries out placing the selected units into one chosen location inside their setup
 * area. Test validates the selection, area membership, onboard state, concealment splitting and
 * stacking, and caches the units, location, area and concealment flags in fields;
 * Command_SetupUnit re-runs Test and then acts on those cached values. Test_UI wraps Test to
 * enable or disable the "Setup Unit" button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable, XmlType (TypeName = "SetupUnitRule")]
public class SetupUnitRule : AbstractPhaseRule
{
    /// <summary>
    /// Filled by Test and read by Command_SetupUnit, which calls Test first so the list matches the
    /// current selection.
    /// </summary>
    [NonSerialized]
    private List<Unit> units;
    [NonSerialized]
    private Location location;
    [NonSerialized]
    private SetupArea setupArea;
    /// <summary>
    /// True when a concealed unit leaves behind another concealed unit that is not moving, so the
    /// split stack needs a concealment point.
    /// </summary>
    [NonSerialized]
    private bool subtractConcealmentPoint;
    /// <summary>
    /// True when the destination already holds a concealed unit, which hands a concealment point
    /// back.
    /// </summary>
    [NonSerialized]
    private bool addConcealmentPoint;

    public SetupUnitRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
    {
        priority = 160;
        ww2tEvent = ww2tEvent_;
    }

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool Test_UI (string actor)
    {
        bool ret = Test (actor);
        if (ret) {
            vM.Display("EnableButton", "Setup Unit");
            tooltip = "Setup Unit in designated Location";
        } else {
            vM.Display ("DisableButton", "Setup Unit");
        }
        return ret;
    }

    public override bool Test (string actor)
    {
        // Each check below runs only while canDo is still true, so tooltip keeps the message of
        // the first check that failed.
        canDo = base.Test (actor);

        // no Unit selected
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
            tooltip = Tooltip.TOOLTIP_SELECT_COUNTERS_TO_SETUP;
            canDo = false;
        }

        // one Location selected
        if (canDo && ww2t.selection.GetLocations(actor).Count != 1) {
            tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_TO_SETUP;
            canDo = false;
        }

        setupArea = null;
        if (canDo) {
            location = ww2t.selection.GetLocations (actor) [0];
            setupArea = ww2t.selection.GetSetupArea (actor);
            if (setupArea == null) {
                tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA;
                canDo = false;
            }
        }

        StackingLimit stackingLimit;

        bool isAnyConcealed = false;
        if (canDo) {
            // Unit in right setup area
            units = new List<Unit> ();
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                // Each unit must belong to the selected area, and the chosen hex must lie inside
                // it; the first mismatch stops the loop.
                if (unit.setupCondition.setupAreaID != setupArea.id || ! setupArea.hexes.Contains (location.hex)) {
                    tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA;
                    canDo = false;
                    break;
                } 
                // on board only before SetupPhase
                if (ww2t.scenarioPlayer.GetCurrentPhase () != ww2t.scenarioPlayer.setupPhase) {
                    if (unit.IsOnboard ()) {
                        tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
                        canDo = false;
                        break;
                    }
                }

                units.Add (unit);

                if (! isAnyConcealed && unit.IsConcealed ()) {
                    isAnyConcealed = true;
                }
            }
        }

        // once in Setup
        if (ww2t.scenarioPlayer.GetCurrentPhase () == ww2t.scenarioPlayer.setupPhase) {
            bool isAnyConcealedOld = false;
            if (canDo) {
                // there is any other concealed Unit in the Location, not in Setup Area
                foreach (Unit newUnit in units) {
                    // Reads each unit's current location, before the move, to see whether a
                    // concealed unit would be left behind; the break leaves only the inner loop.
                    foreach (Unit oldUnit in newUnit.location.GetUnits(actor)) {
                        if (! units.Contains (oldUnit) && oldUnit.IsConcealed ()) {
                            isAnyConcealedOld = true;
                            break;
                        }
                    }
                }
            }
            addConcealmentPoint = false;
            if (canDo) {
                // any other Unit in the new location is concealed
                foreach (Unit oldUnit in location.GetUnits(actor)) {
                    if (oldUnit.IsConcealed ()) {
                        addConcealmentPoint = true;
                        break;
                    }
                }
            }

            subtractConcealmentPoint = false;
            // Example: one concealed unit splits from a concealed stack into an empty hex, so
            // subtract is true and add is false; with 0 points in the area this is refused,
            // otherwise a point is spent.
            if (canDo && isAnyConcealed && isAnyConcealedOld) {
                subtractConcealmentPoint = true;
                if ( setupArea.concealmentPoints == 0 && ! addConcealmentPoint) {
                    tooltip = Tooltip.TOOLTIP_SETUP_SPLIT_CONCEALED;
                    canDo = false;
                }
            }
        }

        if (canDo) {
            // not overstacked
            stackingLimit = location.stackingLimit;
            // The whole group is checked against the destination's limit at once, not unit by
            // unit.
            if (stackingLimit.WouldBeOverstackedWhenAdded (units)) {
                tooltip = Tooltip.TOOLTIP_SETUP_OVERSTACKED;
                canDo = false;
            }
        }

        return canDo;
    }

    public bool Command_SetupUnit (string actor)
    {
        // Test is re-run so that units, location, setupArea and the flags reflect the current
        // selection.
        bool setup = Test (actor);
        if (setup) {
            foreach (Unit unit in units) {
                unit.SetLocation (location);

                // include the other SW
                if (unit.Is(typeof(Infantry))) {
                    Infantry infantry = unit as Infantry;
                    // Support weapons carried by infantry move with it to the same location.
                    foreach (SupportWeapon supportWeapon in infantry.supportWeapons) {
                        supportWeapon.SetLocation (location);
                    }
                }
            }

            // When both flags are set, moving into a concealed stack offsets the split, so the
            // point count stays the same.
            if (subtractConcealmentPoint && ! addConcealmentPoint) {
                setupArea.concealmentPoints--;
                setupArea.Refresh ();
            }

            if (addConcealmentPoint && ! subtractConcealmentPoint) {
                setupArea.concealmentPoints++;
                setupArea.Refresh ();
            }

            if (actor == ww2t.guiActor) {
                ww2t.inspection.InspectPlayerCountersNew (ww2t.selection.GetHex (actor), actor);
            }

            // update buttons
            phase.Test_UI (ww2t.guiActor);
        } else {
            Log ();
        }
        // Also returns true when the current phase is no longer this rule's phase.
        return setup || phase != ww2t.scenarioPlayer.GetCurrentPhase ();
    }

    public bool Command_AskCanSetupUnit (string actor, string item)
    {
        // Always returns true; only the tooltip for the item is shown.
        ShowTooltip (actor, item);
        return true;
    }
}
