/*
 * Validates and declares Assault Movement for the attacking player's selected units. Test checks
 * each selected unit against a fixed sequence of conditions, stops at the first unit that fails,
 * and sets a tooltip naming the reason. It gathers the units that pass into movingUnits.
 * Command_AssaultMove re-runs Test, flags those units as assaulting, and posts a view event that
 * lists them by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AssaultMovementRule : AbstractPhaseRule
{
    /// <summary>
    /// Rebuilt by each Test call; after a successful Test it holds every selected unit of the
    /// actor, and it is never empty.
    /// </summary>
    private List<Unit> movingUnits;
    private MovingStackQuery movingStackQuery;

    public AssaultMovementRule(Phase phase_)
        : base(phase_)
    {
        priority = 150;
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
            vM.Display("EnableButton", new object[] { "Declare\nAssault Move" });
            tooltip = "Assault Move Infantry for MF";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Declare\nAssault Move" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Unlike AdvancingFireRule, this check runs only when the base test passed, so a base
        // failure keeps its own tooltip.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
            canDo = false;
        }

        // 20.34
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_ASSAULT_SELECT;
            canDo = false;
        }

        if (canDo)
        {
            // A new list on every Test, so units from an earlier selection are never carried into
            // a later command.
            movingUnits = new List<Unit>();

            // check moving units
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                // An offboard unit may still declare during its setup turn; any other offboard
                // unit is refused.
                if (unit.IsOffboard() && !unit.IsSetupTurn())
                {
                    // 20.231
                    tooltip = Tooltip.TOOLTIP_ASSAULT_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (unit.hasMoveEnded)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                    canDo = false;
                    break;
                }
                if (unit.isPinned)
                {
                    // 20.222
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                    canDo = false;
                    break;
                }
                if (unit.hasPrepFired)
                {
                    // 20.222
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }
                if (unit.isAssaulting)
                {
                    // 20.341
                    tooltip = Tooltip.TOOLTIP_ASSAULT_ALREADY;
                    canDo = false;
                    break;
                }
                if (unit.isExhausted)
                {
                    // 20.341
                    tooltip = Tooltip.TOOLTIP_ASSAULT_CX;
                    canDo = false;
                    break;
                }
                if (unit.isBoundingFire)
                {
                    // 20.222
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                    canDo = false;
                    break;
                }
                if (unit.isBroken)
                {
                    // 20.222
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                    canDo = false;
                    break;
                }
                if (unit.isInMelee)
                {
                    // 20.222
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
                    canDo = false;
                    break;
                }
                if (unit.isTemporarilyImmobilized)
                {
                    // 20.222
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                    canDo = false;
                    break;
                }
                // Any movement factor already spent blocks the declaration. For example, a unit
                // with mfSpent of 1 is refused even though none of the earlier checks matched it.
                if (unit.mfSpent > 0)
                {
                    // 20.341
                    tooltip = Tooltip.TOOLTIP_ASSAULT_MF_SPENT;
                    canDo = false;
                    break;
                }

                movingUnits.Add(unit);
            }
            // 20.33
            if (canDo && movingUnits.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_ASSAULT_SELECT;
                canDo = false;
            }
        }

        return canDo;
    }

    /**
	 * Mark movingUnits as Assaulting.
	 */
    public bool Command_AssaultMove(string actor)
    {
        bool testRes = Test(actor);
        if (testRes)
        {
            // Indexing movingUnits[0] relies on the successful Test above, which guarantees at
            // least one unit.
            ViewEvent viewEvent = new ViewEvent(movingUnits[0].location);
            viewEvent.AddLine();
            viewEvent.AddValue("Declare Assault Move");
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            viewEvent.AddLine();
            string units = string.Empty;
            foreach (Unit unit in movingUnits)
            {
                // Builds a string such as "#12 #15 " for the event text, and marks and refreshes
                // each unit in the same pass.
                units += "#" + unit.id + " ";
                unit.isAssaulting = true;
                unit.Refresh();
            }
            viewEvent.AddValue("Units " + units);
            ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return testRes;
    }

    public bool Command_AskCanAssaultMove(string actor, string item)
    {
        // Always returns true; this command only shows the current tooltip.
        ShowTooltip(actor, item);
        return true;
    }
}
