using System.Collections.Generic;
using UnityEngine;

/* “Dropping” a SW in a Good Order Infantry unit’s possession is a free action
   that can be accomplished any time prior to the Firing Phase. Infantry units in
   Melee (i.e., Assault) cannot divest themselves of SWs until the Melee is resolved.

   If Dropped, the SW is no longer possessed, but its Ordnance Counter is left in
   the possession of the Unit. If at any time, the Unit becomes Potentially Capturable
   (e.g., loses “Good Order” status due to Fire, or Braced/Fortified status in Hex),
   both its SWs and its Ordnance Counters are captured (etc.). */

public class DropSWRule : AbstractPhaseRule
{
	/// <summary>
	/// Set by Test and read by Command_DropSW, so the command must test first.
	/// </summary>
	private SupportWeapon droppedSupportWeapon;
	
	public DropSWRule(Phase phase_) : base(phase_)
	{
		priority = 180;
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
			vM.Display("EnableButton", "Drop\nSupport Weapon");
			tooltip = "Drop SW";
		}
		else
		{
			vM.Display("DisableButton", "Drop\nSupport Weapon");
		}
		return result;
	}
	
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);

		// Only the attacker may drop support weapons.
		if (canDo && actor != ww2t.scenario.attacker)
		{
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ATTACKER_UNIT;
			canDo = false;
		}

		if (canDo && ww2t.selection.GetPlayerCounters(actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
			canDo = false;
		}

		if (canDo)
		{
			List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor);
			Infantry infantry = null;
			droppedSupportWeapon = null;

			// Exactly one onboard infantry unit must be selected, together with one of its own
			// support weapons.
			foreach (PlayerCounter playerCounter in playerCounters)
			{
				if (playerCounter.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}

				if (canDo && playerCounter.Is(typeof(Infantry)))
				{
					if (infantry != null)
					{
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					}

					infantry = (Infantry)playerCounter;

					if (infantry.supportWeapons.Count == 0)
					{
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ONLY_UNITS_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					}

					// If several of its weapons are selected, only the first in possession order
					// is dropped.
					foreach (SupportWeapon supportWeapon in infantry.supportWeapons)
					{
						if (ww2t.selection.IsPlayerCounterSelected(actor, supportWeapon))
						{
							droppedSupportWeapon = supportWeapon;
							break;
						}
					}

					if (droppedSupportWeapon == null)
					{
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
						canDo = false;
						break;
					}
				}
			}
		}

		// This catches selections with no infantry unit at all, for example only a support weapon.
		if (canDo && droppedSupportWeapon == null)
		{
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
			canDo = false;
		}

		// The weapon must belong to the acting side.
		if (canDo && droppedSupportWeapon != null && droppedSupportWeapon.owner != actor)
		{
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ATTACKER_UNIT;
			canDo = false;
		}

		return canDo;
	}

	public bool Command_DropSW(string actor)
	{
		bool result = Test(actor);

		if (result)
		{
			// The message reads the possessing infantry, so it is built while the weapon is still
			// possessed.
			ViewEvent viewEvent = new ViewEvent(droppedSupportWeapon.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Drop SW", Color.black);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("SW #" + droppedSupportWeapon.id + " is no longer in possession of Infantry #" + droppedSupportWeapon.isPossessedByInfantry.id);

			ww2t.game.vM.Display("ShowEvent", viewEvent);

			droppedSupportWeapon.DropFromInfantry();

			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return result;
	}
	
	public bool Command_AskCanDropSW(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
