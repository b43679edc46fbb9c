/*
 * Lets the player turn the covered arc of the support weapon tied to a pending set-covered-arc
 * event. Test passes only when that exact SW is among the actor's selected support weapons.
 * Command_TurnCA then turns its arc in the given direction and refreshes the phase buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnCARule : AbstractPhaseRule
{
	private WW2TSetSWCoveredArcEvent setSWCAEvent;

	public TurnCARule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) 
	{ 
		priority = 160;
		// The cast throws InvalidCastException unless the event is a WW2TSetSWCoveredArcEvent.
		setSWCAEvent = (WW2TSetSWCoveredArcEvent)ww2tEvent_;
	}
	
	public override bool Test_UI(string actor) 
	{
		bool result = Test(actor);
		if (result)
		{
			vM.Display ("EnableButton", new object[] { "Turn CA ->" });
			vM.Display ("EnableButton", new object[] { "Turn CA <-" });
			tooltip = "Turn CA";
		} 
		else
		{
			vM.Display ("DisableButton", new object[] { "Turn CA ->" });
			vM.Display ("DisableButton", new object[] { "Turn CA <-" });
		}
		return result;
	}
	
	public override bool Test(string actor) 
	{
		canDo = base.Test (actor);

		SupportWeapon sw = null;
		
		if (canDo)
		{
			foreach (SupportWeapon supportWeapon in ww2t.selection.GetSupportWeapons(actor, actor))
			{
				if (supportWeapon == setSWCAEvent.sw)
				{
					sw = setSWCAEvent.sw;
					break;
				}
			}

			if (sw == null)
			{
				tooltip = Tooltip.TOOLTIP_CA_SELECT;
				canDo = false;
			}
		}
		
		return canDo;
	}

	/// <summary>
	/// This rule's own event counts as not blocking, so the rule stays usable while that event is
	/// the blocking one. Any other blocking event makes this return true.
	/// </summary>
	public override bool IsAnyEventBlocking() 
	{
		if (ww2t.scenarioPlayer.GetBlockingEvent() == setSWCAEvent) 
		{
			return false;
		}

		return true;
	}

	public bool Command_TurnCA (string actor, string direction)
	{
		bool result = Test(actor);
		if (result)
		{
			// The turn is applied to the event's SW, which Test has just confirmed is selected.
			setSWCAEvent.sw.coveredArc.Turn (actor, direction);
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log();
		}
		
		return result;
	}
	
	public bool Command_AskCanTurnCA (string actor, string item)
	{
        ShowTooltip(actor, item);
        return true;
	}
}
