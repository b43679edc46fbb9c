/*
 * Resolves the close combat at one location once both sides have submitted. Test checks the
 * selected location, whether this side has already submitted, the SMC lock state and whether
 * broken units in melee are assigned to withdraw, and it caches the location's CloseCombatAttack
 * in ccA, which Command_CloseCombat then reads. The first submission only queues a blocking
 * declare event for the defender at the same location. The second submission rolls dice for every
 * attacking group, resolves both sides' attacks against the unit lists as they stood before
 * combat, and then applies kills, casualty reductions, melee or withdrawal results and
 * unconcealment. The static tables map a CCT column index to its odds label and kill number.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloseCombatRule : AbstractPhaseRule
{

    /// <summary>
    /// Set by every Test call, to null when the checks fail before the lookup. Command_CloseCombat
    /// reads it right after its own Test call, so it always reflects the current selection.
    /// </summary>
    private CloseCombatAttack ccA;

    /// <summary>
    /// The event is kept in the inherited ww2tEvent field. Test casts it to
    /// WW2TDeclareCCAttacksEvent, so it must be of that type.
    /// </summary>
    public CloseCombatRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 100;
        ww2tEvent = ww2tEvent_;
    }

    /// <summary>
    /// ODDS, ODDS_NAMES and BLACK_KILL_NUMBERS are parallel arrays of 14 entries, indexed by CCT
    /// column 0 to 13. BLACK_KILL_NUMBERS[i] equals i, so the kill number is the column index
    /// itself. For example, column 7 ("2-1") gives kill number 7.
    /// </summary>
    public static float[] ODDS = {-1000f, 0.125f, 0.16666f, 0.25f, 0.5f, 1f, 1.5f, 2f, 3f, 4f, 6f, 8f, 10f, 1000f };
    public static string[] ODDS_NAMES = { "<1-8", "1-8", "1-6", "1-4", "1-2", "1-1", "3-2", "2-1", "3-1", "4-1", "6-1", "8-1", "10-1", ">10-1" };
    public static int[] BLACK_KILL_NUMBERS = { 0, 1, 2, 3, 4, 5, 6,  7,  8,  9, 10, 11, 12, 13 };

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    /// <summary>
    /// Drives the commit button from Test. On failure the tooltip keeps the reason that Test set.
    /// </summary>
    public override bool Test_UI(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            vM.Display("EnableButton", new object[] { "Commit\nClose Combat" });
            tooltip = "Submit Close Combat attack";
        }
        else 
        {
            vM.Display("DisableButton", new object[] { "Commit\nClose Combat" });
        }
        return tested;
    }
    
    
    /// <summary>
    /// Checks run in order, and each one only runs while canDo is still true, so the tooltip holds
    /// the first reason found. The one exception is the broken-unit loop, which can overwrite the
    /// tooltip more than once with the same message.
    /// </summary>
    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        Location loc = null;

        if (canDo)
        {
            // More than one selected location, or none, is rejected with the same tooltip as an
            // invalid location.
            if (ww2t.selection.GetLocations(actor).Count != 1)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                canDo = false;
            }
            else
            {
                loc = ww2t.selection.GetLocations(actor)[0];
                if (!ww2t.scenario.IsCloseCombatAttackLocation(loc))
                {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                    canDo = false;
                }
                // A declare event queued after the attacker's submission carries that location's
                // id. This ties the defender's submission to the same combat, while
                // NO_LOCATION_SET allows any valid location.
                if (canDo && ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET && loc.id != ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID)
                {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
                    canDo = false;
                }
            }
        }

        ccA = null;
        if (canDo)
        {
            // The lookup runs only when loc has passed every location check above, so loc is never
            // null here.
            ccA = ww2t.scenario.GetCloseCombatAttack(loc);
            if (ccA.isResolved)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            }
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

            // Each side must lock its SMC assignment before it can submit.
            if (canDo)
            {
                if (actor == ww2t.scenario.attacker)
                {
                    if (!ccA.attackerSMCLocked)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_LOCK_SMC_FIRST;
                        canDo = false;
                    }
                }
                else if (actor == ww2t.scenario.defender)
                {
                    if (!ccA.defenderSMCLocked)
                    {
                        tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_LOCK_SMC_FIRST;
                        canDo = false;
                    }
                }
            }
        }

        // The defender becomes eligible only after the attacker's flag is set, so the second
        // submission, the one that triggers resolution, always comes from the defender.
        if (canDo && actor == ww2t.scenario.defender && !ccA.isSubmittedByDefender && !ccA.isSubmittedByAttacker) // block defender till attacker side has submitted
        {
            canDo = false;
            tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WAIT_FOR_ATTACKER;
        }

        if (canDo)
        {
            // Every broken unit of this side that is still in melee must be in
            // brokenUnitsAssignedForWithdrawel. One such unit is enough to block submission.
            foreach (Unit u in ccA.GetUnits(actor))
            {
                if (u.isBroken && u.isInMelee && !ccA.brokenUnitsAssignedForWithdrawel.Contains(u))
                {
                    canDo = false;
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_BROKEN_MUST_WITHDRAW;
                }
            }
        }

        return canDo;
    }


    /// <summary>
    /// Re-runs Test so that ccA and canDo match the current selection before any state changes. A
    /// failed test only logs and returns false.
    /// </summary>
    public bool Command_CloseCombat(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            if (actor == ww2t.scenario.attacker) ccA.isSubmittedByAttacker = true;
            else if (actor == ww2t.scenario.defender) ccA.isSubmittedByDefender = true;

            // Resolution happens once, on the submission that completes both flags. isResolved
            // also guards against a repeat.
            if (ccA.isSubmittedByAttacker && ccA.isSubmittedByDefender && !ccA.isResolved)
            {
                // ROLLING
                RollDiceAndTestFieldPromotion(ccA, ccA.attackerGroupsOfAttacker, true);
                // Both sides roll before either side's attacks run, because ExecuteAttacks reads
                // the stored group roll. Field promotions are placed into groups at this point.
                RollDiceAndTestFieldPromotion(ccA, ccA.defenderGroupsOfDefender, false);

                // EXECUTING
                ViewEvent vE = new ViewEvent();
                vE.AddLocation(ccA.location);
                vE.AddLine();
                vE.AddValue("CC Attacks of", Color.red);
                vE.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
                // After the attacker's pass, attackerUnitsToBeKilled holds the defender units
                // eliminated outright and defenderUnitsToBeKilled holds the defender units due a
                // casualty reduction. The second pass fills the "2" lists the same way, with the
                // attacker units as targets.
                List<Unit> attackerUnitsToBeKilled = new List<Unit>();
                List<Unit> defenderUnitsToBeKilled = new List<Unit>();
                ExecuteAttacks(ccA, ccA.attackerGroupsOfAttacker, ccA.defenderGroupsOfAttacker, ccA.attackerCCTColumns, ccA.attackerDRMs, vE, attackerUnitsToBeKilled, defenderUnitsToBeKilled);
                vE.AddLine();
                vE.AddValue("CC Attacks of", Color.red);
                vE.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender), Color.blue);
                List<Unit> defenderUnitsToBeKilled2 = new List<Unit>();
                List<Unit> attackerUnitsToBeKilled2 = new List<Unit>();
                ExecuteAttacks(ccA, ccA.defenderGroupsOfDefender, ccA.attackerGroupsOfDefender, ccA.defenderCCTColumns, ccA.defenderDRMs, vE, defenderUnitsToBeKilled2, attackerUnitsToBeKilled2);

                // No kill is applied until both ExecuteAttacks passes have finished. A unit
                // eliminated by one side therefore still had its own group's attack resolved.
                foreach (Unit u in attackerUnitsToBeKilled)
                {
                    u.KillInAction();
                }
                foreach (Unit u in defenderUnitsToBeKilled2)
                {
                    u.KillInAction();
                }
                
                if (defenderUnitsToBeKilled.Count > 0)
                {
                    int randomSelections = 0;
                    // RandomSelection is given the number of units due a reduction. Each entry's
                    // value is an index into that list, and entries are visited in the
                    // SortedList's ascending key order.
                    SortedList<int, int> crs = ww2t.dice.RandomSelection(defenderUnitsToBeKilled.Count);
                    int maxDR = 0;
                    foreach (KeyValuePair<int, int> e in crs)
                    {
                        // maxDR holds the key of the last accepted entry. The loop stops at the
                        // first later key below it.
                        if (randomSelections >= 1 && e.Key < maxDR) // only 1 CR allowed under CC rules
                        {
                            break;
                        }
                        else
                        {
                            maxDR = e.Key;
                        }
                        randomSelections++;

                        Unit uCrG = defenderUnitsToBeKilled[e.Value];
                        // CasualtyReduction returns the reduced infantry unit, or null when the
                        // unit cannot be reduced. A returned SMC is skipped, leaving the groups
                        // unchanged.
                        Infantry uCrI = uCrG.CasualtyReduction(false);
                        if (uCrI != null)
                        {
                            if (uCrI.Is(typeof(SMC)))
                            {
                                continue;
                            }
                            // The reduced unit takes over the rows the original held in both group
                            // lists. These rows are looked up by the original's id before
                            // RemoveUnit takes it out of the attack.
                            ccA.AddUnitWithoutGroupAssignment(uCrI);
                            ccA.AssignToGroup(ccA.attackerUnitsToRows[uCrG.id], uCrI, ccA.defenderUnits, ccA.defenderGroupsOfAttacker, ccA.attackerUnitsToRows);
                            ccA.AssignToGroup(ccA.defenderUnitsToRows[uCrG.id], uCrI, ccA.defenderUnits, ccA.defenderGroupsOfDefender, ccA.defenderUnitsToRows);
                            ccA.RemoveUnit(uCrG);
                        }
                        else
                        {
                            // A unit that cannot be reduced is killed. It is also added to the
                            // kill list, so it counts toward the all-enemies-killed test below.
                            attackerUnitsToBeKilled.Add(uCrG); // not CRable => click!
                            uCrG.KillInAction();
                        }
                    }
                }
                // This mirrors the block above, with the attacker units reduced by the defender's
                // attacks.
                if (attackerUnitsToBeKilled2.Count > 0)
                {
                    int randomSelections = 0;
                    SortedList<int, int> crs = ww2t.dice.RandomSelection(attackerUnitsToBeKilled2.Count);
                    int maxDR = 0;
                    foreach (KeyValuePair<int, int> e in crs)
                    {
                        if (randomSelections >= 1 && e.Key < maxDR) // only 1 CR allowed under CC rules
                        {
                            break;
                        }
                        else
                        {
                            maxDR = e.Key;
                        }

                        randomSelections++;

                        Unit uCrG = attackerUnitsToBeKilled2[e.Value];
                        Infantry uCrI = uCrG.CasualtyReduction(false);
                        if (uCrI != null)
                        {
                            if (uCrI.Is(typeof(SMC)))
                            {
                                continue;
                            }
                            ccA.AddUnitWithoutGroupAssignment(uCrI);
                            ccA.AssignToGroup(ccA.defenderUnitsToRows[uCrG.id], uCrI, ccA.attackerUnits, ccA.attackerGroupsOfDefender, ccA.defenderUnitsToRows);
                            ccA.AssignToGroup(ccA.attackerUnitsToRows[uCrG.id], uCrI, ccA.attackerUnits, ccA.attackerGroupsOfAttacker, ccA.attackerUnitsToRows);
                            ccA.RemoveUnit(uCrG);
                        }
                        else
                        {
                            defenderUnitsToBeKilled2.Add(uCrG); // not CRable => click!
                            uCrG.KillInAction();
                        }
                    }
                }

                vM.Display("ShowEvent", vE);
                bool allEnemiesKilled = false;
                // Compares the number eliminated with each side's unit count. If either side was
                // wiped out, no survivor stays in melee.
                if (attackerUnitsToBeKilled.Count == ccA.defenderUnits.Count || defenderUnitsToBeKilled2.Count == ccA.attackerUnits.Count)
                {
                    allEnemiesKilled = true;
                }

                // Every unit of both sides ends its close combat. EndCCForUnit decides between
                // withdrawal, leaving melee, and staying in melee.
                foreach (Unit u in ccA.attackerUnits)
                {
                    EndCCForUnit(u, allEnemiesKilled);
                }
                foreach (Unit u in ccA.defenderUnits)
                {
                    EndCCForUnit(u, allEnemiesKilled);
                }
                ccA.isResolved = true;
                vM.Display("RefreshCCView", ccA.location);

                // Concealed members of an attacking group are revealed. The exception is a side
                // with ambush status that eliminated all enemies, which keeps its concealment. For
                // example, if the attacker has ambush status and allEnemiesKilled is true, its
                // attacking groups stay concealed.
                bool checkSideWithAmbushStatus = ccA.sideWithAmbushStatus == ww2t.scenario.attacker;
                foreach (CloseCombatAttackGroup acg in ccA.attackerGroupsOfAttacker)
                {
                    if (acg.isAttacking)
                    {
                        if (!checkSideWithAmbushStatus || (checkSideWithAmbushStatus && !allEnemiesKilled))
                        {
                            foreach (Unit u in acg.concealedUnits)
                            {
                                u.Unconceal();
                                u.Refresh();
                            }
                        }
                    }
                }
                // This applies the same rule to the defender's attacking groups.
                checkSideWithAmbushStatus = ccA.sideWithAmbushStatus == ww2t.scenario.defender;
                foreach (CloseCombatAttackGroup dcg in ccA.attackerGroupsOfDefender)
                {
                    if (dcg.isAttacking)
                    {
                        if (!checkSideWithAmbushStatus || (checkSideWithAmbushStatus && !allEnemiesKilled))
                        {
                            foreach (Unit u in dcg.concealedUnits)
                            {
                                u.Unconceal();
                                u.Refresh();
                            }
                        }
                    }
                }

                // The next declare event is triggered only after a full resolution. After a first
                // submission the queued defender event is used instead.
                CloseCombatPhase.TriggerNextDeclareCCAttacksEvent(ww2t);
            } 
            else 
            {
                // This is a first submission only: the event announces it, and nothing is rolled.
                ViewEvent vE = new ViewEvent();
                vE.AddLocation(ccA.location);
                vE.AddLine();
                vE.AddValue("Close Combat submitted", Color.black);
                vE.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
                vE.AddLine();
                vE.AddValue("CC/Melee location #" + ccA.location.id, Color.black);
                vM.Display("ShowEvent", vE);
                
                // The event records ccA.locationID, which Test then uses to restrict the defender
                // to this location.
                ww2t.scenario.QueueEvent(new WW2TDeclareCCAttacksEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, ccA.locationID));
            }
            // The current event is freed on both paths, whether the combat was resolved or only
            // submitted.
            ww2tEvent.Free();
        } else {
            Log();
        }
        return tested;
    }

    /// <summary>
    /// Runs only for units still in play. It always clears mustCC and then sets the melee state.
    /// </summary>
    private void EndCCForUnit(Unit u, bool allEnemiesKilled)
    {
        if (u.IsInPlay())
        {
            u.mustCC = false;

            // A withdrawing unit leaves melee whatever allEnemiesKilled says. An unbroken unit
            // moves to withdrawToLocation unconditionally.
            if (u.isWithdrawingFromMelee)
            {
                Location l = ww2t.map.GetLocationByID(u.withdrawToLocation);
                if (u.isBroken)
                {
                    // isHoldPointOrDummy stays true when every non-dummy enemy at the target is
                    // concealed. onlyDummies stays true when every enemy there is a Dummy.
                    bool isHoldPointOrDummy = true;
                    bool onlyDummies = true;
                    List<Unit> enemyAtL = l.GetUnits(ww2t.scenario.GetOtherSide(u.owner));
                    foreach (Unit e in enemyAtL)
                    {
                        if (!e.Is(typeof(Dummy)))
                        {
                            onlyDummies = false;
                            if (!e.IsConcealed())
                            {
                                isHoldPointOrDummy = false;
                            }
                        }
                    }

                    // A broken unit may enter only an enemy-free location, or one holding only
                    // dummies, which are revealed and removed first. Any real enemy eliminates it.
                    if (enemyAtL.Count == 0)
                    {
                        u.SetLocation(l);
                    }
                    else if (onlyDummies)
                    {
                        foreach (Unit e in enemyAtL)
                        {
                            e.Unconceal();
                        }
                        MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.GetOtherSide(u.owner), l);
                        u.SetLocation(l);
                    }
                    else
                    {
                        u.KillInAction();
                        // The forced-back event is shown only when all the real enemies that
                        // blocked the unit are concealed.
                        if (isHoldPointOrDummy)
                        {
                            MovementRule.ShowForcedBackEvent(ww2t, ww2t.scenario.GetOtherSide(u.owner), l, enemyAtL);
                        }
                    }
                }
                else
                {
                    u.SetLocation(l);
                }
                u.isInMelee = false;
                u.isWithdrawingFromMelee = false;
            }
            else if (allEnemiesKilled)
            {
                u.isInMelee = false;
            }
            else
            {
                u.isInMelee = true;
            }
            u.Refresh();
        }
    }

    /// <summary>
    /// Rolls two dice for each attacking group and stores them on the group. Only the first MMC in
    /// the group can earn a field promotion, and only on a roll of 2.
    /// </summary>
    private void RollDiceAndTestFieldPromotion(CloseCombatAttack ccA, List<CloseCombatAttackGroup> attackerGroups, bool isAttacker)
    {
        for (int groupID = 0; groupID < attackerGroups.Count; groupID++)
        {
            CloseCombatAttackGroup attackerGroup = attackerGroups[groupID];
            if (attackerGroup.isAttacking)
            {
                attackerGroup.diceRoll = ww2t.dice.Roll(2);

                // Red Battle Promotions
                MMC mmc = null;
                foreach (Unit u in attackerGroup.units)
                {
                    if (u.Is(typeof(MMC)))
                    {
                        mmc = (MMC)u;
                        break;
                    }
                }
                // The promotion DRM rewards poor odds. Column 3 ("1-4") gives -(5-3) = -2, and
                // column 5 ("1-1") or higher gives 0.
                if (mmc != null && attackerGroup.diceRoll.sum == 2) {
                    int drm = 0;
                    if (isAttacker)
                    {
                        if (ccA.attackerCCTColumns[groupID] < 5)
                        {
                            drm = -(5 - ccA.attackerCCTColumns[groupID]);
                        }
                    }
                    else
                    {
                        if (ccA.defenderCCTColumns[groupID] < 5)
                        {
                            drm = -(5 - ccA.defenderCCTColumns[groupID]);
                        }
                    }

                    // GenerateLeader can return null, in which case no leader is added.
                    Leader l = WW2TFieldPromotionEvent.GenerateLeader(ww2t, mmc, mmc.isBroken, drm);
                    if (l != null)
                    {
                        // The new leader is placed in the same rows as the MMC in both of its
                        // side's group lists. The rows are taken from the MMC's id in each row
                        // map.
                        ccA.AddUnitWithoutGroupAssignment(l);
                        if (isAttacker)
                        {
                            ccA.AssignToGroup(ccA.defenderUnitsToRows[mmc.id], l, ccA.attackerUnits, ccA.attackerGroupsOfDefender, ccA.defenderUnitsToRows);
                            ccA.AssignToGroup(ccA.attackerUnitsToRows[mmc.id], l, ccA.attackerUnits, ccA.attackerGroupsOfAttacker, ccA.attackerUnitsToRows);
                        }
                        else
                        {
                            ccA.AssignToGroup(ccA.attackerUnitsToRows[mmc.id], l, ccA.defenderUnits, ccA.defenderGroupsOfAttacker, ccA.attackerUnitsToRows);
                            ccA.AssignToGroup(ccA.defenderUnitsToRows[mmc.id], l, ccA.defenderUnits, ccA.defenderGroupsOfDefender, ccA.defenderUnitsToRows);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Group i of the attacking side attacks defenderGroups[i], so both lists must be aligned by
    /// index. Targets go to unitsToBeKilled when finalDR is below the kill number and to unitsCR
    /// when it is equal. Nothing is applied to the units here.
    /// </summary>
    private void ExecuteAttacks(CloseCombatAttack ccA, List<CloseCombatAttackGroup> attackerGroups, List<CloseCombatAttackGroup> defenderGroups, List<int> cctColumns, List<DRM> drms, ViewEvent vE, List<Unit> unitsToBeKilled, List<Unit> unitsCR)
    {
        for (int groupID = 0; groupID < attackerGroups.Count; groupID++)
        {
            CloseCombatAttackGroup attackerGroup = attackerGroups[groupID];
            vE.AddLine();
            if (attackerGroup.isAttacking)
            {
                CloseCombatAttackGroup defenderGroup = defenderGroups[groupID];

                DiceRoll diceRoll = attackerGroup.diceRoll;
                int originalDR = diceRoll.sum;
                vE.AddValue("Group #" + groupID + " originalDR " + originalDR + " (" + diceRoll.result[0] + "," + diceRoll.result[1] + ")", Color.black);
                foreach (Unit u in defenderGroup.units)
                {
                    vE.AddLine();
                    DRM drm = ccA.unitDRMs[u.id];
                    // The group DRM and the target's own DRM are added together and then truncated
                    // to an int.
                    int totalDRM = (int)((drms[groupID]).result + drm.result);
                    vM.Log("DRM against Unit #" + u.id + " " + (drms[groupID]).GetDebug() + " + " + drm.GetDebug());
                    
                    float finalDR = originalDR + totalDRM;
                    int killNumber = BLACK_KILL_NUMBERS[cctColumns[groupID]];
                    vM.Log("FP Ratio " + ODDS_NAMES[cctColumns[groupID]] +", Kill Number " + killNumber);
                    vE.AddValue("Against Unit #" + u.id + ((totalDRM < 0)?" -":" +") + Mathf.Abs(totalDRM) + " DRM = " + finalDR, Color.black);
                    vE.AddLine();
                    // For example, with kill number 7 and a roll of 5 with +1 DRM, 6 is a KIA. A
                    // roll of 6 with +1 gives 7, a casualty reduction, and 8 or more has no
                    // effect.
                    if (finalDR <= killNumber)
                    {
                        if (finalDR < killNumber)
                        {
                            vE.AddValue("KIA: finalDR < kill number " + killNumber, Color.black);
                            unitsToBeKilled.Add(u);
                        }
                        else
                        {
                            unitsCR.Add(u);
                            vE.AddValue("Partial kill/CR: finalDR == kill number " + killNumber, Color.black);
                        }

                        // After any hit, a colored die of 1 puts each of the target's support
                        // weapons at risk. One die is rolled per weapon, and the weapon is
                        // destroyed if the roll is at or below the kill number.
                        if (diceRoll.result[0] == 1)
                        {
                            vM.Log("Original colored dr of 1 may result in SW elimination");
                            foreach (Unit uCR in new Unit[] { u })
                            {
                                if (uCR.Is(typeof(Infantry)))
                                {
                                    Infantry r = (Infantry)uCR;
                                    if (r.supportWeapons.Count > 0)
                                    {
                                        // The loop runs over an array copy of the weapon list
                                        // rather than the list itself.
                                        SupportWeapon[] supportWeapons = r.supportWeapons.ToArray();
                                        foreach (SupportWeapon sw in supportWeapons)
                                        {
                                            DiceRoll swdr = ww2t.dice.Roll(1);
                                            if (swdr.sum <= killNumber)
                                            {
                                                vM.Log("Subsequent dr of " + swdr.sum + " <= Kill Number results in eliminated SW #" + sw.id);
                                                sw.Destroy();
                                            }
                                            else
                                            {
                                                vM.Log("Subsequent dr of " + swdr.sum + " is > Kill Number, no effect for SW #" + sw.id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        vE.AddValue("No result: finalDR > kill number " + killNumber, Color.black);
                    }
                }
            } else {
                vE.AddValue("Group # " + groupID + " is not attacking", Color.black);
            }
        }
    }

    /// <summary>
    /// Always returns true. Only the tooltip is shown.
    /// </summary>
    public bool Command_AskCanCloseCombat(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
