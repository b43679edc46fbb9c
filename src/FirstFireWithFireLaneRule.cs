/*
 * Lets the defender declare a Fire Lane for selected machine guns against the stack that last
 * moved into the selected location. Test uses the same stack checks as FirstFireRule, then
 * requires each selected SW to pass the possession, malfunction, pinning, range, slope,
 * not-yet-fired and MG-type checks. Command marks each SW as having declared a fire lane and
 * records it on the stored movement event. FirstFireRule then flags its next attack from these SWs
 * as a fire-lane attack.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstFireWithFireLaneRule : AbstractPhaseRule
{
	/// <summary>
	/// Filled by a passing Test with every selected SW, since any failing SW fails the whole Test.
	/// </summary>
	List<SupportWeapon> sws;
	MovingStack movingStack;
	Location targetLocation;

	public FirstFireWithFireLaneRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		priority = 200;
		// Command_FirstFireWithFireLane casts this to WW2TMFExpenditureInMovementPhaseEvent, so
		// any other event type throws InvalidCastException there.
		ww2tEvent = ww2tEvent_;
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
			vM.Display("EnableButton", "Declare\nFire Lane");
			tooltip = "Declare MGs to set a Fire Lane during next First Fire";
		}
		else
		{
			vM.Display("DisableButton", "Declare\nFire Lane");
		}
		return result;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		
		if (canDo && actor != ww2t.scenario.defender)
		{
			tooltip = Tooltip.TOOLTIP_FIRST_FIRE_PLAYER;
			canDo = false;
		}

		if (canDo && ww2t.selection.GetDefenderLocation() == null)
		{
			tooltip = Tooltip.TOOLTIP_FIRE_LANE_SELECT_LOC;
			canDo = false;
		}

		// Reset on each call, so a failed Test does not leave an earlier target in place.
		targetLocation = null;
		if (canDo)
		{
			targetLocation = ww2t.selection.GetDefenderLocation();
			movingStack = ww2t.scenario.GetLastMovingStackAtLocation(targetLocation);
			
			// ##### RULE-4.2.5-Mirroring-First-Fire ##### //
			// All MMC and SW First Fire must be conducted against the same movingStack.
			// This effectively mandates one instance of First Fire per prohibited entry
			// into a stacking limit.
			if (movingStack == null || movingStack.hasMoveEnded)
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_LOC_2;
				canDo = false;
			}
			else if (movingStack.GetUnits().Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT;
				canDo = false;
			}
		}

		if (canDo && movingStack.IsOffboard())
		{
			tooltip = Tooltip.TOOLTIP_FIRST_FIRE_OFFBOARD;
			canDo = false;
		}

		if (canDo)
		{
			sws = new List<SupportWeapon>();
			List<SupportWeapon> playerSWs = ww2t.selection.GetSupportWeapons(actor, actor);
			foreach (SupportWeapon sw in playerSWs)
			{
				if (!sw.isPossessed)
				{
					tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
					canDo = false;
					break;
				}

				if (sw.isMalfunctioned)
				{
					tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
					canDo = false;
					break;
				}

				// A lane can be declared only once per SW, because the command sets this flag.
				if (sw.hasDeclaredFireLane)
				{
					tooltip = Tooltip.TOOLTIP_FIRE_LANE_ALREADY;
					canDo = false;
					break;
				}
				
				if (sw.isPossessedByInfantry.isPinned)
				{
					tooltip = Tooltip.TOOLTIP_FIRE_LANE_OPERATOR_PINNED;
					canDo = false;
					break;
				}

				// Hex distance beyond the SW's range fails. With range 8, a target 8 hexes away
				// passes and one 9 away fails.
				if (sw.location.hex.DistanceFrom(targetLocation.hex) > sw.GetRange())
				{
					tooltip = Tooltip.TOOLTIP_FIRE_LANE_RANGE;
					canDo = false;
					break;
				}
				
				// The SW and the target must lie on a continuous slope.
				if (!sw.location.IsOnContinuousSlope(targetLocation))
				{
					tooltip = Tooltip.TOOLTIP_FIRE_LANE_LEVEL;
					canDo = false;
					break;
				}
				
				// ##### RULE-10.2.5.1.5.2.3 Only at last First Fire opportunity #####
				if (sw.hasFirstFired || sw.hasFinalFired ||
					sw.isPossessedByInfantry.hasFired)
				{
					tooltip = Tooltip.TOOLTIP_FIRE_LANE_FIRST_FIRE;
					canDo = false;
					break;
				}
				
				// Only Light, Medium and Heavy Machine Guns can set a Fire Lane.
				if (!sw.Is(typeof(LightMachineGun)) &&  !sw.Is(typeof(MediumMachineGun)) &&  !sw.Is(typeof(HeavyMachineGun)))
				{
					tooltip = Tooltip.TOOLTIP_FIRE_LANE_MG;
					canDo = false;
					break;
				}

				sws.Add(sw);
			}

			// An empty selection of SWs reaches here with canDo still true, so it is rejected
			// explicitly.
			if (canDo && sws.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_FIRE_LANE_SELECT_UNITS;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_FirstFireWithFireLane(string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			foreach (SupportWeapon sw in sws)
			{
				// Once this flag is set, the next Test rejects the same SW, and FirstFireRule
				// treats it as fire-lane declared.
				sw.hasDeclaredFireLane = true;
				((WW2TMFExpenditureInMovementPhaseEvent)ww2tEvent).AddSWDeclaredFireLane(sw);
				sw.Refresh();
			}

			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return result;
	}

	public bool Command_AskCanFirstFireWithFireLane(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
