/*
 * Ends the scenario order-of-battle inspection and moves setup on to the next step. It is active
 * only while its own inspection event is the scenario player's blocking event. The side that sets
 * up first ends its inspection, and the other side then gets an inspection event. When the second
 * side finishes, every unit is hidden and has its MF reset, and the turn passes to the other side
 * with a setup-units event.
 */
using UnityEngine;

public class EndInspectionRule : AbstractPhaseRule
{
	/// <summary>
	/// Cast in the constructor, so the event passed in must be a WW2TInspectScenarioOBEvent or
	/// construction throws InvalidCastException.
	/// </summary>
	private WW2TInspectScenarioOBEvent inspectScenarioEvent;
	
	public EndInspectionRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		priority = 160;
		inspectScenarioEvent = (WW2TInspectScenarioOBEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			vM.Display("EnableButton", "End Inspection");
			tooltip = "End Inspection";
		}
		else
		{
			vM.Display("DisableButton", "End Inspection");
		}
		return result;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);

		return canDo;
	}
	
	/// <summary>
	/// Returns false only when the current blocking event is this rule's own inspection event, so
	/// other blocking events keep the rule blocked.
	/// </summary>
	public override bool IsAnyEventBlocking()
	{
		if (ww2t.scenarioPlayer.GetBlockingEvent() == inspectScenarioEvent)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public bool Command_EndInspection(string actor)
	{
		bool result = Test(actor);

		if (result)
		{
			// The event is placed at hex (0, 0) because no single unit location applies.
			ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
			viewEvent.AddLine();
			viewEvent.AddValue("Inspection finished");
			viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(inspectScenarioEvent.bySide));
			viewEvent.AddLine();
			vM.Display("ShowEvent", viewEvent);
			
			inspectScenarioEvent.Free();
			
			// The first setup side's inspection hands the actor to the other side for their own
			// inspection. Only the second inspection leads into unit setup.
			if (actor == ww2t.scenario.setupFirst)
			{
				ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
				ww2t.scenario.QueueEvent(new WW2TInspectScenarioOBEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
			}
			else
			{
				foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker))
				{
					unit.Hide();
					MovementPhase.ResetUnitMF(unit);
					unit.Refresh();
				}
				foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender))
				{
					unit.Hide();
					MovementPhase.ResetUnitMF(unit);
					unit.Refresh();
				}

				ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
				ww2t.scenario.QueueEvent(new WW2TSetupUnitsEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
			}
			
			// Refreshes the current phase so it picks up the new actor and the queued event.
			ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
		}
		else
		{
			Log();
		}

		return result;
	}
	
	public bool Command_AskCanEndInspection(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
