/*
 * Commits one side's unit setup and hands setup to the other side. After the first side commits,
 * its onboard units are unhidden, and any not concealed are flagged isConcealedDuringSetup. After
 * the second side commits, both sides' onboard units are concealed when no unit has line of sight
 * to them or no enemy is within 16 hexes, and offboard units are concealed. A sniper setup event
 * is then queued. CommitSniperPlacementRule later clears the isConcealedDuringSetup flag.
 */
using UnityEngine;

public class CommitSetupRule : AbstractPhaseRule
{

    private WW2TSetupUnitsEvent setupUnitsEvent;

    public CommitSetupRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            vM.Display("EnableButton", "Commit Setup");
            tooltip = "Commit setup";
        }
        else
        {
            vM.Display("DisableButton", "Commit Setup");
        }
        return tested;
    }
    
    public override bool Test(string actor)
    {
        // Adds no check beyond the base rule's.
        canDo = base.Test(actor);
        if (canDo)
        {
            
        }
        return canDo;
    }

    /// <summary>
    /// The rule is usable only while its own setup event is the blocking event.
    /// </summary>
    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) return false;
        return true;
    }

    public bool Command_CommitSetup(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {

            // The announcement is anchored at the location of hex (0, 0).
            ViewEvent vE = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
            vE.AddLine();
            vE.AddValue("Setup committed by ");
            vE.AddValue("by " + ww2t.scenario.GetNationalityBySide(setupUnitsEvent.bySide));
            vE.AddLine();
            vM.Display("ShowEvent", vE);

            // The event is freed before the next setup or sniper event is queued.
            setupUnitsEvent.Free();

            // The first side only unhides its units. The second side's commit is the point where
            // concealment is decided for both sides.
            if (actor == ww2t.scenario.setupFirst)
            {
                foreach (Unit u in ww2t.scenario.GetUnits(actor))
                {
                    if (u.IsOnboard())
                    {
                        u.Unhide();
                        if (!u.IsConcealed())
                        {
                            // The flag marks units that are visible in play but still hidden from
                            // the other side during setup, until the sniper placement commit.
                            u.isConcealedDuringSetup = true;
                        }
                        u.Refresh();
                    }
                }

                // now setup the remaining stuff
                ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
                ww2t.scenario.QueueEvent(new WW2TSetupUnitsEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
            }
            else
            {
                foreach (Unit u in ww2t.scenario.GetUnits(ww2t.scenario.GetOtherSide(actor)))
                {
                    // These are the first side's units, tested against the second side's units now
                    // on the map.
                    if (u.IsOnboard() && !u.isConcealed)
                    {
                        // only place a minus one if on a board and not concealed
                        bool placeAMinusCounter = ww2t.scenario.GetListOfUnitsInLOSOf(u).Count == 0 ? true : false; // no unitsLOS
                        if (placeAMinusCounter == false)
                        {
                            // DistanceFrom below 17 means 16 hexes or less. For example, a unit
                            // seen only by enemies 20 hexes away is concealed.
                            bool enemiesWithin17Hexes = false;
                            foreach (Unit uSide in ww2t.scenario.GetUnits(actor))
                            {
                                if (uSide.location.hex.DistanceFrom(u.location.hex) < 17)
                                {
                                    enemiesWithin17Hexes = true;
                                    break;
                                }
                            }
                            if (!enemiesWithin17Hexes)
                            {
                                placeAMinusCounter = true;
                            }
                        }
                        if (placeAMinusCounter)
                        {
                            u.Conceal();
                            // A unit concealed here no longer needs the setup flag.
                            u.isConcealedDuringSetup = false;
                        }
                        u.Refresh();
                    }
                    else if (u.IsOffboard())
                    {
                        u.Unhide();
                        u.Conceal();
                        u.Refresh();
                    }
                }

                // The actor's own units get the same test against the first side's units. Those
                // that stay visible are flagged until sniper placement.
                foreach (Unit u in ww2t.scenario.GetUnits(actor))
                {
                    if (u.IsOnboard())
                    {
                        u.Unhide();
                        if (!u.IsConcealed())
                        {
                            bool placeAMinusCounter = ww2t.scenario.GetListOfUnitsInLOSOf(u).Count == 0 ? true : false; // no unitsLOS
                            if (placeAMinusCounter == false)
                            {
                                bool enemiesWithin17Hexes = false;
                                foreach (Unit uSide in ww2t.scenario.GetUnits(ww2t.scenario.GetOtherSide(actor)))
                                {
                                    if (uSide.location.hex.DistanceFrom(u.location.hex) < 17)
                                    {
                                        enemiesWithin17Hexes = true;
                                        break;
                                    }
                                }
                                if (!enemiesWithin17Hexes)
                                {
                                    placeAMinusCounter = true;
                                }
                            }

                            if (placeAMinusCounter)
                            {
                                u.Conceal();
                            }
                            else
                            {
                                u.isConcealedDuringSetup = true;
                            }
                        }
                        u.Refresh();
                    }
                    else if (u.IsOffboard()) // should not be there, due to setup order
                    {
                        u.Unhide();
                        u.Conceal();
                        u.Refresh();
                    }
                }

                // now setup the remaining stuff
                ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
                // Setup ends with sniper placement for the side now acting.
                ww2t.scenario.QueueEvent(new WW2TSetupSniperEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
            }

            // The phase is refreshed so its rules re-test against the new actor and event.
            ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
        } else {
            Log();
        }
        return tested;
    }

    public bool Command_AskCanCommitSetup(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
