/*
 * Gives an Exit Play toolbar button that closes the scenario player. It is allowed only in
 * Scenario or ScenarioPlayer mode. It is not tied to a phase, so it logs failures itself and shows
 * its tooltip on the toolbar.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitPlayRule : AbstractRule
{
	public ExitPlayRule()
	{
		priority = 160;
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
			vM.Display("EnableButton", "Exit Play");
			tooltip = "Exit Play";
		}
		else
		{
			vM.Display("DisableButton", "Exit Play");
		}
		return result;
	}
	
	public override bool Test(string actor)
	{
		// Starts from true instead of a base-class result, so the mode check is the only
		// condition.
		canDo = true;

		if (ww2t.ww2tmode != WW2TMode.Scenario && ww2t.ww2tmode != WW2TMode.ScenarioPlayer)
		{
			tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
			canDo = false;
		}
		
		return canDo;
	}

	public bool Command_ExitPlay(string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			vM.Log("Exiting Player...");
			vM.closeCombatInspector.SetActive(false);
			ww2t.CloseScenarioPlayer();
		}
		else
		{
			// The failure reason is the tooltip set by Test.
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}

		return result;
	}
	
	public bool Command_AskCanExitPlay(string actor, string item)
	{
		vM.Display("ShowToolBarTooltip", tooltip, item);
		return true;
	}
}
