/*
 * Lets the defender fire at the last moving stack that entered the selected defender location,
 * during its movement. Test checks that the stack is still moving, has units and is onboard. It
 * builds a FireAttack on that stack, possibly across a bypassed hex vertex. It then adds the
 * selected SWs and units to a FireGroup and rejects any that have already fired at the stack's
 * current MF expenditure. Command_FirstFire queues the fire attack and can set covered arcs, just
 * as Final Fire does. The stored event is kept in the base class field.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstFireRule : AbstractPhaseRule
{
	FireAttack fireAttack;
	FireGroup fireGroup;
	MovingStack movingStack;

	public FirstFireRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		priority = 200;
		// Kept in the inherited ww2tEvent field; this class does not read it.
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
			vM.Display("EnableButton", "Defensive\nFirst Fire");
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		}
		else
		{
			vM.Display("DisableButton", "Defensive\nFirst Fire");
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
			tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_LOC;
			canDo = false;
		}

		if (canDo)
		{
			Location defenderLocation = ww2t.selection.GetDefenderLocation();
			// Only the last stack to move into the location can be fired at.
			movingStack = ww2t.scenario.GetLastMovingStackAtLocation(defenderLocation);
			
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

		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_UNITS;
			canDo = false;
		}

		// East and no vertex are the defaults when no bypass applies. The vertex is used only when
		// the stack bypassed during its last move and the defender selected a hex vertex.
		VertexDirection direction = VertexDirection.East;
		HexVertex hexVertex = null;
		if (canDo && movingStack.HasBypassedDuringLastMove() && ww2t.selection.IsDefenderHexVertexSelected())
		{
			hexVertex = ww2t.selection.GetDefenderHexVertex();
			direction = hexVertex.direction;
		}

		if (canDo)
		{
			fireAttack = new FireAttack(ww2t, FireAttackType.FirstFire);
			// hexVertex != null tells the attack whether it targets the bypass vertex, and
			// direction gives that vertex's side.
			fireAttack.SetupAttackedUnitsAndLocations(actor, movingStack, ww2t.selection.GetLocations(actor), hexVertex != null, direction);

			fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);

			List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
			foreach (SupportWeapon sw in sws)
			{
				// ##### RULE-4.2.5.1.1.1-Units-To-Fire-Mirrors-Stacking-Limits ##### //
				// Units firing at Enemy MF expended m must be entitled to fire at that
				// Moving Unit at that stage of Movement
				if (movingStack.GetShotsFiredByDefender(sw) == movingStack.GetLastMFSpent())
				{
					tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
					canDo = false;
					break;
				}
				
				if (!sw.isPossessed)
				{
					tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
					canDo = false;
					break;
				}
                
				// ##### RULE-10.2.5.1.5.1.4.1 Malfunctioned SWs cannot First Fire #####
				if (sw.isMalfunctioned)
				{
					tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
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
				
				// An SW that already has a fire lane can't First Fire again here.
				if (sw.hasFireLane)
				{
					tooltip = Tooltip.TOOLTIP_SW_FIRE_LANE;
					canDo = false;
					break;
				}

				// An SW whose fire lane was declared through FirstFireWithFireLaneRule marks the
				// whole attack as a fire-lane attack.
				if (sw.hasDeclaredFireLane)
				{
					fireAttack.isFireLaneDeclared = true;
				}

				fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
				if (!canDo) break;
			}

			if (canDo)
			{
				List<Unit> units = ww2t.selection.GetUnits(actor, actor);
				foreach (Unit unit in units)
				{
					// ##### RULE-4.2.5.1.1.2-Units-To-Fire-Mirrors-Stacking-Limits ##### //
					// Units firing at Enemy MF expended m must be entitled to fire at that
					// Moving Unit at that stage of Movement
					if (movingStack.GetShotsFiredByDefender(unit) == movingStack.GetLastMFSpent())
					{
						tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
						canDo = false;
						break;
					}
					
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

			// Rejects a group left empty, for example when only targets were selected.
			if (canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_UNITS;
				canDo = false;
			}
		}

		if (canDo)
		{
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}

		if (canDo)
		{
			fireAttack.DetermineTEM(fireGroup);
		}

		return canDo;
	}

	/// <summary>
	/// Uses an else-if chain, so only the first failure sets the tooltip. An Infantry unit that has
	/// First Fired is rejected only if one of its SWs has a fire lane.
	/// </summary>
	private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
	{
		bool result = true;

		// ##### RULE-10.2.5.1.5.1.6 Broken, Unarmed, Disrupted and Routed Units
		// cannot First Fire ##### //
		if (!infantry.IsInGoodOrder())
		{
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			result = false;
		}

		// ##### RULE-2.2.3 Offboard Units ##### //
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
		
		else if (infantry.hasFirstFired && infantry.supportWeapons.Count > 0)
		{
			// If Operators fired, they cannot declare Fire Lane
			foreach (SupportWeapon supportWeapon in infantry.supportWeapons)
			{
				if (supportWeapon.hasFireLane)
				{
					tooltip = Tooltip.TOOLTIP_FIRE_OPERATOR_FIRE_LANE_FIRST_FIRE;
					result = false;
					break;
				}
			}
		}

		return result;
	}

	private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
	{
		bool result = true;
		
		// ##### RULE-10.2.5.1.5.1.6 Broken, Unarmed, Disrupted and Routed Units
		// cannot First Fire ##### //
		if (!infantry.IsInGoodOrder())
		{
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			result = false;
		}

		// ##### RULE-2.2.3 Offboard Units ##### //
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

	public bool Command_FirstFire(string actor)
	{
		bool result = Test(actor);
			
		if (result)
		{
			// Queues the attack the same way Command_FinalFire does, but with this rule's
			// FirstFire attack and group.
			ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));

			foreach (SupportWeapon sw in fireGroup.sws)
			{
				if ((!sw.HasCoveredArc()) && 
					(sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building))) &&
					(sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))))
				{
					sw.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);
					if ((sw.coveredArc.direction != CADirection.Up) && 
						(sw.coveredArc.direction != CADirection.Down))
					{
						ww2t.scenario.QueueEventFirst(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, sw, fireAttack.fireAttackTarget.fireAttackTargetLocations));
					}
				}
			}

			// Rerunning the phase's UI test updates the buttons after the attack is queued.
			phase.Test_UI(ww2t.guiActor);
		
		}
		else
		{
			Log();
		}

		return result;
	}
	
	public bool Command_AskCanFirstFire(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
