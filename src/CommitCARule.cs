/*
 * Lets a side confirm a support weapon's covered arc while the set-arc event it was built for is
 * the blocking event. Test requires the arc to be valid, and Command_CommitCA announces the arc at
 * the weapon's location and frees the event.
 */
using UnityEngine;

public class CommitCARule : AbstractPhaseRule
{

    private WW2TSetSWCoveredArcEvent setSWCAEvent;

    public CommitCARule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        // The cast fails unless the event is a WW2TSetSWCoveredArcEvent.
        setSWCAEvent = (WW2TSetSWCoveredArcEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            vM.Display("EnableButton", "Commit CA");
            tooltip = "Commit CA";
        }
        else
        {
            vM.Display("DisableButton", "Commit CA");
        }
        return tested;
    }
    
    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        // An invalid arc blocks the commit until the arc is adjusted.
        if (canDo && !setSWCAEvent.sw.coveredArc.isValid)
        {
            tooltip = Tooltip.TOOLTIP_CA_NOT_VALID;
            canDo = false;
        }
        return canDo;
    }

    /// <summary>
    /// Reports no blocking only when the scenario's blocking event is this rule's own event, so any
    /// other blocking event disables the rule.
    /// </summary>
    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == setSWCAEvent) return false;
        return true;
    }

    public bool Command_CommitCA(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {

            ViewEvent vE = new ViewEvent(setSWCAEvent.sw.location);
            vE.AddLine();
            vE.AddValue("Covered Arc Set");
            vE.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            vE.AddLine();
            vE.AddValue("Support Weapon # " + setSWCAEvent.sw.id + " in Loc #" + setSWCAEvent.sw.location.id);
            ww2t.game.vM.Display("ShowEvent", vE);

            // Freeing the event ends its blocking state for this arc.
            setSWCAEvent.Free();
        } else {
            Log();
        }
        return tested;
    }

    public bool Command_AskCanCommitCA(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
