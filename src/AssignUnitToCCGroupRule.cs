/*
 * Lets either player move a unit from a close combat into a numbered group row of their own view
 * of that combat. Test selects the single close combat location, checks the combat is unresolved
 * and unsubmitted by the actor's side, and parses the row index and unit id. SMCs can be placed in
 * any existing row or one past the last. Other units are accepted only once both sides have locked
 * their SMC choices. The command picks the unit list, group list and row map from the actor's side
 * and the unit's owner, then assigns the unit, updates SMC assignments, and refreshes attack
 * status when the unit is the actor's own.
 */
using System;
using UnityEngine;

[Serializable]
public class AssignUnitToCCGroupRule : AbstractPhaseRule
{
    /// <summary>
    /// These three fields are set by the parameterized Test and read by the command straight after
    /// it.
    /// </summary>
    private CloseCombatAttack ccA;
    /// <summary>
    /// Starts as the parsed row; the command then replaces it with the row index returned by
    /// AssignToGroup.
    /// </summary>
    private int rowIx;
    private Unit unit;

    public AssignUnitToCCGroupRule(Phase phase_, WW2TEvent ww2tEvent_)
        : base(phase_)
    {
        priority = 100;
        ww2tEvent = ww2tEvent_;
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
            tooltip = "Submit Close Combat attacks";
        }
        else
        {
        }
        return result;
    }

    public bool Test(string actor, string rowIx_, string unitID_)
    {

        canDo = base.Test(actor);
        // Must be a close combat Location and corresponding close combat attack
        Location ccLocation = null;
        if (canDo)
        {
            if (ww2t.selection.GetLocations(actor).Count != 1)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                canDo = false;
            }
            else
            {
                ccLocation = ww2t.selection.GetLocations(actor)[0];
                if (!ww2t.scenario.IsCloseCombatAttackLocation(ccLocation))
                {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                    canDo = false;
                }
                // 12.1 There will sometimes be more than one cc attack; the PFT declares which cc location will be affected
                if (canDo && ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET)
                {
                    if (ccLocation.id != ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
                        canDo = false;
                    }
                }
            }
        }

        ccA = null;
        if (canDo)
        {
            ccA = ww2t.scenario.GetCloseCombatAttack(ccLocation);
            if (ccA.isResolved)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            }
            // 12.23 actor has submitted their ccphase
            else if (actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
            else if (actor == ww2t.scenario.defender && ccA.isSubmittedByDefender)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
        }

        // check row and unit parse
        if (canDo)
        {
            // Reset before parsing so a failed parse leaves no row or unit from an earlier call.
            rowIx = -1;
            unit = null;
            try
            {
                rowIx = int.Parse(rowIx_);
                int unitID = int.Parse(unitID_);
                unit = (Unit)ww2t.GetCounterByID(unitID);
                // The unit may belong to either side of the combat; an unknown id returns null and
                // fails here.
                if (unit == null  ||
                    (!ccA.attackerUnits.Contains(unit) && !ccA.defenderUnits.Contains(unit)))
                {
                    // 12.2
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
                    canDo = false;
                }
                else if (!unit.Is(typeof(SMC)) )
                {
                    // A non-SMC can be regrouped only after both the attacker and the defender
                    // have locked their SMC choices; if either is unlocked it is refused.
                    if (!ccA.attackerSMCLocked || !ccA.defenderSMCLocked)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_CANT_CHANGE_BEFORE_SMC_LOCKED;       
                        canDo = false;
                    }
                }
                else
                {
                    // The row list checked depends on who acts and who owns the unit. The index
                    // may equal the current group count, which opens a new row. For example, with
                    // 2 groups, rows up to 2 pass and row 3 fails.
                    bool rowOk = true;
                    if (actor == ww2t.scenario.attacker && unit.owner == ww2t.scenario.attacker)
                    {
                        if (rowIx >= ccA.attackerGroupsOfAttacker.Count + 1) rowOk = false;
                    }
                    else if (actor == ww2t.scenario.attacker && unit.owner == ww2t.scenario.defender)
                    {
                        if (rowIx >= ccA.defenderGroupsOfAttacker.Count + 1) rowOk = false;
                    }
                    else if (actor == ww2t.scenario.defender && unit.owner == ww2t.scenario.attacker)
                    {
                        if (rowIx >= ccA.attackerGroupsOfDefender.Count + 1) rowOk = false;
                    }
                    else if (actor == ww2t.scenario.defender && unit.owner == ww2t.scenario.defender)
                    {
                        if (rowIx >= ccA.defenderGroupsOfDefender.Count + 1) rowOk = false;
                    }

                    if (!rowOk)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS;
                        canDo = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Non-numeric row or unit text, or a counter that is not a Unit, throws and ends
                // here.
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT;
                canDo = false;
                Game.DefNull(e);
            }
        }

        return canDo;
    }

    /**
	 * MMC and SMC can be assigned to {1, 2}
	 * MMC can be assigned to {a, allAttacks} or SMC will fall in line
	 */
    public bool Command_AssignUnitToCCGroup(string actor, string rowIx_, string unitID_)
    {
        bool testRes = Test(actor, rowIx_, unitID_);
        if (testRes)
        {
            // AssignToGroup returns the row actually used, which then drives the SMC update and
            // the attack status.
            if (actor == ww2t.scenario.attacker && unit.owner == ww2t.scenario.attacker)
            {
                rowIx = ccA.AssignToGroup(rowIx,
                                    unit,
                                    ccA.attackerUnits,
                                    ccA.attackerGroupsOfAttacker,
                                    ccA.attackerUnitsToRows);
                // The lock flag passed belongs to the unit owner's side, not the actor's.
                ccA.UpdateSMCAssignments(rowIx,
                                            unit,
                                            ccA.attackerUnits,
                                            ccA.attackerGroupsOfAttacker,
                                            ccA.attackerUnitsToRows,
                                            ccA.attackerSMCLocked);
                // Attack status is updated only when the actor regroups its own units, passing its
                // own groups first and the opposing groups second.
                ccA.UpdateAttackStatus(rowIx,
                                        ccA.attackerGroupsOfAttacker,
                                        ccA.defenderGroupsOfAttacker);
            }
            else if (actor == ww2t.scenario.attacker && unit.owner == ww2t.scenario.defender)
            {
                // The row map is always the actor's own, even for the other side's units, because
                // each player keeps a separate grouping of both sides.
                rowIx = ccA.AssignToGroup(rowIx,
                                    unit,
                                    ccA.defenderUnits,
                                    ccA.defenderGroupsOfAttacker,
                                    ccA.attackerUnitsToRows);
                ccA.UpdateSMCAssignments(rowIx,
                                            unit,
                                            ccA.defenderUnits,
                                            ccA.defenderGroupsOfAttacker,
                                            ccA.attackerUnitsToRows,
                                            ccA.defenderSMCLocked);
            }
            else if (actor == ww2t.scenario.defender && unit.owner == ww2t.scenario.attacker)
            {
                rowIx = ccA.AssignToGroup(rowIx,
                                    unit,
                                    ccA.attackerUnits,
                                    ccA.attackerGroupsOfDefender,
                                    ccA.defenderUnitsToRows);
                ccA.UpdateSMCAssignments(rowIx,
                                            unit,
                                            ccA.attackerUnits,
                                            ccA.attackerGroupsOfDefender,
                                            ccA.defenderUnitsToRows,
                                            ccA.attackerSMCLocked);
            }
            else if (actor == ww2t.scenario.defender && unit.owner == ww2t.scenario.defender)
            {
                rowIx = ccA.AssignToGroup(rowIx,
                                    unit,
                                    ccA.defenderUnits,
                                    ccA.defenderGroupsOfDefender,
                                    ccA.defenderUnitsToRows);
                ccA.UpdateSMCAssignments(rowIx,
                                            unit,
                                            ccA.defenderUnits,
                                            ccA.defenderGroupsOfDefender,
                                            ccA.defenderUnitsToRows,
                                            ccA.defenderSMCLocked);
                ccA.UpdateAttackStatus(rowIx,
                                        ccA.defenderGroupsOfDefender,
                                        ccA.attackerGroupsOfDefender);
            }
            // After logging, the close combat view is refreshed and the phase UI is re-tested for
            // the GUI actor.
            vM.Log("Assigned Unit to Group");
            vM.Display("RefreshCCView", new object[] { ccA.location });
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return testRes;
    }

}
