using System;
using System.Collections.Generic;
using UnityEngine;

public class MovementRule : AbstractPhaseRule
{
    public MovementRule(Phase phase_)
        : base(phase_)
    {
        priority = 150;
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
            vM.Display("EnableButton", new object[] { "Move" });
            tooltip = "Move Infantry";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Move" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
            canDo = false;
        }
        return canDo;
    }

    public bool Command_Move(string actor)
    {
        throw new NotImplementedException("issue 10");
    }

    public bool Command_AskCanMove(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }

    public static void ShowDummyStackRemovedEvent(WW2T ww2t, string side, Location location)
    {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Dummy stack removed", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(side), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Loc #" + location.id, Color.black);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    public static void ShowEnteredEnemyOccupiedLocationEvent(WW2T ww2t, string actor, Location originLocation, Location targetLocation)
    {
        ViewEvent viewEvent = new ViewEvent(targetLocation);
        viewEvent.AddLine();
        viewEvent.AddValue("Entered enemy occupied Location", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("From Loc #" + originLocation.id + " to Loc #" + targetLocation.id, Color.black);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    public static void ShowForcedBackEvent(WW2T ww2t, string actor, Location location, List<Unit> units)
    {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Forced back", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Loc #" + location.id, Color.black);
        viewEvent.AddLine();
        viewEvent.AddValue("Units");
        foreach (Unit unit in units)
        {
            viewEvent.AddValue(" #" + unit.id);
        }
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    public static void ShowMovedOffboardEvent(WW2T ww2t, string actor, Location originLocation, Location targetLocation)
    {
        ViewEvent viewEvent = new ViewEvent(originLocation);
        viewEvent.AddLine();
        viewEvent.AddValue("Moved offboard", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("From Loc #" + originLocation.id + " to Loc #" + targetLocation.id, Color.black);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }
}
