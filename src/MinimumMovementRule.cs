using UnityEngine;
using System.Collections.Generic;

// Minimum Movement Rule:
// This rule implements the minimum move capability of all ground units, 
// including leaders, to receive the new generic asymmetric advantage, 
// which is herein called minimum move.
//
public class MinimumMovementRule : AbstractPhaseRule
{
	// Determined hex movement cost.
	//
	public  float mfCost;

	// Origin and movement destination.
	//
	private Location location;
	private Location originLocation;

	// Moved units for this rule.
	//
	private List<Unit> movingUnits;

	// Special queried information
	//
	private List<Unit> defenderUnits;
	private MovingStackQuery movingStackQuery;
	private bool    locationContainsConcealedUnit;
	private bool    locationContainsDummyStack;

	// Constructor.
	//
	public MinimumMovementRule( Phase phase_) : base( phase_)
	{
		priority = 150;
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
			vM.Display( "EnableButton", new object[] { "Minimum Move"});
			tooltip = "Minimum Move infantry for MF cost all";
		}
		else
			vM.Display( "DisableButton", new object[] { "Minimum Move"});

		return result;
	}

	// Can the button be displayed and enabled for this player.
	//
	public override bool Test( string actor)
	{
		canDo = base.Test( actor);

		// Must be attacker.
		if( actor != ww2t.scenario.attacker)
		{
			canDo = false;
			tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
		}

		// Do we have PlayerCounters and Locations selected.
		if( canDo)
		{
			// At least one own counter and exactly one hex must be selected.
			if( ww2t.selection.GetPlayerCounters( actor, actor).Count == 0 ||
				ww2t.selection.GetLocations( actor).Count != 1)
			{
				canDo = false;
				tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
			}
		}
		
		// Can any player counter be selected for Move?
		if( canDo)
		{
			location = ww2t.selection.GetLocations( actor)[ 0];
			List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters( actor, actor);
			
			movingUnits    = new List<Unit>();
			originLocation = null;

			// Check each PlayerCounter
			foreach( PlayerCounter counter in playerCounters)
			{
				// Offboard counters may only move this way during the setup turn.
				if( counter.IsOffboard() && !counter.IsSetupTurn())
				{
					canDo = false;
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					break;
				}

				// Used to check if all counters are located at the same location?
				if( originLocation == null)
				{
					originLocation = counter.location;
					if( !originLocation.IsADJACENT( location))
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
						break;
					}
				}
				else if( originLocation != counter.location)
				{
					canDo = false;
					tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
					break;
				}

				// Bypass SW
				if( counter.Is( typeof( SupportWeapon)))
				{
					SupportWeapon sw = (SupportWeapon)counter;
					if( !sw.isPossessed) 
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_SW_UNPOSSESSED;
						break;
					}
				}
				else if( counter.Is( typeof( Unit)))
				{
					Unit unit = (Unit)counter;

					if( unit.hasMoveEnded)
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
						break;
					}

					if( unit.isPinned)
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
						break;
					}

					if( unit.hasPrepFired)
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
						break;
					}

					if( unit.isBoundingFire)
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
						break;
					}

					if( unit.isAssaulting)
					{	
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MINIMUM_MOVE_NO_ASSAULT;
						break;
					}

					if( unit.isBroken)
					{	
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
						break;
					}				

					if( unit.isInMelee)
					{	
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
						break;
					}				

					if( unit.isTemporarilyImmobilized)
					{	
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
						break;
					}				

					// Minimum move is only for units that have spent no MF yet and still have at
					// least 1 MF with bonuses.
					if( unit.mfSpent > 0)
					{	
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_ALREADY_SPENT_MF;
						break;
					}		
					
					if( unit.GetMFWithWouldBeBonuses() < 1)
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_NEEDS_ONE_MF;
						break;
					}

					movingUnits.Add( unit);
				}

			} // end foreach( PlayerCounter [in stack] counter in playerCounters)

			// Check if we have a none, one or multiple selected player counters
			if( canDo && movingUnits.Count == 0)
			{
				canDo = false;
				tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
			}

			// Enemy units in the target location must all be concealed.
			// Check also if they are all Dummies
			if( canDo)
			{
				defenderUnits = location.GetUnits( ww2t.scenario.defender);
				locationContainsConcealedUnit = false;
				// This starts true so that only concealed Dummies keep it set. Any unconcealed
				// defender stops the move. On an empty hex the concealed flag stays false, so this
				// value is never used.
				locationContainsDummyStack = true;

				foreach( Unit defenderUnit in defenderUnits)
				{
					if( defenderUnit.IsConcealed())
					{
						locationContainsConcealedUnit = true;
						if( !defenderUnit.Is( typeof( Dummy)))
						{
							locationContainsDummyStack = false;
						}
					}
					else
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
						break;
					}
				}
			}
			
			// Check MovingStack
			if( canDo)
			{
				// A stack mixing new and old units is refused, as is any unfinished bypass or dash
				// stack.
				movingStackQuery = ww2t.scenario.QueryMovingStack( movingUnits);
				if( movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit)
				{
					canDo = false;
					tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
				}
				else
				{
					// Check if any bypass
					MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
					if( bypassStack != null)
					{
						canDo = false;
						tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
					}
					else
					{
						// Check if any dash
						MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();
						if( dashStack != null)
						{
							canDo = false;
							tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
						}
					}
				}
			}
		}

		return canDo;
	}

	// Run commands for this rule.
	//
	public bool Command_MinimumMove( string actor)
	{
		bool result = Test( actor);

		if( result)
		{
			Unit movingUnit;
			StackingLimit stackingLimit;

			// Determine the MF Cost and move units.
			mfCost = 0;
			float hexMFCost = 0;
			MovingStack movingStack = ww2t.scenario.GetMovingStack( movingStackQuery, movingUnits, originLocation);
			// Informative bools to help querry.
			bool  movingDummyStackIntoEnemy = false;
			bool  moveIntoOccupiedByDummyUnitStack = false;
			bool  discoverCurrentEnemyStack = false;
			bool  movingOffboard = false;
			// Destination may change when forced back.
			Location destination = location;

			// Checked first, so moving offboard takes precedence over concealed-unit handling.
			if( !originLocation.hex.IsOffboard() && destination.hex.IsOffboard())
			{
				movingOffboard = true;
			}
			else if( locationContainsConcealedUnit)
			{
				if( movingStack.IsDummyStack())
				{
					// MovingStack is a Dummy stack.
					movingDummyStackIntoEnemy = true;
				}
				else if( locationContainsDummyStack)
				{
					// Marshall Dummies
					moveIntoOccupiedByDummyUnitStack = true;
				}
				else
				{
					// Force units back
					discoverCurrentEnemyStack = true;
					// A concealed real enemy sends the stack back to its origin. The cost below
					// then charges both legs.
					destination = originLocation;
				}
			}

			foreach( Unit iMovingUnit in movingStack.GetUnits())
			{	
				movingUnit = iMovingUnit;

				// Check Stacking Limits
				stackingLimit = this.location.stackingLimit;
				float stackingLimitMFAddition = stackingLimit.SimulateAddCounter( movingUnit);

				// Terrain cost plus stacking addition
				hexMFCost = ww2t.terrainChart.GetMF( movingUnit.location, destination) + stackingLimitMFAddition;

				if( discoverCurrentEnemyStack)
				{
					// Forced retro is normal move plus return move
					hexMFCost += ww2t.terrainChart.GetMF( movingUnit.location, location);
					// Example: legs of 1 and 2 MF give 3. A unit with 4 MF (bonuses included) pays
					// 4, so a forced-back unit spends at least all its MF.
					hexMFCost = Mathf.Max( hexMFCost, movingUnit.GetMFWithWouldBeBonuses());
				}

				// Every unit is moved, then pinned, exhausted and marked as ended, so it cannot
				// move again this phase.
				movingUnit.Move( hexMFCost, destination);
				if( movingOffboard)
				{
					movingUnit.RemoveFromPlay();
				}
				else if( movingDummyStackIntoEnemy)
				{
					movingUnit.Unconceal();
				}

				movingUnit.Pin();
				movingUnit.Exhaust();

				movingUnit.hasMoveEnded = true;
				movingUnit.Refresh();

				// The stack pays the highest unit cost. Units paying 2 and 3 leave the stack at 3.
				mfCost = Mathf.Max( hexMFCost, mfCost);

			} // end foreach

			movingStack.Move( destination, mfCost);
			movingStack.SyncUnits( movingStack.GetUnits());

			if( movingOffboard)
			{
				MovementRule.ShowMovedOffboardEvent( ww2t, actor, originLocation, destination);
			}
			else if( movingDummyStackIntoEnemy)
			{
				MovementRule.ShowEnteredEnemyOccupiedLocationEvent( ww2t, actor, location, destination);
			}
			else
			{
				if( moveIntoOccupiedByDummyUnitStack)
				{
					// defenderUnits comes from Test. Unconcealing every one of them removes the
					// dummy stack.
					foreach( Unit defenderUnit in defenderUnits)
					{
						defenderUnit.Unconceal();
					}
					MovementRule.ShowDummyStackRemovedEvent( ww2t, ww2t.scenario.defender, location);
				}
				else if( discoverCurrentEnemyStack)
				{
					MovementRule.ShowForcedBackEvent( ww2t, actor, destination, movingStack.GetUnits());
				}

				// Determine if new spotted unit is concealed.
				ConcealmentCheck cc = new ConcealmentCheck( ww2t);
				// Concealment loss, residual fire, fire lanes and MF expenditure only apply when
				// the stack stays on board and is not a dummy stack entering the enemy.
				cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit( movingStack.GetUnits(), true, false);
				cc.RequestRevealEvent( movingStack.GetUnits(), 
					actor, ww2t.scenario.GetOtherSide( actor));
				// Sync and post event
				movingStack.SyncUnits( movingStack.GetUnits());


				// Residual from enemy units
				ww2t.scenario.QueueEvent( new WW2TResidualFirepowerEvent( WW2TEvent.NON_BLOCKING, 
					ww2t.scenario.attacker, destination));
				
				// Fire lane from enemy units
				ww2t.scenario.QueueEvent( new WW2TFireLaneResidualFirepowerEvent( WW2TEvent.NON_BLOCKING, 
					ww2t.scenario.attacker, destination));

				// MF Expenditure
				ww2t.scenario.QueueEvent( new WW2TMFExpenditureInMovementPhaseEvent( 
					WW2TEvent.BLOCKING, ww2t.scenario.attacker,
					"Minimum Move", originLocation, destination, mfCost ));
			}

			// Update UI inspection and selection.
			if( actor == ww2t.guiActor) {
				// The GUI actor's inspection jumps to the destination. Other actors only get a
				// refresh.
				ww2t.inspection.InspectPlayerCountersNew( destination.hex, actor);
			}
			else {
				ww2t.inspection.Refresh();			
			}
			ww2t.selection.DeselectAllLocations( actor);
				
			// Update foreign AI player or GUI.
			phase.Test_UI( ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return result;
	}

	// Was asked commands for the GUI
	//
	public bool Command_AskCanMinimumMove( string actor, string item)
	{
		ShowTooltip( actor, item);
		return true;
	} // end Command_AskCanMinimumMove
};
