/*
 * Lets the defender's selected units and support weapons make a Final Fire attack on selected
 * attacker units or locations. Test builds a FireAttack from the targets, then a FireGroup from
 * the SWs and after that the units, each checked first. It validates the group and determines TEM,
 * caching both objects for Test_UI's tooltip and for Command_FinalFire. The command queues a fire
 * attack event. It may also set a covered arc for machine guns in Wood or Buildings and queue an
 * event for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalFireRule : AbstractPhaseRule
{
	/// <summary>
	/// Set by the most recent Test, and read after a passing Test by Test_UI and Command_FinalFire.
	/// </summary>
	private FireAttack fireAttack;
	private FireGroup fireGroup;
	
	public FinalFireRule(Phase phase_) : base(phase_)
	{
		priority = 140;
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
			vM.Display("EnableButton", "Final Fire");
			// Read only after a passing Test, which has just built fireAttack and fireGroup.
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		}
		else
		{
			vM.Display("DisableButton", "Final Fire");
		}
		return result;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		
		// Only the defender may Final Fire.
		if (actor != ww2t.scenario.defender)
		{
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_PLAYER;
			canDo = false;
		}

		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK;
			canDo = false;
		}

		if (canDo)
		{
			fireAttack = new FireAttack(ww2t, FireAttackType.FinalFire);
			// Targets are the attacker's selected units plus the selected locations. On failure
			// this call sets canDo and tooltip through the ref parameters.
			fireAttack.SetupAttackedUnitsAndLocations(actor, ww2t.selection.GetUnits(actor, ww2t.scenario.attacker), ww2t.selection.GetLocations(actor), ref canDo, ref tooltip);
		}

		if (canDo)
		{
			fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);

			List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
			// Support weapons go into the group before units. A failure at any step stops the loop
			// and keeps that step's tooltip.
			foreach (SupportWeapon sw in sws)
			{
				if (!sw.isPossessed)
				{
					tooltip = Tooltip.TOOLTIP_ADVANCE_SW_UNPOSSESSED;
					canDo = false;
					break;
				}

				if (sw.hasFinalFired)
				{
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
					canDo = false;
					break;
				}
                
				// ##### RULE-10.2.5.1.5.1.4.2 Malfunctioned SWs cannot Advancing Fire																																															
				if (sw.isMalfunctioned)
				{
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_SW_MALFUNCTIONED;
					canDo = false;
					break;
				}

				if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
				{
					canDo = false;
					break;
				}
				
				if (sw.Is(typeof(DemolitionCharge)))
				{
					tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
					canDo = false;
					break;
				}

				// AddSupportWeapon can also reject the SW through canDo and tooltip, so the loop
				// checks canDo again.
				fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
				if (!canDo) break;
			}

			if (canDo)
			{
				List<Unit> units = ww2t.selection.GetUnits(actor, ww2t.scenario.defender);
				foreach (Unit unit in units)
				{
					// Only Infantry go through the capability checks; other unit types go straight
					// to AddUnit.
					if (unit.Is(typeof(Infantry)))
					{
						Infantry infantry = (Infantry)unit;
						if (!InfantryIsCapableOfFiring(infantry, ref tooltip))
						{
							canDo = false;
							break;
						}
					}

					fireGroup.AddUnit(unit, ref canDo, ref tooltip, fireAttack);
					if (!canDo) break;
				}
			}

			// All checks may pass with an empty group, for example when the selection holds only
			// targets, so an empty group is rejected here.
			if (canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_FINAL_FIRE_SELECT_DEFENDER_UNITS;
				canDo = false;
			}
		}

		if (canDo)
		{
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}

		if (canDo)
		{
			// Runs only after TestValidity has passed.
			fireAttack.DetermineTEM(fireGroup);
		}

		return canDo;
	}
	
	/// <summary>
	/// Uses an else-if chain, so only the first failing condition sets the tooltip. A Leader that
	/// has already Final Fired may fire again, but other units may not.
	/// </summary>
	private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
	{
		bool result = true;
		
		// ##### 10.2.3.3.5.4 Last Man Standing
		// Units that have already fired once this Player Turn may not Fire. This
		// qualification does not apply to Leaders in Good Order stacked in Buildings
		// (any Level) or in Wooded Hexes. Such Leaders may Advancing and Adjacent
		// Final Fire, respectively, even if their stacked unit had already used them.

		if (infantry.hasFinalFired && !infantry.Is(typeof(Leader)))
		{
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
			result = false;
		}

		// ##### 10.2.5.1.5.1.6 Broken, Unarmed, Disrupted and Routed Units cannot
		// Advancing Fire

		else if (!infantry.IsInGoodOrder())
		{
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_ATTACKING_UNIT_NOT_IN_GOOD_ORDER;
			result = false;
		}

		// ##### RULE-2.2.3 Offboard Units
		// the enemy cannot fire an Offboard Enemy Unit ##### //
		else if (infantry.IsOffboard())
		{
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			result = false;
		}

		// ##### RULE-11.8.2 Temporarily Immobilized MMCs cannot Fire #####
		else if (infantry.isTemporarilyImmobilized)
		{
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			result = false;
		}
		
		// No Dummies
		else if (infantry.Is(typeof(Dummy)))
		{
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_DUMMY;
			result = false;
		}

		return result;
	}

	/// <summary>
	/// Checks the SW's possessing Infantry. Unlike InfantryIsCapableOfFiring, it has no has-fired
	/// or Dummy check.
	/// </summary>
	private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
	{
		bool result = true;
		
		// ##### 10.2.5.1.5.1.6 Broken, Unarmed, Disrupted and Routed Units cannot
		// Advancing Fire
		if (!infantry.IsInGoodOrder())
		{
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			result = false;
		}

		// ##### RULE-2.2.3 Offboard Units
		// the enemy cannot fire an Offboard Enemy Unit ##### //
		else if (infantry.IsOffboard())
		{
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			result = false;
		}

		// ##### RULE-11.8.2 Temporarily Immobilized MMCs cannot Fire ##### //
		else if (infantry.isTemporarilyImmobilized)
		{
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			result = false;
		}

		return result;
	}

	public bool Command_FinalFire(string actor)
	{
		bool result = Test(actor);
			
		if (result)
		{
			// The fire attack itself is handled by the queued event. This command only queues it.
			ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));

			foreach (SupportWeapon sw in fireGroup.sws)
			{
				// Only a Medium or Heavy Machine Gun in Wood or a Building that has no covered arc
				// yet gets one, taken from the attack's target locations.
				if ((!sw.HasCoveredArc()) && 
					(sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building))) &&
					(sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))))
				{
					sw.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);
					// An Up or Down arc is kept without queuing the blocking covered-arc event;
					// any other direction queues it for the defender.
					if ((sw.coveredArc.direction != CADirection.Up) && 
						(sw.coveredArc.direction != CADirection.Down))
					{
						ww2t.scenario.QueueEventFirst(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, sw, fireAttack.fireAttackTarget.fireAttackTargetLocations));
					}
				}
			}

			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return result;
	}

	public bool Command_AskCanFinalFire(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
