/*
 * Lets the actor break their own unbroken infantry on purpose. Test requires a nonempty selection
 * of the actor's units, all on board, infantry and unbroken. The first failing unit stops the scan
 * and sets the tooltip. Command_VoluntaryBreak runs Test again, breaks every unit it collected,
 * then refreshes the phase buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VoluntaryBreakRule : AbstractPhaseRule
{
	private List<Infantry> voluntaryBreakingInfantry;
	
	public VoluntaryBreakRule (Phase phase_) : base (phase_) 
	{
		priority = 120;
	}
	
	public override void IsInitialized ()
	{
		base.IsInitialized ();
	}
	
	public override bool Test_UI(string actor) 
	{
		bool result = Test(actor);
		if (result)
		{
			vM.Display ("EnableButton", new object[] { "Break" });
			tooltip = "Voluntary break Unit to allow for Rout";
		} 
		else
		{
			vM.Display ("DisableButton", new object[] { "Break" });
		}
		return result;
	}
	
	public override bool Test(string actor) 
	{
		canDo = base.Test (actor);
		
		if (canDo)
		{
			if (ww2t.selection.GetUnits(actor, actor).Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT_TO_BREAK;
				canDo = false;
			}
		}
		
		if (canDo)
		{

			// The list is rebuilt on every Test, so the command always breaks the units from its
			// own fresh Test.
			voluntaryBreakingInfantry = new List<Infantry>();
			foreach ( Unit unit in ww2t.selection.GetUnits(actor, actor))
			{
				if (unit.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}
				else if (unit.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry)unit;
					if (inf.isBroken)
					{
						tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS;
						canDo = false;
						break;
					}
					else
					{
						voluntaryBreakingInfantry.Add(inf);
					}
				}
				else
				{
					// Any unit that is not infantry is refused with the same tooltip as a broken
					// unit.
					tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS;
					canDo = false;
					break;
				}
			}
		}
		
		return canDo;
	}
	
	public bool Command_VoluntaryBreak (string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			foreach (Infantry inf in voluntaryBreakingInfantry)
			{
				// Break runs on every collected unit, and the list only holds infantry that Test
				// found unbroken.
				inf.Break();	
			}
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log();
		}
		
		return result;
	}
	
	public bool Command_AskCanVoluntaryBreak (string actor, string item)
	{
        ShowTooltip(actor, item);
        return true;
	}
}
