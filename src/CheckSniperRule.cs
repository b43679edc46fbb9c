/*
 * Lets a side answer a pending sniper check event. Test gathers that side's eligible infantry at
 * the event's location and builds a DRM from them, and Command_CheckSniper rolls two dice with it.
 * A final total of 2 or less kills the enemy sniper, 3 pins it, and anything higher has no effect.
 * Every participant then becomes TI and goes through concealment loss and reveal checks before the
 * event is freed. IsAnyEventBlocking keeps this rule usable while that same event is the blocking
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckSniperRule : AbstractPhaseRule {

    /// <summary>
    /// Supplies the location, both sides and the previous actor used by Test and
    /// Command_CheckSniper.
    /// </summary>
    WW2TSniperCheckEvent sniperCheckEvent;
    DRM drm;
    /// <summary>
    /// Infantry that passed the eligibility checks in the last Test; Command_CheckSniper turns all
    /// of them TI.
    /// </summary>
    List<Infantry> infantries;

    public CheckSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
        priority = 160;
        sniperCheckEvent = (WW2TSniperCheckEvent)ww2tEvent_;
    }
    
    override public bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", new object[] { "Check Sniper" });
            tooltip = "Check Sniper and become TI with DRM " + drm.result;
        } else {
            vM.Display("DisableButton", new object[] { "Check Sniper" });
        }
        return result;
    }

    override public bool Test(string actor) {
        canDo = base.Test(actor);
        if (canDo) {
            drm = new DRM();
            // Leadership DRM chosen among eligible leaders; 0 means none was taken.
            int leTotal = 0;

            infantries = new List<Infantry>();
            List<Unit> units = sniperCheckEvent.location.GetUnits(sniperCheckEvent.bySide);
            foreach (Unit unit in units) {
                if (unit.Is(typeof(Infantry))) {
                    Infantry infantry = (Infantry)unit;
                    // Only infantry free of TI and pin, in good order, and that has neither moved
                    // nor fired may take part.
                    if (!infantry.isTemporarilyImmobilized &&
                        !infantry.isPinned &&
                        infantry.IsInGoodOrder() &&
                        !infantry.hasMoved &&
                        !infantry.hasFired) {
                        if (unit.Is(typeof(Leader))) {
                            Leader leader = (Leader)unit;
                            // take highest LEx1 or else lowest
                            if (leTotal == 0 && leader.GetLeadershipDRM() > 0) {
                                leTotal = leader.GetLeadershipDRM();
                            } else {
                                leTotal = Mathf.Min(leTotal, leader.GetLeadershipDRM());
                            }
                        } else if (unit.Is(typeof(Squad))) {
                            // A squad counts -2 and a half-squad -1, each added as its own
                            // modifier.
                            drm.AddModifier(DRModifier.SNIPER_CHECK_PARTICIPATING_HS_EQUIV(-2f));
                        } else if (unit.Is(typeof(HalfSquad))) {
                            drm.AddModifier(DRModifier.SNIPER_CHECK_PARTICIPATING_HS_EQUIV(-1f));
                        }
                        infantries.Add(infantry);
                    }
                }
            }
            
            // Leadership applies only when at least two infantry take part, and it is set rather
            // than added.
            if (leTotal != 0 && infantries.Count > 1) {
                drm.SetModifier(DRModifier.LEADERSHIP(leTotal));
            }
        }
        return canDo;
    }

    public override bool IsAnyEventBlocking() {
        // Returns false only when the blocking event is this rule's own sniper check, so the rule
        // is not held up by the event it resolves.
        if (ww2t.scenarioPlayer.GetBlockingEvent() == sniperCheckEvent) {
            return false;
        } else {
            return true;
        }
    }

    public bool Command_CheckSniper(string actor) {
        bool result = Test(actor);
        if (result) {
            DiceRoll diceRoll = ww2t.dice.Roll(2);
            // Example: a roll of 4 with a DRM of -2 gives 2, which kills the sniper.
            int total = diceRoll.sum + (int)drm.result;

            ViewEvent viewEvent = new ViewEvent(sniperCheckEvent.location);
            viewEvent.AddLine();
            viewEvent.AddValue("Sniper Check");
            viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(sniperCheckEvent.bySide));
            viewEvent.AddLine();
            viewEvent.AddValue("OriginalDR " + diceRoll.sum + " DRM " + drm.result + " = ");
            viewEvent.AddValue("" + total, Color.red);
            viewEvent.AddLine();

            if (total <= 2) {
                ww2t.scenario.GetSniper(sniperCheckEvent.againstSide).KillInAction();
                viewEvent.AddValue("Enemy Sniper KIA, SAN -1");
            } else if (total == 3) {
                ww2t.scenario.GetSniper(sniperCheckEvent.againstSide).Pin();
                viewEvent.AddValue("Enemy Sniper pinned for remainder of Player Turn");
            } else {
                viewEvent.AddValue("No result");
            }
            viewEvent.AddLine();
            viewEvent.AddValue("All participating Infantry become TI");
            foreach (Infantry infantry in infantries) {
                infantry.TI();
                infantry.Refresh();
            }

            vM.Display("ShowEvent", new object[]{ viewEvent });
            // must check for revealing conditions
            ConcealmentCheck cc = new ConcealmentCheck(ww2t);
            // Copies the participants into a Unit list for the concealment checks.
            List<Unit> lsUnits = new List<Unit>(infantries.ToArray());
            cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(lsUnits, true, false);
            // The reveal is requested on behalf of the side that acted before the event.
            cc.RequestRevealEvent(lsUnits, sniperCheckEvent.previousActor, ww2t.scenario.GetOtherSide(actor));

            // The event is freed only after all effects have been applied.
            sniperCheckEvent.Free();
        } else {
            Log();
        }

        return result;
    }

    public bool Command_AskCanCheckSniper(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }

}
