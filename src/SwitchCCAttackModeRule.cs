/*
 * Toggles whether one row of a close combat attack is attacking, for the attacker's or the
 * defender's own groups. The two-argument Test checks the single selected location, the open close
 * combat there and the row index, and stores the combat and the parsed row in fields.
 * Command_SwitchCCAttackMode re-runs that Test, flips isAttacking on the row and refreshes the
 * close combat view and the buttons.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable, XmlType (TypeName = "SwitchCCAttackModeRule")]
public class SwitchCCAttackModeRule : AbstractPhaseRule
{
    [NonSerialized]
    private CloseCombatAttack ccA;
    [NonSerialized]
    private int rowIx;

    public SwitchCCAttackModeRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
    {
        priority = 100;
        ww2tEvent = ww2tEvent_;
    }

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool Test_UI (string actor)
    {
        // Calls the inherited one-argument Test, not the row-checking overload below, so the
        // button state does not depend on a row.
        bool switchAttackMode = Test (actor);
        if (switchAttackMode) {
            tooltip = "Switch Attack Mode";
        }
        return switchAttackMode;
    }

    public bool Test (string actor, string rowIx_)
    {
        canDo = base.Test (actor);

        Location location = null;

        if (canDo) {
            // need a location
            if (ww2t.selection.GetLocations (actor).Count != 1) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                canDo = false;
            } else {
                location = ww2t.selection.GetLocations (actor) [0];

                // need a close combat location
                if (! ww2t.scenario.IsCloseCombatAttackLocation (location)) {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                    canDo = false;
                }

                // if for defender close combat event is there, only this specific location is allowed
                if (canDo && (ww2tEvent as WW2TDeclareCCAttacksEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET) {
                    if (location.id != (ww2tEvent as WW2TDeclareCCAttacksEvent).locationID) {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
                        canDo = false;
                    }
                }
            }
        }

        if (canDo) {
            // determine the currently open combat at the location
            ccA = ww2t.scenario.GetCloseCombatAttack (location);
            // not for solved close combats
            if (ccA.isResolved) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            // for attacker and defender only if not submitted
            } else if (actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            } else if (actor == ww2t.scenario.defender && ccA.isSubmittedByDefender) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
        }

        if (canDo) {
            rowIx = -1;
            try {
                // rowIx_ must parse as an integer; anything else is caught and reported as no
                // valid row.
                rowIx = int.Parse (rowIx_);
     
                bool isValidRowIx = true;
                // The index must lie within the actor's own group list. Example: with two attacker
                // groups, 0 and 1 pass, while 2 or -1 fail. An actor who is neither side passes
                // this check.
                if (actor == ww2t.scenario.attacker) {
                    // the empty row (no unit) has no attack mode
                    if (rowIx < 0 || rowIx >= ccA.attackerGroupsOfAttacker.Count) {
                        isValidRowIx = false;
                    }
                } else if (actor == ww2t.scenario.defender) {
                    // the empty row (no unit) has no attack mode
                    if (rowIx < 0 || rowIx >= ccA.defenderGroupsOfDefender.Count) {
                        isValidRowIx = false;
                    }
                }
                if (!isValidRowIx) {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS;
                    canDo = false;
                }

            } catch (Exception e) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT;
                canDo = false;
                Game.DefNull (e);
            }
        }

        return canDo;
    }

    public bool Command_SwitchCCAttackMode (string actor, string rowIx_)
    {
        bool switchAttackMode = Test (actor, rowIx_);
        if (switchAttackMode) {
            if (actor == ww2t.scenario.attacker) {
                // Each call flips the flag, so two switches restore the previous mode.
                ccA.attackerGroupsOfAttacker [rowIx].isAttacking = !ccA.attackerGroupsOfAttacker [rowIx].isAttacking;
            } else if (actor == ww2t.scenario.defender) {
                ccA.defenderGroupsOfDefender [rowIx].isAttacking = !ccA.defenderGroupsOfDefender [rowIx].isAttacking;
            }

            // refresh the close combat view
            vM.Display("RefreshCCView", ccA.location);

            vM.Log ("Switched Close Combat Attack Mode");

            // update buttons
            phase.Test_UI (ww2t.guiActor);
        } else {
            Log ();
        }
        return switchAttackMode;
    }
}
