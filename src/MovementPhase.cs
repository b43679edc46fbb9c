    /*
     * Runs the attacker's movement phase and works out preview values for moving stacks.
     * StartPhase resets movement for attacker units, and IsInitialized registers the
     * movement-related rules. GrantMFWouldBeBonuses fills the would-be fields for the current
     * selection, such as road bonus, leader MF and PP bonuses, and PP malus, presumably for
     * display before a move is made. EndPhase removes residual firepower and smoke grenade
     * counters, places demolition charges that were intended to be placed, and clears covered arcs
     * and fire lanes. Only the attacker can end the phase, and not while a bypass is unfinished.
     */
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using UnityEngine;

    public class MovementPhase : AbstractPhase
    {
        public MovementPhase() : base()
        {
            this.priority = 150;
        }

        public override void IsInitialized()
        {
            base.IsInitialized();
            rules.Add(new MovementRule(this));
            rules.Add(new MinimumMovementRule(this));
            rules.Add(new AssaultMovementRule(this));
            rules.Add(new BypassRule(this));
            rules.Add(new DoubleTimeRule(this));
            rules.Add(new RecoverSWRule(this));
            rules.Add(new PlaceDCRule(this));
            rules.Add(new DropSWRule(this));
            rules.Add(new SearchRule(this));
            rules.Add(new PlaceSmokeRule(this));
            rules.Add(new DashRule(this));
            // Each rule is registered with ww2t as well as kept in the phase's rules list that
            // Test_UI walks.
            foreach (Rule r in rules)
            {
                ww2t.Add(r);
            }
        }

        public override void StartPhase()
        {
            ww2t.scenario.actor = ww2t.scenario.attacker;
            // Exhaustion is moved to wasExhausted before ResetMovement. EndPhase later clears it
            // and resets movement again.
            foreach (Unit u in ww2t.scenario.GetUnits(ww2t.scenario.attacker))
            {
                if (u.isExhausted == true)
                {
                    u.wasExhausted = true;
                    u.isExhausted = false;
                }
                u.ResetMovement();
            }
            // Infantry recovery attempts and moving stacks are per-phase records, so they are
            // cleared at the start.
            ww2t.scenario.infantryRecoveryAttempts.Clear();
            ww2t.scenario.ResetMovingStacks();
            ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
            this.vM.Log("Movement Phase started");
        }

        public override void EndPhase()
        {
            // The loop iterates over a copy (ToArray) because RemoveCounter changes the counters
            // collection, and changing a collection while a foreach runs over it throws.
            foreach (Counter c in ww2t.scenario.counters.ToArray())
            {
                if (c.Is(typeof(ResidualFirepower)))
                {
                    ww2t.scenario.RemoveCounter(c);
                }
                else if (c.Is(typeof(SmokeGrenade)))
                {
                    ww2t.scenario.RemoveCounter(c);
                }
                else if (c.Is(typeof(Unit)))
                {
                    Unit u = (Unit)c;
                    if (u.owner == ww2t.scenario.attacker)
                    {
                        bool hasChanged = false;
                        // Only attacker units that spent MF or were exhausted are reset and
                        // refreshed.
                        if (u.mfSpent > 0 || u.wasExhausted)
                        {
                            u.wasExhausted = false;
                            u.ResetMovement();
                            hasChanged = true;
                        }
                        if (hasChanged)
                            u.Refresh();
                    }

                }
                else if (c.Is(typeof(SupportWeapon)))
                {
                    SupportWeapon sw = (SupportWeapon)c;
                    if (c.Is(typeof(DemolitionCharge)))
                    {
                        DemolitionCharge dc = (DemolitionCharge)c;
                        // A charge marked for placement is placed only if it is held and its
                        // holder is neither broken nor pinned. Otherwise the intent is simply
                        // dropped. Placing it moves it to placedLocation and takes it away from
                        // the infantry.
                        if (dc.isIntendedToPlace)
                        {
                            if (dc.isPossessed && !dc.isPossessedByInfantry.isBroken && !dc.isPossessedByInfantry.isPinned)
                            {
                                dc.isIntendedToPlace = false;
                                dc.isOperablyPlaced = true;
                                dc.SetLocation(ww2t.map.GetLocationByID(dc.placedLocation));
                                dc.DropFromInfantry();
                            }
                            else
                            {
                                dc.isIntendedToPlace = false;
                            }
                        }
                    }
                    else
                    {
                        // A covered arc stays only while the weapon is held by pinned infantry; in
                        // every other case it is removed.
                        if (sw.HasCoveredArc())
                        {
                            if (sw.isPossessed)
                            {
                                if (!sw.isPossessedByInfantry.isPinned)
                                {
                                    sw.RemoveSWCoveredArc();
                                }
                            }
                            else
                                sw.RemoveSWCoveredArc();
                        }
                    }
                    // Fire lanes are removed from every support weapon, demolition charges
                    // included.
                    if (sw.hasFireLane)
                    {
                        sw.RemoveFireLane();
                        sw.Refresh();
                    }
                }
            }
            // Moving stacks are reset again so none reaches the next phase.
            ww2t.scenario.ResetMovingStacks();
            vM.Display("ClearLineOfSights");
            this.vM.Log("Movement Phase ended");
            ww2t.scenarioPlayer.NextPhase();
        }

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
        /// Fills would-be fields for the attacker's current selection. It returns without changes
        /// for the defender, an empty selection, or units in different locations. It also returns
        /// early for a stack that mixes new and old units and has spent more than non-movement MF.
        /// </summary>
        public static void GrantMFWouldBeBonuses(WW2T ww2t, string actor)
        {
            if (actor == ww2t.scenario.attacker)
            {
                if (ww2t.selection.GetUnits(actor, actor).Count > 0)
                {
                    List<Unit> units = ww2t.selection.GetUnits(actor, actor);
                    int unledGoodLeader = 0;
                    Location location = null;
                    List<Leader> activeLeaders = new List<Leader>();
                    List<MMC> activeMMCs = new List<MMC>();
                    bool oneLocation = true;
                    bool roadBonusCouldApply = false;
                    foreach (Unit u in units)
                    {
                        // Each unit's road bonus preview starts at 0. Units after a location
                        // mismatch are not reached, because the loop breaks.
                        u.mfRoadBonusWouldBe = 0.0f;
                        if (location == null)
                        {
                            location = u.location;
                        }
                        else
                        {
                            if (location != u.location)
                            {
                                oneLocation = false;
                                break;
                            }
                        }
                        // Recomputed for each unit; the value left after the loop applies to every
                        // unit in the stack. It is true only when the target location is road
                        // terrain and the hexside crossed toward it is a road.
                        roadBonusCouldApply = false;
                        if (ww2t.selection.GetAttackerLocation() != null)
                        {
                            if (ww2t.selection.GetAttackerLocation().terrain.Is(typeof(Road)))
                            {
                                LocationDirection ld = location.GetLocationDirectionTo(ww2t.selection.GetAttackerLocation());
                                HexSide hs = u.hex.GetHexSideByDirection((Direction)ld);
                                if (hs != null && hs.terrain.id == Terrain2D.ID_ROAD)
                                {
                                    roadBonusCouldApply = true;
                                }
                            }
                        }
                        if (u.Is(typeof(Leader)))
                        {
                            Leader l = (Leader)u;
                            // Counts as an active leader only if in good order, not finished
                            // moving and not pinned. Those whose pp is 0 can each give one MMC a
                            // PP bonus.
                            if (l.IsInGoodOrder() && !l.hasMoveEnded && !l.isPinned)
                            {
                                activeLeaders.Add(l);
                                if (l.pp == 0.0f)
                                    unledGoodLeader++;
                            }
                        }
                        else if (u.Is(typeof(MMC)))
                        {
                            MMC m = (MMC)u;
                            m.mfLeaderBonusWouldBe = 0;
                            m.ppLeaderBonusWouldBe = 0;
                            if (m.IsInGoodOrder() && !m.hasMoveEnded && !m.isPinned)
                            {
                                activeMMCs.Add(m);
                            }
                        }
                    }

                    if (oneLocation)
                    {
                        MovingStackQuery query = ww2t.scenario.QueryMovingStack(units);
                        if (query.containsNewUnit
                            && query.containsOldUnit
                            && !query.hasSpentNonMovementMFOnly)
                        {
                            // Don't render again after a previous left or right click
                            return;
                        }
                        // Each active MMC gets road bonus and PP malus previews. When at least one
                        // active leader is present, it also gets a leader MF bonus preview.
                        foreach (MMC m in activeMMCs)
                        {
                            GrantMFWouldBeRoadBonus(m, roadBonusCouldApply);
                            GrantMFWouldBePPMalus(m);
                            if (activeLeaders.Count > 0)
                            {
                                // Shows 2 only if no leader MF bonus is granted and none has been
                                // spent. If a bonus is already granted, it shows that existing
                                // value. If none is granted but some was spent, the preview stays
                                // 0.
                                if (m.mfLeaderBonus == 0)
                                {
                                    if (m.mfLeaderBonusSpent == 0)
                                    {
                                        m.mfLeaderBonusWouldBe = Mathf.Min(2f);
                                        m.Refresh();
                                    }
                                }
                                else
                                {
                                    m.mfLeaderBonusWouldBe = m.mfLeaderBonus;
                                    m.Refresh();
                                }
                                float mmcPPFromMF = m.GetPPMFMalus();
                                // Each unled good leader covers the PP bonus for one MMC that has
                                // PP malus from MF. Example: two such MMCs with one leader whose
                                // pp is 0 means only the first MMC in list order gets a PP bonus
                                // preview.
                                if (mmcPPFromMF > 0 && unledGoodLeader > 0)
                                {
                                    if (m.ppLeaderBonus == 0)
                                    {
                                        if (m.ppLeaderBonusSpent == 0)
                                        {
                                            m.ppLeaderBonusWouldBe = Mathf.Min(1f);
                                            m.Refresh();
                                        }
                                    }
                                    else
                                    {
                                        m.ppLeaderBonusWouldBe = m.ppLeaderBonus;
                                        m.Refresh();
                                    }
                                    unledGoodLeader--;
                                }
                            }
                        }
                        // Leaders receive road bonus and PP malus previews, but no leader bonuses.
                        foreach (Leader l in activeLeaders)
                        {
                            GrantMFWouldBeRoadBonus(l, roadBonusCouldApply);
                            GrantMFWouldBePPMalus(l);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Previews the PP malus from MF only when no malus is set yet and that amount is positive.
        /// Otherwise it previews the current malus, which may be 0. The unit is refreshed either
        /// way.
        /// </summary>
        public static void GrantMFWouldBePPMalus(Infantry infantry)
        {
            float ppFromMF = infantry.GetPPMFMalus();
            if (infantry.ppMalus == 0 && ppFromMF > 0)
            {
                infantry.ppMalusWouldBe = ppFromMF;
                infantry.Refresh();
            }
            else
            {
                infantry.ppMalusWouldBe = infantry.ppMalus;
                infantry.Refresh();
            }
        }

        /// <summary>
        /// Previews a road bonus of 1 when every hexside passed so far was road or offboard, or
        /// when none was passed. An already granted bonus is shown as it is. A bonus that was spent
        /// and not regranted leaves the preview untouched.
        /// </summary>
        public static void GrantMFWouldBeRoadBonus(Unit u, bool roadBonusCouldApply)
        {
            if (roadBonusCouldApply)
            {
                if ((u.HexSidesPassed() > 0 && u.HexSidesPassed() == u.HexSidesPassedOnRoadOrOffboard()) || u.HexSidesPassed() == 0)
                {
                    if (u.mfRoadBonus == 0)
                    {
                        if (u.mfRoadBonusSpent == 0)
                        {
                            u.mfRoadBonusWouldBe = Mathf.Min(1f);
                            u.Refresh();
                        }
                    }
                    else
                    {
                        u.mfRoadBonusWouldBe = u.mfRoadBonus;
                        u.Refresh();
                    }
                }
            }
        }

        public static void ResetUnitMF(Unit u)
        {
            GrantUnitMF(u);
        }

        /// <summary>
        /// Grants full MF only to a unit that is free to move and has not moved yet. Leaders get 6,
        /// or 3 when wounded; MMCs get 4 and dummies get 6. The refresh happens whenever the status
        /// checks pass, even when no MF was set.
        /// </summary>
        public static void GrantUnitMF(Unit u)
        {
            if (!u.hasPrepFired &&
                !u.isBoundingFire &&
                !u.isBroken &&
                !u.isPinned &&
                !u.isTemporarilyImmobilized &&
                !u.isInMelee)
            {
                if (u.Is(typeof(Leader)))
                {
                    Leader l = (Leader)u;
                    if (!l.hasMoveEnded && l.mfSpent == 0)
                    {
                        if (l.isWounded)
                            l.mf = 3;
                        else
                            l.mf = 6;
                    }
                }
                else if (u.Is(typeof(MMC)))
                {
                    MMC m = (MMC)u;
                    if (!m.hasMoveEnded && m.mfSpent == 0)
                    {
                        m.mf = 4;
                    }
                }
                else if (u.Is(typeof(Dummy)))
                {
                    Dummy e = (Dummy)u;
                    if (!e.hasMoveEnded && e.mfSpent == 0)
                    {
                        e.mf = 6;
                    }
                }
                u.Refresh();
            }
        }

        public override bool TestCanEndPhase(string actor)
        {
            canEndPhase = base.TestCanEndPhase(actor);
            if (canEndPhase)
            {
                // The defender cannot end movement, and the attacker can end it only once.
                if (actor == ww2t.scenario.defender)
                {
                    tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
                    canEndPhase = false;
                }
                else if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
                {
                    tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
                    canEndPhase = false;
                }
            }
            if (canEndPhase)
            {
                // An unfinished bypass stack blocks ending, even after the other checks pass.
                if (ww2t.scenario.GetLastUnfinishedBypassStack() != null)
                {
                    tooltipEndPhase = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                    canEndPhase = false;
                }
            }
            return canEndPhase;
        }

        public override void EndPhaseCommand(string actor)
        {
            // A failed check logs the tooltip set by TestCanEndPhase as an error.
            if (this.TestCanEndPhase(actor))
            {
                if (actor == ww2t.scenario.attacker)
                    ww2t.scenario.attackerHasEndedPhase = true;
                else
                    ww2t.scenario.defenderHasEndedPhase = true;
                this.vM.Log("Phase ended for player " + actor);
                vM.Display("DisableButton", "End Phase");
                // The attacker's end alone closes movement.
                if (ww2t.scenario.attackerHasEndedPhase)
                {
                    this.EndPhase();
                }
                else
                {
                    Test_UI(actor);
                }
            }
            else
            {
                this.vM.Log(this.tooltipEndPhase, Game.LOG_TYPE_ERROR);
            }
        }

        public override void Refresh()
        {
            // Enables the movement menu for the GUI actor before the base refresh.
            this.vM.Display("EnableScenarioMovementMenu", ww2t.guiActor);
            base.Refresh();
        }
    }
