/*
 * Commits each side's sniper placement in turn. A side whose sniper exists but is not yet placed
 * cannot commit, while a side with no sniper passes. After the first side, the other side gets a
 * sniper event. After the second side, units of both sides flagged during setup become visible
 * again.
 */
using UnityEngine;

public class CommitSniperPlacementRule : AbstractPhaseRule
{

    private WW2TSetupSniperEvent setupSniperEvent;

    public CommitSniperPlacementRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        setupSniperEvent = (WW2TSetupSniperEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            vM.Display("EnableButton", "Commit Sniper");
            tooltip = "Commit Sniper placement";
        }
        else
        {
            vM.Display("DisableButton", "Commit Sniper");
        }
        return tested;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo)
        {
            // GetSniper may return null, and a null sniper does not block the commit.
            Sniper sniper = ww2t.scenario.GetSniper(actor);
            if (sniper != null && !sniper.isPlaced)
            {
                tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_MUST_PLACE;
                canDo = false;
            }
        }
        return canDo;
    }

    /// <summary>
    /// The rule is usable only while its own sniper event is the blocking event.
    /// </summary>
    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == setupSniperEvent) return false;
        return true;
    }

    public bool Command_CommitSniperPlacement(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            // Target hexes are cleared before the event is freed, through the place-sniper rule
            // held by the event.
            setupSniperEvent.placeSniperRule.ClearTargetHexes(actor);

            ViewEvent vE = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
            vE.AddLine();
            vE.AddValue("Sniper placement committed by ");
            vE.AddValue(ww2t.scenario.GetNationalityBySide(setupSniperEvent.bySide));
            vE.AddLine();
            vM.Display("ShowEvent", vE);

            setupSniperEvent.Free();

            // This compares against the scenario's current actor, not the actor argument.
            if (ww2t.scenario.actor == ww2t.scenario.setupFirst)
            {
                ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
                ww2t.scenario.QueueEvent(new WW2TSetupSniperEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
            }
            else
            {
                // The actor is switched here too, so play after setup starts with the other side.
                ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);

                UnConcealUnitsThatWereConcealedDuringSetup(Scenario.SCENARIO_ATTACKER);
                UnConcealUnitsThatWereConcealedDuringSetup(Scenario.SCENARIO_DEFENDER);
            }
            ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
        }
        else
        {
            Log();
        }
        return tested;
    }
    
    public bool Command_AskCanCommitSniperPlacement(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }

    /// <summary>
    /// Clears the setup flag on each onboard unit of the side and refreshes it, so the unit is no
    /// longer hidden from inspection. Concealment itself is left as it is.
    /// </summary>
    private void UnConcealUnitsThatWereConcealedDuringSetup(string side)
    {
        foreach (Unit u in ww2t.scenario.GetUnits(side))
        {
            if (u.IsOnboard() && u.isConcealedDuringSetup)
            {
                u.isConcealedDuringSetup = false;
                vM.Log("Unit # " + u.id + " was concealed to prevent inspection during setup and becomes visible now");
                u.Refresh();
            }
        }
    }
}
