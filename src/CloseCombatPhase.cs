    /*
     * Runs the close combat phase: it builds the close combat attacks, resolves ambush rolls,
     * queues the blocking events players must answer, and clears per-unit state before moving on.
     * StartPhase makes the attacker the actor, resets the scenario's attacks and calls
     * SetupCloseCombatAttacks. That method groups every attacker unit sharing a location with
     * defender units, rolls ambush where the location qualifies, and queues events in a fixed
     * order. TestCanEndPhase and EndPhaseCommand let each side end the phase separately. Once both
     * have ended it, EndPhase clears combat flags, may re-conceal attacker units and hands control
     * to the scenario player's next phase.
     */
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using UnityEngine;

    public class CloseCombatPhase : AbstractPhase
    {
        /// <summary>
        /// Records whether a withdraw-from-ambush event was queued during setup; when it was, the
        /// SMC assignment and attack declaration events are not queued there.
        /// </summary>
        private bool isCCEventTriggered;

        public CloseCombatPhase() : base()
        {
            this.priority = 100;
        }

        public override void IsInitialized()
        {
            base.IsInitialized();
        }

        public override void StartPhase()
        {
            ww2t.scenario.actor = ww2t.scenario.attacker;
            ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
            // The attacks are reset before setup because SetupCloseCombatAttacks adds units to
            // whatever attack GetCloseCombatAttack returns for each location.
            ww2t.scenario.ResetCloseCombatAttacks();
            SetupCloseCombatAttacks();
            vM.Log("Close Combat Phase started");
        }

        public override void EndPhase()
        {
            // Each flag is cleared only if set, and hasChanged limits Refresh calls to counters
            // whose state actually changed.
            ww2t.scenario.ResetCloseCombatAttacks();
            foreach (Counter c in ww2t.scenario.counters)
            {
                if (c.Is(typeof(Unit)))
                {
                    bool hasChanged = false;
                    Unit u = (Unit)c;
                    if (u.isPinned)
                    {
                        u.isPinned = false;
                        hasChanged = true;
                    }
                    if (u.Is(typeof(Infantry)))
                    {
                        Infantry i = (Infantry)u;
                        if (i.supportWeaponsUsed.Count > 0)
                        {
                            i.supportWeaponsUsed.Clear();
                            hasChanged = true;
                        }
                        if (i.hasLostInherentFirepower)
                        {
                            i.hasLostInherentFirepower = false;
                            hasChanged = true;
                        }
                        if (i.isTemporarilyImmobilized)
                        {
                            i.isTemporarilyImmobilized = false;
                            hasChanged = true;
                        }
                    }
                    if (u.hasFired)
                    {
                        u.hasFired = false;
                        hasChanged = true;
                    }
                    if (u.hasMoved)
                    {
                        u.hasMoved = false;
                        hasChanged = true;
                    }
                    // Only the attacking side's units are checked for regaining concealment, and
                    // only when not already concealed.
                    if (u.owner == ww2t.scenario.attacker)
                    {
                        if (!u.IsConcealed() && ww2t.scenarioPlayer.concealmentLossGain.GainsConcealment(u))
                        {
                            u.Conceal();
                            hasChanged = true;
                        }
                    }
                    if (hasChanged)
                        u.Refresh();
                }
                else if (c.Is(typeof(Sniper)))
                {
                    Sniper s = (Sniper)c;
                    if (s.isPinned)
                    {
                        s.isPinned = false;
                        s.Refresh();
                    }
                }
            }
            vM.Log("Close Combat Phase ended");
            vM.closeCombatInspector.SetActive(false);
            ww2t.inspection.Clear();
            ww2t.selection.DeselectAll();
            // NextPhase comes last, after the inspector, inspection and selection have been
            // cleared.
            ww2t.scenarioPlayer.NextPhase();
        }

        /// <summary>
        /// Runs in two passes: first it gathers units into attacks by location, then it works out
        /// ambush status and SMC locks for each attack, and finally it queues the first round of
        /// events.
        /// </summary>
        private void SetupCloseCombatAttacks()
        {
            isCCEventTriggered = false;
            foreach (Unit u in ww2t.scenario.GetUnits(ww2t.scenario.attacker))
            {
                Location loc = u.location;
                List<Unit> defenders = loc.GetUnits(ww2t.scenario.defender);
                // An attacker unit joins an attack only when its location also holds at least one
                // defender unit, and that location's defenders are added along with it.
                if (defenders.Count > 0)
                {
                    CloseCombatAttack cca = ww2t.scenario.GetCloseCombatAttack(loc);
                    cca.AddUnit(u);
                    foreach (Unit defender in defenders)
                    {
                        cca.AddUnit(defender);
                    }
                }
            }
            foreach (CloseCombatAttack cca in ww2t.scenario.closeCombatAttacks)
            {
                DRM ambushDrmAttacker = new DRM();
                // 99 is a marker meaning no leader has contributed yet: GetAmbushDRM takes the
                // minimum of this and a leader's DRM, and DoAmbushDr resets it to 0 if it is still
                // 99.
                ambushDrmAttacker.SetModifier(DRModifier.LEADERSHIP(99.0f));
                // Only Wood or Building terrain makes an attack eligible for ambush; any unit in
                // melee on either side then cancels it.
                if (cca.location.terrain.Is(typeof(Wood)) || cca.location.terrain.Is(typeof(Building)))
                    cca.qualifiesForAmbush = true;
                bool noSMC = true;
                foreach (Unit u in cca.attackerUnits)
                {
                    if (u.Is(typeof(SMC)))
                        noSMC = false;
                    if (cca.qualifiesForAmbush)
                    {
                        // Once a melee unit clears the flag, later units on both sides skip
                        // GetAmbushDRM, which is harmless because no roll will be made.
                        if (u.isInMelee)
                        {
                            cca.qualifiesForAmbush = false;
                        }
                        else
                            GetAmbushDRM(ambushDrmAttacker, u);
                    }
                }
                // A side with no SMC among its units has its SMC assignment locked, so
                // TriggerAssignCCSMCEvents queues no assignment event for that side.
                if (noSMC)
                    cca.attackerSMCLocked = true;
                noSMC = true;
                DRM ambushDrmDefender = new DRM();
                ambushDrmDefender.SetModifier(DRModifier.LEADERSHIP(99.0f));
                foreach (Unit u in cca.defenderUnits)
                {
                    if (u.Is(typeof(SMC)))
                        noSMC = false;
                    if (cca.qualifiesForAmbush)
                    {
                        if (u.isInMelee)
                        {
                            cca.qualifiesForAmbush = false;
                        }
                        else
                            GetAmbushDRM(ambushDrmDefender, u);
                    }
                }
                if (noSMC)
                    cca.defenderSMCLocked = true;
                if (cca.qualifiesForAmbush)
                    DoAmbushDr(cca, ambushDrmAttacker, ambushDrmDefender);
            }
            // Withdraw-from-ambush events take precedence: SMC assignments and attack declarations
            // are queued here only when no withdraw event was queued.
            isCCEventTriggered = TriggerNextWithdrawFromAmbushEvent(ww2t);
            if (!isCCEventTriggered)
            {
                TriggerAssignCCSMCEvents(ww2t);
                TriggerNextDeclareCCAttacksEvent(ww2t);
            }
            Test_UI(ww2t.guiActor);
        }

        /// <summary>
        /// Queues at most one blocking withdraw event, for the first unresolved attack without a
        /// declared withdrawal whose ambush side is the attacker or the defender. Attacks with
        /// neither side holding ambush status are passed over. Returns true if an event was queued.
        /// </summary>
        public static bool TriggerNextWithdrawFromAmbushEvent(WW2T ww2t)
        {
            bool triggered = false;
            foreach (CloseCombatAttack cca in ww2t.scenario.closeCombatAttacks)
            {
                if (!cca.isResolved && !cca.withdrawFromAmbushDeclared)
                {
                    // The event goes to the side holding ambush status, while the actor passed is
                    // the scenario's current actor.
                    if (cca.sideWithAmbushStatus == ww2t.scenario.attacker)
                    {
                        ww2t.scenario.QueueEvent(new WW2TWithdrawFromAmbushEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor,
                            ww2t.scenario.attacker, cca.location));
                        triggered = true;
                        break;
                    }
                    else if (cca.sideWithAmbushStatus == ww2t.scenario.defender)
                    {
                        ww2t.scenario.QueueEvent(new WW2TWithdrawFromAmbushEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor,
                            ww2t.scenario.defender, cca.location));
                        triggered = true;
                        break;
                    }
                }
            }
            return triggered;
        }

        /// <summary>
        /// Queues a single blocking declare event for the attacker as soon as any unresolved attack
        /// has not yet been submitted. The event carries NO_LOCATION_SET instead of a location, so
        /// it is not tied to that attack.
        /// </summary>
        public static void TriggerNextDeclareCCAttacksEvent(WW2T ww2t)
        {
            foreach (CloseCombatAttack cca in ww2t.scenario.closeCombatAttacks)
            {
                if (!cca.isResolved && !cca.isSubmittedByAttacker)
                {
                    ww2t.scenario.QueueEvent(new WW2TDeclareCCAttacksEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor,
                        ww2t.scenario.attacker, WW2TDeclareCCAttacksEvent.NO_LOCATION_SET));
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the other triggers, this queues events for every unresolved attack, one per side
        /// whose SMC assignment is not locked, so a single call can queue up to two events per
        /// attack.
        /// </summary>
        public static void TriggerAssignCCSMCEvents(WW2T ww2t)
        {
            foreach (CloseCombatAttack cca in ww2t.scenario.closeCombatAttacks)
            {
                if (!cca.isResolved)
                {
                    if (!cca.attackerSMCLocked)
                        ww2t.scenario.QueueEvent(new WW2TAssignCCSMCEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor,
                            ww2t.scenario.attacker, cca.location));
                    if (!cca.defenderSMCLocked)
                        ww2t.scenario.QueueEvent(new WW2TAssignCCSMCEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor,
                            ww2t.scenario.defender, cca.location));
                }
            }
        }

        /// <summary>
        /// Lower totals win here: a side gains ambush status only by beating the other by 3 or
        /// more. For example, attacker dr 2 + DRM 0 = 2 against defender dr 5 + DRM 0 = 5 gives 2
        /// &lt;= 5 - 3, so the attacker gains it. With totals 3 and 5 neither test holds, and
        /// sideWithAmbushStatus keeps its earlier value.
        /// </summary>
        private void DoAmbushDr(CloseCombatAttack ccA, DRM ambushDRMAttacker, DRM ambushDRMDefender)
        {
            // Replaces the 99 marker with 0 when no leader set a leadership modifier, so the
            // marker never reaches the roll total.
            if (ambushDRMAttacker.GetModifier(DRModifier.LEADERSHIP_NAME) == 99.0f)
                ambushDRMAttacker.SetModifier(DRModifier.LEADERSHIP(0.0f));
            if (ambushDRMDefender.GetModifier(DRModifier.LEADERSHIP_NAME) == 99.0f)
                ambushDRMDefender.SetModifier(DRModifier.LEADERSHIP(0.0f));
            DiceRoll dr = ww2t.dice.Roll(1);
            int a = dr.sum;
            // The DRM result is truncated to an int before it is added to the single die.
            int aTotal = a + (int)ambushDRMAttacker.result;
            DiceRoll dr2 = ww2t.dice.Roll(1);
            int b = dr2.sum;
            int bTotal = b + (int)ambushDRMDefender.result;
            if (aTotal <= bTotal - 3)
                ccA.sideWithAmbushStatus = ww2t.scenario.attacker;
            else if (bTotal <= aTotal - 3)
                ccA.sideWithAmbushStatus = ww2t.scenario.defender;
            // Odds are recalculated after the ambush status may have changed.
            ccA.CalculateOdds();

            ViewEvent ev = new ViewEvent();
            ev.AddLocation(ccA.location);
            ev.AddLine();
            ev.AddValue("Ambush", Color.red);
            ev.AddLine();
            ev.AddValue(
                "Advance into Woods/Building Loc# " + ccA.locationID, Color.blue);
            ev.AddLine();
            ev.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
            // The sign is written separately from the absolute value, so a result of -2 with a
            // roll of 3 shows as "dr 3 -2 DRM = ".
            ev.AddValue("dr " + a
            + (ambushDRMAttacker.result < 0 ? " -" : " +") + Mathf.Abs(ambushDRMAttacker.result) + " DRM = ",
            Color.black);
            ev.AddValue(aTotal.ToString(), Color.black);
            ev.AddLine();
            ev.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender), Color.blue);
            ev.AddValue("dr " + b
            + (ambushDRMDefender.result < 0 ? " -" : " +") + Mathf.Abs(ambushDRMDefender.result) + " DRM = ",
            Color.black);
            ev.AddValue(bTotal.ToString(), Color.black);
            ev.AddLine();
            ev.AddValue("Qualified for ambush", Color.red);
            // An empty side string is shown as "Nobody"; otherwise the nationality of the side
            // with ambush status is shown.
            ev.AddValue(ccA.sideWithAmbushStatus == string.Empty ? "Nobody" : ww2t.scenario.GetNationalityBySide(ccA.sideWithAmbushStatus), Color.blue);
            ww2t.game.vM.Display("ShowEvent", ev);
        }

        /// <summary>
        /// Adds modifiers to the side's shared DRM, so each unit's penalties accumulate across all
        /// units of that side in one attack.
        /// </summary>
        private void GetAmbushDRM(DRM drm, Unit u)
        {
            if (u.isExhausted)
            {
                drm.AddModifier(DRModifier.CX());
            }
            if (u.Is(typeof(Infantry)))
            {
                Infantry i = (Infantry)u;
                if (i.isBroken)
                {
                    drm.AddModifier(DRModifier.BROKEN(1.0f));
}
                if (i.isPinned)
                {
                    drm.AddModifier(DRModifier.PINNED(1.0f));
                }
                if (i.Is(typeof(Leader)))
                {
                    Leader l = (Leader)i;
                    // Only a good-order, unpinned leader counts, and SetModifier with Mathf.Min
                    // keeps the lowest leadership DRM among the side's leaders instead of adding
                    // them together.
                    if (l.IsInGoodOrder() && !l.isPinned)
                    {
                        drm.SetModifier(DRModifier.LEADERSHIP(Mathf.Min(drm.GetModifier(DRModifier.LEADERSHIP_NAME),
                            l.GetLeadershipDRM())));
                    }
                }
            }
        }

        /// <summary>
        /// The phase's rules are tested only for the local GUI actor; the base test runs for every
        /// actor.
        /// </summary>
        public override void Test_UI(string actor)
        {
            base.Test_UI(actor);
            if (actor == ww2t.guiActor)
            {
                foreach (Rule r in rules)
                {
                    r.Test_UI(actor);
                }
            }
        }

        /// <summary>
        /// Checks three things in order: the base test, that every attack is resolved, and that
        /// this side has not already ended the phase. tooltipEndPhase holds the reason for the
        /// first failure.
        /// </summary>
        public override bool TestCanEndPhase(string actor)
        {
            canEndPhase = base.TestCanEndPhase(actor);
            if (canEndPhase)
            {
                foreach (CloseCombatAttack cca in ww2t.scenario.closeCombatAttacks)
                {
                    if (!cca.isResolved)
                    {
                        this.tooltipEndPhase = Tooltip.TOOLTIP_CLOSE_COMBAT_CLOSE_COMBAT_NOT_RESOLVED;
                        canEndPhase = false;
                        break;
                    }
                }
                if (canEndPhase)
                {
                    if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
                    {
                        this.tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
                        canEndPhase = false;
                    }
                    else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
                    {
                        this.tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
                        canEndPhase = false;
                    }
                }
            }
            return canEndPhase;
        }

        /// <summary>
        /// Each side ends the phase separately, and EndPhase runs only once both flags are set.
        /// When the attacker has ended but the defender has not, play passes to the other player
        /// and the scenario player runs its test again.
        /// </summary>
        public override void EndPhaseCommand(string actor)
        {
            if (this.TestCanEndPhase(actor))
            {
                if (actor == ww2t.scenario.attacker)
                    ww2t.scenario.attackerHasEndedPhase = true;
                else
                    ww2t.scenario.defenderHasEndedPhase = true;
                this.vM.Log("Phase ended for player " + actor);
                vM.Display("DisableButton", "End Phase");
                if (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase)
                {
                    this.EndPhase();
                }
                else
                {
                    if (ww2t.scenario.attackerHasEndedPhase)
                    {
                        ww2t.scenario.PassToOtherPlayer(actor);
                        ww2t.scenarioPlayer.Test();
                    }
                    Test_UI(actor);
                }
            }
            else
            {
                // On refusal, the tooltip text set by TestCanEndPhase is logged as an error.
                this.vM.Log(this.tooltipEndPhase, Game.LOG_TYPE_ERROR);
            }
        }

        public override void Refresh()
        {
            // The close combat menu is enabled for the GUI actor before the base refresh runs.
            this.vM.Display("EnableScenarioCloseCombatMenu", ww2t.guiActor);
            base.Refresh();
        }

    }
