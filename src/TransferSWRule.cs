/*
 * Moves one support weapon between two infantry units in the same location. Test scans the actor's
 * selection: every selected infantry must be on board, in good order, unpinned, and share one
 * location. A selected SW counts only if a selected infantry holds it. Test passes with exactly
 * two infantry and one such SW, filling the lists that Command_TransferSW uses to hand each SW to
 * the selected unit that does not already hold it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TransferSWRule : AbstractPhaseRule
{
	
	private List<SupportWeapon> transferedSWs;
	private List<Infantry> transferingInfantries;

	public TransferSWRule(Phase phase_) : base (phase_) 
	{
		priority = 180;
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
			vM.Display ("EnableButton", new object[] { "Transfer\nSupport Weapon" });
			tooltip = "Transfer SW between the units";
		} 
		else
		{
			vM.Display ("DisableButton", new object[] { "Transfer\nSupport Weapon" });
		}
		return result;
	}
	
	public override bool Test(string actor) 
	{
		canDo = base.Test (actor);
		
		if (canDo)
		{
			if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_TRANSFER_SW_SELECT;
				canDo = false;
			}
		}
		
		if (canDo)
		{
			List<PlayerCounter> pcs = ww2t.selection.GetPlayerCounters(actor, actor);
			transferedSWs = new List<SupportWeapon>();
			transferingInfantries = new List<Infantry>();
			Location location = null;

			// Non-infantry counters are only checked for being offboard. SWs are collected through
			// their holders, so a selected SW held by an unselected unit is not counted.
			foreach ( PlayerCounter pc in pcs)
			{
				if (pc.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}
				else if (pc.Is(typeof(Infantry)))
				{
					Infantry inf = (Infantry)pc;
					if (!inf.IsInGoodOrder() || inf.isPinned)
					{
						tooltip = Tooltip.TOOLTIP_TRANSFER_SW_GOOD_ORDER;
						canDo = false;
						break;
					}
					transferingInfantries.Add(inf);
					if (location == null)
					{
						location = inf.location;
					}
					else if (location != inf.location)
					{
						tooltip = Tooltip.TOOLTIP_TRANSFER_SW_SAME_LOCATION;
						canDo = false;
						break;
					}
					foreach (SupportWeapon sw in inf.supportWeapons)
					{
						if (pcs.Contains(sw))
						{
							transferedSWs.Add(sw);
						}
					}
				}
			}
			
			if (canDo)
			{
				// Example: two squads plus the MG of one gives 2 and 1, which passes. If both
				// squads' SWs are selected, there are 2 SWs and the check fails.
				if (transferingInfantries.Count != 2 || transferedSWs.Count != 1)
				{
					tooltip = Tooltip.TOOLTIP_TRANSFER_SW_TWO_UNITS;
					canDo = false;
				}
			}
		}
		
		return canDo;
	}
	
	public bool Command_TransferSW (string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			foreach (SupportWeapon sw in transferedSWs)
			{
				// The SW goes to the first listed unit that does not hold it. Example: an SW held
				// by A with the list [A, B] skips A and goes to B.
				foreach (Infantry inf in transferingInfantries)
				{
					if (!inf.supportWeapons.Contains(sw))
					{
						sw.TransferFromInfantryToInfantry(inf);
						break;
					}
				}
			}
			vM.Log ("SW has been transfered");
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log();
		}
		
		return result;
	}

    public bool Command_AskCanTransferSW(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true; 
    }
}
