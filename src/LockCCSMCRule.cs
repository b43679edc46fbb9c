/*
 * Lets one side lock its SMC status in a single close combat location that is not yet resolved.
 * Test checks that exactly one close combat location is selected, and that it matches the location
 * bound to the event when one is set. It also checks that the combat is unresolved, not yet
 * submitted by the acting side and not yet locked by that side. Test caches the combat in ccA.
 * Command_LockCCSMC runs Test again before reading ccA, then sets the actor's lock flag and frees
 * the event.
 */
using UnityEngine;

// Lock Close Combat SMC rule.
//
public class LockCCSMCRule : AbstractPhaseRule
{
	// CC attack on this location.
	//
	private CloseCombatAttack ccA;

	// Constructor.
	//
	public LockCCSMCRule( Phase phase_, WW2TEvent ww2tEvent_) : base( phase_)
	{
		this.priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	// Used when the rule is added and we want to make quick checks
	//
	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	// User Interface support functions.
	//
	public override bool Test_UI( string actor)
	{
		bool result = Test( actor);
		if( result) 
		{ 
			vM.Display( "EnableButton", new object[] { "Lock Leader"});
			this.tooltip = "Lock SMC status";
		}
		else
			vM.Display( "DisableButton", new object[] { "Lock Leader"});

		return result;
	}

	// Can the button be displayed and enabled for this player.
	//
	public override bool Test( string actor)
	{
		canDo = base.Test( actor);
		Location location = null;

		if( canDo)
		{
			// Selecting no hex or several hexes both fail, because the location below is read as
			// element 0.
			if( ww2t.selection.GetLocations( actor).Count != 1)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
				canDo = false;
			}
			else
			{
				location = ww2t.selection.GetLocations( actor)[0];

				if( !ww2t.scenario.IsCloseCombatAttackLocation( location))
				{
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
					canDo = false;
				}

				// For the lock SMCs event a CC location must have been selected.
				if( canDo && ((WW2TAssignCCSMCEvent)this.ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET &&
					location.id != ((WW2TAssignCCSMCEvent)this.ww2tEvent).locationID)
				{
					// Example: with the event bound to location 5 and location 7 selected, this
					// rejects the selection; with NO_LOCATION_SET, any close combat location
					// passes.
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
					canDo = false;
				}
			}
		}

		if( canDo)
		{
			ccA = ww2t.scenario.GetCloseCombatAttack( location);
			// Resolution is checked first, so a resolved combat reports that tooltip even if a
			// side has also submitted.
			if( ccA.isResolved)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			}
			else if( actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			}	
			else if( actor == ww2t.scenario.defender && ccA.isSubmittedByDefender)
			{
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			}	

			if( canDo)
			{
				// Each side has its own lock flag, so a lock by the attacker does not block the
				// defender.
				if( actor == ww2t.scenario.attacker) 
				{
					if( ccA.attackerSMCLocked)
					{
						tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
						canDo = false;
					}
				}
				else if( actor == ww2t.scenario.defender) 
				{
					if( ccA.defenderSMCLocked)
					{
						tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
						canDo = false;
					}
				}
			}

		}

		return canDo;
	}

	// Run commands for this rule.
	//
	public bool Command_LockCCSMC( string actor)
	{
		bool result = Test( actor);

		if( result)
		{
			ViewEvent e = new ViewEvent();
			e.AddLocation( ccA.location);
			e.AddLine();
			e.AddValue( "SMC locked", Color.black);
			e.AddValue( ww2t.scenario.GetNationalityBySide( actor), Color.blue);
			e.AddLine();
			e.AddValue( "CC/Melee location #" + ccA.location.id, Color.black);
			vM.Display( "ShowEvent", new object[] { e});

			if( actor == ww2t.scenario.attacker) 
			{
				ccA.attackerSMCLocked = true;
			}
			else if( actor == ww2t.scenario.defender) 
			{
				ccA.defenderSMCLocked = true;
			}

			vM.Log( "SMC locked");
			// The event is freed only on success; a failed test logs and leaves the event pending.
			ww2tEvent.Free();
		}
		else
		{
			Log();
		}

		return result;
	}

	// Was "ask" commands for the GUI
	//
	public bool Command_AskCanLockCCSMC( string actor, string item)
	{
		// Always returns true; it only shows the tooltip left by the latest Test.
		ShowTooltip( actor, item);
		return true;
	} // end Command_AskCanLockCCSMC()
};
