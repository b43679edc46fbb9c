/*
 * Checks whether the attacking player's current selection can make an Advancing Fire attack, and
 * launches it on command. Test builds the attack as it validates: it creates a FireAttack against
 * the selected defender units and locations, then fills a FireGroup with the selected support
 * weapons and attacker units, rejecting at the first failed check. Each failure clears canDo and
 * leaves the reason in tooltip. The attack and group are kept in fields, so Test_UI and
 * Command_AdvanceFire always run Test first and then use what it built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdvancingFireRule : AbstractPhaseRule
{
    /// <summary>
    /// Built fresh by each successful pass through Test, with the selected defender units and
    /// locations as targets. Test_UI and Command_AdvanceFire read it straight after their own Test
    /// call.
    /// </summary>
    private FireAttack fireAttack;
    /// <summary>
    /// Filled by Test with the support weapons and units that will fire. Command_AdvanceFire later
    /// walks its sws list to set covered arcs.
    /// </summary>
    private FireGroup fireGroup;

    public AdvancingFireRule(Phase phase_)
        : base(phase_)
    {
        priority = 130;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        // The full Test also rebuilds fireAttack and fireGroup, so on success the tooltip
        // describes exactly the attack that Command_AdvanceFire would launch right now.
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "Advance Fire" });
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Advance Fire" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Not gated on canDo, so a non-attacker gets the player tooltip even when the base test
        // already failed, and that overwrites the base reason.
        if (actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_PLAYER;
            canDo = false;
        }

        // GetPlayerCounters(actor, actor) is the actor's own selected counters; with none selected
        // there is nothing to fire.
        if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
            canDo = false;
        }

        if (canDo)
        {
            fireAttack = new FireAttack(ww2t, FireAttackType.AdvancingFire);
            // SetupAttackedUnitsAndLocations may itself clear canDo and set the tooltip through
            // the ref arguments, so the following steps are skipped when the target selection is
            // unusable.
            fireAttack.SetupAttackedUnitsAndLocations(actor,
                                                ww2t.selection.GetUnits(actor, ww2t.scenario.defender),
                                                ww2t.selection.GetLocations(actor),
                                                ref canDo,
                                                ref tooltip);
        }

        if (canDo)
        {
            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);

            // Weapons are checked one at a time in a fixed order, and the loop breaks on the first
            // failure. For example, a weapon that is both malfunctioned and has prep fired reports
            // the prep-fired tooltip.
            List<SupportWeapon> attackingSWs = ww2t.selection.GetSupportWeapons(actor, actor);
            foreach (SupportWeapon sw in attackingSWs)
            {
                // 10.6 SW may try to fire if PHE don't know they're possessed at start of their phasing player turn.
                if (!sw.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
                    canDo = false;
                    break;
                }
                // 10.65
                if (sw.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
                    canDo = false;
                    break;
                }
                // 10.65
                if (sw.isMalfunctioned)
                {
                    tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
                    canDo = false;
                    break;
                }
                // The possessing infantry is checked with the variant that skips the prep-fire
                // test, because the weapon's own hasPrepFired was already checked above.
                if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
                {
                    canDo = false;
                    break;
                }
                // 28.2 Demolition Charges cannot be used in CC or Fire Attack
                if (sw.Is(typeof(DemolitionCharge)))
                {
                    tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
                    canDo = false;
                    break;
                }
                // ASLSK 7.43, 10.66
                if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun)))
                {
                    // Only a moved MMG or HMG is refused here; lighter weapons that moved pass on
                    // to AddSupportWeapon.
                    if (sw.hasMoved)
                    {
                        tooltip = Tooltip.TOOLTIP_SW_AFPH_LIMIT;
                        canDo = false;
                        break;
                    }
                }

                // The group can reject a weapon for its own reasons, reported back through canDo
                // and the tooltip.
                fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
                if (!canDo)
                {
                    break;
                }
            }

            if (canDo)
            {
                // Units are added only after every weapon was accepted, and only the attacker's
                // selected units are taken.
                List<Unit> lstAttackingUnits = ww2t.selection.GetUnits(actor, ww2t.scenario.attacker);
                foreach (Unit unit in lstAttackingUnits)
                {
                    // Only Infantry goes through the capability check; other unit types go
                    // straight to AddUnit, which can still refuse them.
                    if (unit.Is(typeof(Infantry))) {
                        Infantry inf = (Infantry)unit;
                        if (!InfantryIsCapableOfFiring(inf, ref tooltip))
                        {
                            canDo = false;
                            break;
                        }
                    }
                    // 8.2 any unit that can fire a MMC or an SW may fire.
                    // eg 8.2 vehicular units

                    fireGroup.AddUnit(unit, ref canDo, ref tooltip, fireAttack);
                    if (!canDo)
                    {
                        break;
                    }
                }
            }

            // Even when every check passed, the group must hold at least one MMC or support
            // weapon, or there is nothing to fire.
            if (canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
                canDo = false;
            }
        }

        if (canDo)
        {
            // Group validity is tested only after the whole group is assembled, and TEM is
            // determined only for a valid group.
            fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
        }

        if (canDo)
        {
            fireAttack.DetermineTEM(fireGroup);
        }

        return canDo;
    }

    /// <summary>
    /// The else-if chain reports only the first failing condition, in the order prep-fired, not in
    /// good order, offboard, temporarily immobilized. For example, a unit that is offboard and also
    /// immobilized shows the offboard tooltip.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
    {
        bool testRes = true;
        if (infantry.hasPrepFired)
        {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
            testRes = false;
        }
        else if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            testRes = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            testRes = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            testRes = false;
        }
        return testRes;
    }

    /// <summary>
    /// Same chain as InfantryIsCapableOfFiring without the prep-fire test, used for the infantry
    /// that possesses a support weapon.
    /// </summary>
    private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
    {
        bool testRes = true;
        if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            testRes = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            testRes = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            testRes = false;
        }
        return testRes;
    }

    public bool Command_AdvanceFire(string actor)
    {
        // Test is re-run so that fireAttack and fireGroup match the current selection before they
        // go into the event.
        bool testRes = Test(actor);
        // 10.5 only way the advance fire attack is canceled would be because of automated assignments
        if (testRes)
        {
            // The attack is queued with QueueEventFirst as a non-blocking event that carries the
            // built attack, the group and the current phase name.
            ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING,
                                                               actor,
                                                               fireAttack,
                                                               fireGroup,
                                                               ww2t.scenario.phaseName));

            // Added block for automated LOS determination when {AFPh HMG, AFPh MMG} are firing
            // 54.6
            foreach (SupportWeapon sw in fireGroup.sws)
            {
                // Only a support weapon that has no covered arc yet, sits in Wood or a Building
                // and is an MMG or HMG gets an arc set automatically toward the attack's target
                // locations.
                if (!sw.HasCoveredArc())
                {
                    if (sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building)))
                    {
                        if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun)))
                        {
                            sw.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);

                            // Set coveredArc to current direction per ASLSK 5.3
                            if (sw.coveredArc.direction != CADirection.Up && sw.coveredArc.direction != CADirection.Down)
                            {
                                ww2t.scenario.QueueEventFirst(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING,
                                                                                        ww2t.scenario.actor,
                                                                                        ww2t.scenario.attacker,
                                                                                        sw,
                                                                                        fireAttack.fireAttackTarget.fireAttackTargetLocations));
                            }
                        }
                    }
                }
            }

            // The phase's UI is re-tested for the GUI actor so the buttons reflect the new state.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return testRes;
    }

    public bool Command_AskCanAdvanceFire(string actor, string item)
    {
        // Always returns true; this command only shows the tooltip left by the last test.
        ShowTooltip(actor, item);
        return true;
    }
}
