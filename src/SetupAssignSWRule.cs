/*
 * Lets a player hand one or more selected support weapons to a single selected infantry unit
 * during setup. Test sorts the selected counters into one Infantry and a list of SWs, all bound to
 * the same setup area, and keeps them in fields. Command_SetupAssignSW re-runs Test, transfers
 * each SW and moves it to the infantry's location. The rule stays usable while its own event is
 * the blocking event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable, XmlType (TypeName = "SetupAssignSWRule")]
public class SetupAssignSWRule : AbstractPhaseRule
{
    [NonSerialized]
    private List<SupportWeapon> assignedSWs;
    [NonSerialized]
    private Infantry infantry;
    [NonSerialized]
    private SetupArea setupArea;

    public SetupAssignSWRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_)
    {
        priority = 160;
        ww2tEvent = ww2tEvent_;
    }

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool IsAnyEventBlocking ()
    {
        // Returns false only when the scenario's blocking event is this rule's own event, so that
        // event does not block its own rule; in every other case the rule reports blocking.
        if (ww2tEvent != null && ww2t.scenarioPlayer.GetBlockingEvent () == ww2tEvent) {
            return false;
        }
        return true;
    }

    public override bool Test_UI (string actor)
    {
        bool canAssignSW = Test (actor);
        if (canAssignSW) {
            vM.Display("EnableButton", "Setup Assign\nSupport Weapon");
            tooltip = "Select one or more SW and Infantry to assign to";
        } else {
            vM.Display ("DisableButton", "Setup Assign\nSupport Weapon");
        }
        return canAssignSW;
    }

    public override bool Test (string actor)
    {
        canDo = base.Test (actor);

        if (canDo) {
            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters (actor, actor);

            // These fields are rebuilt from the selection on each call.
            assignedSWs = new List<SupportWeapon> ();
            infantry = null;
            setupArea = null;

            // check all
            foreach (PlayerCounter playerCounter in playerCounters) {
                if (playerCounter.Is(typeof(Infantry))) {
                    // on board only before SetupPhase
                    if (ww2t.scenarioPlayer.GetCurrentPhase () != ww2t.scenarioPlayer.setupPhase) {
                        if (playerCounter.IsOnboard ()) {
                            tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
                            canDo = false;
                            break;
                        }
                    }
                    // A second Infantry in the selection fails the test.
                    if (infantry != null) {
                        tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_ONE_INFANTRY;
                        canDo = false;
                        break;
                    }
                    infantry = playerCounter as Infantry;
                    // Whichever counter comes first, Infantry or SW, fixes setupArea for all the
                    // rest.
                    if (setupArea == null) {
                        setupArea = infantry.setupCondition.setupArea;
                    } else if (infantry.setupCondition.setupArea != setupArea) {
                        tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA;
                        canDo = false;
                        break;
                    }
                }

                if (playerCounter.Is(typeof(SupportWeapon))) {
                    SupportWeapon supportWeapon = playerCounter as SupportWeapon;
                    if (setupArea == null) {
                        setupArea = supportWeapon.setupCondition.setupArea;
                    } else if (supportWeapon.setupCondition.setupArea != setupArea) {
                        tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA;
                        canDo = false;
                        break;
                    }
                    assignedSWs.Add (supportWeapon);
                }
            }
        }

        if (canDo) {
            // The test needs the one Infantry and at least one SW.
            if (infantry == null || assignedSWs.Count == 0) {
                tooltip = Tooltip.TOOLTIP_SETUP_SELECT_ASSIGN_SW;
                canDo = false;
            }
        }

        return canDo;
    }

    public bool Command_SetupAssignSW (string actor)
    {
        bool assign = Test (actor);
        if (assign) {
            foreach (SupportWeapon supportWeapon in assignedSWs) {
                supportWeapon.TransferFromInfantryToInfantry (infantry);
                // SetLocation is called only when the SW is somewhere other than the receiving
                // infantry's location.
                if (supportWeapon.location != infantry.location) {
                    supportWeapon.SetLocation (infantry.location);
                }
            }
            vM.Log ("SWs assigned");

            phase.Test_UI (ww2t.guiActor);
        } else {
            Log ();
        }
        // Also returns true on failure once the current phase is no longer this rule's phase.
        return assign || phase != ww2t.scenarioPlayer.GetCurrentPhase ();
    }

    public bool Command_AskCanSetupAssignSW (string actor, string item)
    {
        ShowTooltip (actor, item);
        return true;
    }
}
