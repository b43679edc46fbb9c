/*
 * Lets a player attach one of their own SMCs to one of their own MMCs in a close combat they
 * haven't yet submitted or locked. Test checks that exactly one location is selected and that it
 * is a close combat location, matching the event's location when one is set. It then looks up the
 * combat, checks its status for the actor's side, parses and casts the two counter ids, and
 * confirms both units belong to the combat and to the actor. The command then updates the combat's
 * SMC-to-MMC maps for the actor's side and moves the SMC into the MMC's row when they differ.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AssignSMCToCCMMCRule : AbstractPhaseRule
{
    /// <summary>
    /// Set by the parameterized Test and used by Command_AssignSMCToCCMMC right after; reset to
    /// null at each test.
    /// </summary>
    private CloseCombatAttack ccA;

    public AssignSMCToCCMMCRule(Phase phase_, WW2TEvent ww2tEvent_)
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
        // This class declares no single-argument Test, so this call resolves to the inherited Test
        // and doesn't run the location or unit checks of the overload below.
        bool result = Test(actor);
        if (result)
        {
            tooltip = "Assign SMC to MMC";
        }
        else
        {
        }
        return result;
    }

    public bool Test(string actor, string smcID_, string mmcID_, ref SMC smc, ref MMC mmc)
    {
        canDo = base.Test(actor);

        // Must be a close combat Location and corresponding close combat attack
        Location ccLocation = null;
        if (canDo)
        {
            // Exactly one location must be selected; zero or several both give the
            // not-a-CC-location tooltip.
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
                if (canDo && ((WW2TAssignCCSMCEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET)
                {
                    if (ccLocation.id != ((WW2TAssignCCSMCEvent)ww2tEvent).locationID)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
                        canDo = false;
                    }
                }
            }
        }

        // Cleared before the lookup so a failed test leaves no combat from an earlier call.
        ccA = null;
        if (canDo)
        {
            ccA = ww2t.scenario.GetCloseCombatAttack(ccLocation);
            // Only the first matching status is reported: resolved, then submitted by the actor's
            // side, then SMC choices locked for the actor's side.
            if (ccA.isResolved) 
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            }
            // 12.25 actor has submitted their ccphase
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
            // 12.25 actor has locked SMC choices
            else if ((actor == ww2t.scenario.attacker && ccA.attackerSMCLocked) ||
                     (actor == ww2t.scenario.defender && ccA.defenderSMCLocked))
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
                canDo = false;
            }
        }

        // check SMC and MMC parse
        // check each part of CC for actor is a SMC or MMC and owned by actor
        if (canDo)
        {
            try
            {
                // A non-numeric id makes int.Parse throw, and an id whose counter is not an SMC
                // (or not an MMC) makes the cast throw; both land in the catch below.
                int smcID = int.Parse(smcID_);
                int mmcID = int.Parse(mmcID_);
                smc = (SMC)ww2t.GetCounterByID(smcID);
                mmc = (MMC)ww2t.GetCounterByID(mmcID);
                // Both units must appear in the combat's attacker or defender lists; a null lookup
                // also fails here.
                if (smc == null || mmc == null ||
                    (actor == ww2t.scenario.attacker && 
                        ((!ccA.attackerUnits.Contains(smc) && !ccA.defenderUnits.Contains(smc)) ||
                         (!ccA.attackerUnits.Contains(mmc) && !ccA.defenderUnits.Contains(mmc)))) ||
                    (actor == ww2t.scenario.defender &&
                        ((!ccA.attackerUnits.Contains(smc) && !ccA.defenderUnits.Contains(smc)) ||
                         (!ccA.attackerUnits.Contains(mmc) && !ccA.defenderUnits.Contains(mmc)))))
                {
                    // 12.2
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
                    canDo = false;
                }
                // 12.5
                if (canDo)
                {
                    // Both units must belong to the acting side. For example, a defender naming an
                    // attacker SMC is refused with the not-your-units tooltip.
                    if ((actor == ww2t.scenario.attacker && (smc.owner != ww2t.scenario.attacker || mmc.owner != ww2t.scenario.attacker)) ||
                        (actor == ww2t.scenario.defender && (smc.owner != ww2t.scenario.defender || mmc.owner != ww2t.scenario.defender)))
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_YOUR_UNITS;
                        canDo = false;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception from parsing, lookup or casting becomes the invalid-ids tooltip
                // instead of escaping to the caller.
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS;
                canDo = false;
                Game.DefNull(e);
            }
        }


        return canDo;
    }

    /**
	 * Assign SMC to an MMC, this is the first step to determining C7.23 recommendation for a Close Combat Result
	 */
    public bool Command_AssignSMCToCCMMC(string actor, string smcID_, string mmcID_)
    {
        // Filled by Test through ref and used only when Test succeeds.
        SMC smc = null;
        MMC mmc = null;
        bool testRes = Test(actor, smcID_, mmcID_, ref smc, ref mmc);
        if (testRes)
        {
            if (actor == ww2t.scenario.attacker &&
                smc.owner == ww2t.scenario.attacker &&
                mmc.owner == ww2t.scenario.attacker)
            {
                // remove previous key for smc in smcToMMC
                if (ccA.smcToMMC[smc] != null)
                {
                    // Detaches the SMC from the list of the MMC it was last assigned to, so it is
                    // never listed under two MMCs.
                    ccA.mmcToSMC[ccA.smcToMMC[smc]].Remove(smc);
                }

                // remove previous key for smc in mmcToSMC
                if (ccA.mmcToSMC[mmc].Contains(smc))
                {
                    // Clears an existing entry under the new MMC first, so the Add below cannot
                    // duplicate it.
                    ccA.mmcToSMC[mmc].Remove(smc);
                }

                // The forward map, the y part of the SMC's key pair and the MMC's reverse list are
                // updated together so all three agree.
                ccA.smcToMMC[smc] = mmc;
                ccA.smcToKeyPair[smc].y = mmc.id;
                ccA.mmcToSMC[mmc].Add(smc);

                // When the SMC's row differs from the MMC's row in the attacker's row map, the SMC
                // is moved into the MMC's row.
                if (ccA.attackerUnitsToRows[smc.id] != ccA.attackerUnitsToRows[mmc.id])
                {
                    // split smc out into a new row
                    ccA.AssignToGroup(ccA.attackerUnitsToRows[mmc.id],
                                        smc,
                                        ccA.attackerUnits,
                                        ccA.attackerGroupsOfAttacker,
                                        ccA.attackerUnitsToRows);
                }
            }
            else if (actor == ww2t.scenario.defender &&
                smc.owner == ww2t.scenario.defender &&
                mmc.owner == ww2t.scenario.defender)
            {
                // remove previous key for smc in smcToMMC
                if (ccA.smcToMMC[smc] != null)
                {
                    ccA.mmcToSMC[ccA.smcToMMC[smc]].Remove(smc);
                }

                // remove previous key for smc in mmcToSMC
                if (ccA.mmcToSMC[mmc].Contains(smc))
                {
                    ccA.mmcToSMC[mmc].Remove(smc);
                }

                ccA.smcToMMC[smc] = mmc;
                ccA.smcToKeyPair[smc].y = mmc.id;
                ccA.mmcToSMC[mmc].Add(smc);

                // Defender mirror of the attacker branch, using the defender's units, groups and
                // row map.
                if (ccA.defenderUnitsToRows[smc.id] != ccA.defenderUnitsToRows[mmc.id])
                {
                    // split smc out into a new row
                    ccA.AssignToGroup(ccA.defenderUnitsToRows[mmc.id],
                                        smc,
                                        ccA.defenderUnits,
                                        ccA.defenderGroupsOfDefender,
                                        ccA.defenderUnitsToRows);
                }
            }
            // After logging, the close combat view for the location is refreshed and the phase UI
            // is re-tested.
            vM.Log("Assigned SMC to MMC");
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
