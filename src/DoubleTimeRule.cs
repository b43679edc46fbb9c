/*
 * Lets the attacker declare Double Time for the selected units during the Movement phase. Each
 * unit gets extra MF and is then Exhausted. Test checks the actor and every selected unit, and on
 * a pass it caches them in units. Command_DoubleTime calls Test again so it works on the current
 * selection, then applies the bonus and logs one event for all units. On failure the tooltip holds
 * the reason, and ShowTooltip shows it.
 */
using System.Collections.Generic;
using UnityEngine;

/* ##### RULE-30.3.3-Declare-Double-Time ##### */

public class DoubleTimeRule : AbstractPhaseRule
{
	/// <summary>
	/// Filled only by a passing Test, and then read by Command_DoubleTime straight after its own
	/// Test call.
	/// </summary>
	List<Unit> units;
	
	public DoubleTimeRule(Phase phase_) : base(phase_)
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
			vM.Display("EnableButton", "Declare\nDouble Time");
			tooltip = "Extend MF with Declare Run, Units become Exhausted";
		}
		else
		{
			vM.Display("DisableButton", "Declare\nDouble Time");
		}
		return result;
	}
	
	/// <summary>
	/// The checks run in order, and the first one that fails sets the tooltip. The loop stops at
	/// the first unit that fails, so any later units in the selection are never checked.
	/// </summary>
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		
		if (actor != ww2t.scenario.attacker)
		{
			tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_PLAYER;
			canDo = false;
		}
		
		// This empty-selection check is why Command_DoubleTime can read units[0] without a bounds
		// check.
		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_SELECTION;
			canDo = false;
		}
		
		if (canDo)
		{
			units = ww2t.selection.GetUnits(actor, actor);

			foreach (Unit unit in units)
			{
				if (unit.IsOffboard() && !unit.IsSetupTurn())
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}

				if (unit.wasExhausted)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_WAS_EXHAUSTED;
					canDo = false;
					break;
				}
				
				if (unit.hasMoveEnded)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
					canDo = false;
					break;
				}

				if (unit.isExhausted)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_EXHAUSTED;
					canDo = false;
					break;
				}

				if (unit.isAssaulting)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_ASSAULTING;
					canDo = false;
					break;
				}

				if (unit.hasPrepFired)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
					canDo = false;
					break;
				}

				if (unit.isBoundingFire)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
					canDo = false;
					break;
				}

				// Only Infantry must be in Good Order, and only SMCs can fail for being wounded;
				// other unit types skip both checks.
				if (unit.Is(typeof(Infantry)))
				{
					Infantry infantry = (Infantry)unit;

					// ##### RULE-5.3.2.1-5.3.2.2.1-Unpinned-Good-Order-Required ##### //
					if (!infantry.IsInGoodOrder())
					{
						tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_GOOD_ORDER;
						canDo = false;
						break;
					}
					
					if (infantry.Is(typeof(SMC)))
					{
						SMC smc = (SMC)infantry;
						if (smc.isWounded)
						{
							tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_WOUNDED;
							canDo = false;
							break;
						}
					}
				}
			}
		}

		return canDo;
	}

	public bool Command_DoubleTime(string actor)
	{
		bool result = Test(actor);

		if (result)
		{
			// The event is anchored at the first selected unit's location.
			ViewEvent viewEvent = new ViewEvent(units[0].location);
			viewEvent.AddLine();
			viewEvent.AddValue("Double Time");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			string units_strings = string.Empty;
			foreach (Unit unit in units)
			{
				units_strings += "#" + unit.id + " ";

				// ##### RULE-10.2.6.1-Run-MF-Double-Effect ##### //
				if (unit.mfSpent > 0)
				{
					// A unit that has already spent MF gets +1, and one that hasn't moved gets +2.
					// For example, 4 MF with 0 spent becomes 6, while 4 MF with 1 spent becomes 5.
					unit.mf++;
					vM.Log("Double Time granted to Unit " + unit.id + ", MF +1");
				}
				else
				{
					unit.mf += 2;
					vM.Log("Double Time granted to Unit " + unit.id + ", MF +2");
				}
				
				// Every unit is Exhausted, so a second Test on it fails with the Exhausted
				// tooltip. Refresh follows so the change is redrawn.
				unit.Exhaust();
				unit.Refresh();
			}

			viewEvent.AddValue("Units " + units_strings);

			ww2t.game.vM.Display("ShowEvent", viewEvent);

			// Rerunning the phase's UI test updates the buttons for the new unit states.
			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return result;
	}
	
	public bool Command_AskCanDoubleTime(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
