/*
 * Lets the scenario attacker flag its selected units as bounding fire. Test stacks checks on the
 * base phase test: the actor must be the attacker and must have a selection, and no selected unit
 * may already be bounding or have prep fired. The first failing check chooses the tooltip. Test_UI
 * reflects the outcome on the Opportunity Fire button, and Command_OpportunityFire retests before
 * flagging the units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OpportunityFireRule : AbstractPhaseRule
{
    public OpportunityFireRule(Phase phase_)
        : base(phase_)
    {
        // Lower priorities sort earlier among dispatchers that share a command name in WW2T.Add.
        priority = 160;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "Opportunity Fire" });
            tooltip = "Mark Attacker Units for Opportunity Fire";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Opportunity Fire" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_OPPORTUNITY_FIRE_PLAYER;
            canDo = false;
        }
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_OPPORTUNITY_FIRE_SELECT;
            canDo = false;
        }
        if (canDo)
        {
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                // One bounding or prep-fired unit blocks the whole selection; the loop stops there
                // so that unit's tooltip is the one kept.
                if (unit.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
                    canDo = false;
                    break;
                }
                if (unit.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
                    canDo = false;
                    break;
                }
            }
        }
        return canDo;
    }

    public bool Command_OpportunityFire(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                unit.isBoundingFire = true;
                unit.Refresh();
                vM.Log("Unit #" + unit.id + " marked for Opportunity Fire");
            }
            // Re-tests every rule of the phase for the GUI actor; this button now disables, since
            // the flagged units fail the bounding check.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }

    public bool Command_AskCanOpportunityFire(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
