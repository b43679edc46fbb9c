/*
 * Validates and carries out a street dash: a stack of the attacker's selected units in one
 * location crosses an adjacent road location to a second location two hexes away in a single move.
 * Test checks the units, the two selected locations, the defenders, the moving-stack state and MF,
 * and caches what it finds in the fields. Test_UI wraps Test to enable or disable the button.
 * Command_Dash runs Test again before it reads those fields, so the fields only hold valid data
 * right after a successful Test. Concealed defenders in the road location decide whether the stack
 * unconceals, clears a dummy stack or is forced back.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class DashRule : AbstractPhaseRule
{
	/// <summary>
	/// Test sets this to the MF needed by the last unit it checks. Command_Dash then sets it to the
	/// highest MF actually charged to any unit of the stack.
	/// </summary>
	public float mfCost;
	
	private Location roadLocation;
	private Location dashTargetLocation;	
	private Location originLocation;
	
	/// <summary>
	/// Test fills this with the selected units that passed every unit check, in selection order.
	/// </summary>
	private List<Unit> movingUnits;
	/// <summary>
	/// Defender units that the last Test found in roadLocation; Command_Dash unconceals them when
	/// they form a dummy stack.
	/// </summary>
	private List<Unit> defenderUnits;
	private MovingStackQuery movingStackQuery;
	
	/// <summary>
	/// True when roadLocation holds at least one concealed defender. locationContainsDummyStack
	/// starts as true and turns false on any concealed non-Dummy unit, so it only has meaning while
	/// this flag is true.
	/// </summary>
	private bool locationContainsConcealedUnit;
	private bool locationContainsDummyStack;
		
	public DashRule(Phase phase_) : base(phase_)
	{
		priority = 150;	
	}
	
	/**
	 * Overridden; calls the base initialization.
	 */
	public override void IsInitialized()
	{		
		base.IsInitialized();	
	}
	
	/**
	 * Test if GUI Actor is able to show the button.
	 */
	public override bool Test_UI(string actor)
	{					    	
		bool bCanDo = Test(actor);
		if (bCanDo)
		{
			vM.Display("EnableButton", "Street Dash");
			tooltip = "Dash across the street at full MF cost";			
		}
		else
		{
			vM.Display("DisableButton", "Street Dash");
		}	

		return bCanDo;		
	}
	
	/**
	 * Test if actor is able to execute the rule.
	 */
	public override bool Test(string actor)
	{
		// Each later block runs only while canDo is still true, so the tooltip keeps the reason
		// from the first check that failed.
		canDo = base.Test(actor);

		// if player cannot move, he cannot move anything with this command
		if (canDo && actor != ww2t.scenario.attacker) 
		{
			tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
			canDo = false;
		}
		
		if (canDo)
		{
			movingUnits = new List<Unit>();
			originLocation = null;
			
			foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) // for all your selected units
			{			
				if (unit.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				if (originLocation == null) // distances will all be calculated from this location
				{
					originLocation = unit.location;
				}
				else if (originLocation != unit.location) 
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
					canDo = false;
					break;			
				}
				if (unit.hasMoveEnded) 
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
					canDo = false;
					break;			
				}				
				if (unit.isPinned) 
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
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
				if (unit.isBroken) 
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
					canDo = false;
					break;			
				}
				if (unit.isInMelee) 
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
					canDo = false;
					break;			
				}
				if (unit.isTemporarilyImmobilized)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
					canDo = false;
					break;	
				}					
				
				if (unit.isAssaulting)
				{
					tooltip = Tooltip.TOOLTIP_DASH_ASSAULTING;
					canDo = false;
					break;	
				}				
				
				// An MMC may have spent MF up to the amount used for smoke placement; any other
				// unit must have spent none. For example, an MMC with mfSpent 1 and smokePlacedMF
				// 1 passes, but with mfSpent 2 it fails.
				if (unit.Is(typeof(MMC)))
				{
					MMC mmc = (MMC) unit;
					if (mmc.mfSpent > mmc.smokePlacedMF) // can expent more MF than with smoke
					{
						tooltip = Tooltip.TOOLTIP_DASH_MF_SPENT;
						canDo = false;
						break;					
					}
				}
				else if (unit.mfSpent > 0) // if a SMC spent MF due to things like crawling
				{
					tooltip = Tooltip.TOOLTIP_DASH_MF_SPENT;
					canDo = false;
					break;							
				}
				
				movingUnits.Add(unit);
			}
			
			// No units can remain here only when the selection is empty, because every failed
			// check breaks out with canDo false.
			if (canDo && movingUnits.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
				canDo = false;
			}
		}
		
		// check selected locations
		if (canDo)
		{
			roadLocation = null;
			dashTargetLocation = null;
			
			// A selected location adjacent to the origin counts as the road location; any other
			// counts as the dash target. A second location of either kind fails, and so does an
			// adjacent location that is not a road.
			foreach (Location location in ww2t.selection.GetLocations(actor))
			{			
				if (location.IsADJACENT(originLocation))
				{
					if (!location.hex.IsRoad())
					{
						tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION;
						canDo = false;
						break;
					}
					else if (roadLocation != null)
					{
						tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
						canDo = false;
						break;
					}
					else
					{
						roadLocation = location;
					}
				}
				else
				{
					if (dashTargetLocation != null)
					{
						tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
						canDo = false;
						break;
					}
					else
					{
						dashTargetLocation = location;
					}
				}
			}
			
			if (roadLocation == null || dashTargetLocation == null)
			{
				tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
				canDo = false;				
			}
		}


		if (canDo)
		{
			// The target must be adjacent to the road location and exactly two hexes from the
			// origin. So a target at distance 1 from the origin fails even when it also touches
			// the road hex.
			if (!roadLocation.IsADJACENT(dashTargetLocation) || originLocation.hex.DistanceFrom(dashTargetLocation.hex) != 2)
			{
				tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
				canDo = false;
			}
		}

		// defender in adjacent road location?
		if (canDo)
		{
			locationContainsConcealedUnit = false;
			locationContainsDummyStack = true;
			// Any unconcealed defender in the road location blocks the dash; concealed defenders
			// are allowed and are handled later by Command_Dash.
			defenderUnits = roadLocation.GetUnits(ww2t.scenario.defender);
			foreach (Unit unit in defenderUnits)
			{
				if (unit.IsConcealed())
				{
					locationContainsConcealedUnit = true;
					if (!unit.Is(typeof(Dummy))) 
					{
						locationContainsDummyStack = false;
					}
				}
				else
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
					canDo = false;
					break;			
				}
			}
		}
		
		// defender in target location?
		if (canDo)
		{
			// In the target location only unconcealed defenders block; concealed ones are not
			// recorded.
			List<Unit> targetDefenderUnits = dashTargetLocation.GetUnits(ww2t.scenario.defender);
			foreach (Unit unit in targetDefenderUnits)
			{
				if (!unit.IsConcealed())
				{
					tooltip = Tooltip.TOOLTIP_DASH_ENEMY_UNITS_IN_LOCATION;
					canDo = false;
					break;			
				}			
			}		
		}
		
		// check moving stack: only new arrivals OR clean old units with fresh MF AND last stack has been ended, i.e. no bypass or dash
		if (canDo)
		{ 
			movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
			// A stack that mixes new and old units is refused unless it has spent only
			// non-movement MF. Otherwise an unfinished bypass stack or an unfinished dash stack in
			// the scenario still blocks the dash.
			if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly)
			{
				tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
				canDo = false;
			}
			else 
			{
				MovingStack lastUnfinishedBypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
				if (lastUnfinishedBypassStack != null)
				{
					tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
					canDo = false;						
				}
				else
				{
					MovingStack lastUnfinishedDashStack = ww2t.scenario.GetLastUnfinishedDashStack();
					if (lastUnfinishedDashStack != null)
					{
						tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
						canDo = false;						
					}					
				}
			}
		}

		// check sufficient MF
		if (canDo)
		{
			foreach (Unit unit in movingUnits)
			{
				// Stacking costs are simulated for both locations. Their sum with the two terrain
				// entry costs must not exceed the unit's MF including would-be bonuses; for
				// example 1 + 1 + 0 + 0 = 2 MF against 4 available passes.
				float stackMFCostRoad = roadLocation.stackingLimit.SimulateAddCounter(unit);
				float stackMFCostTarget = dashTargetLocation.stackingLimit.SimulateAddCounter(unit);
				
				mfCost = ww2t.terrainChart.GetMF(unit.location, roadLocation)
						+ ww2t.terrainChart.GetMF(roadLocation, dashTargetLocation)
						+ stackMFCostRoad + stackMFCostTarget;
				
				if (unit.GetMFWithWouldBeBonuses() < mfCost)
				{
					tooltip = Tooltip.TOOLTIP_DASH_NOT_ENOUGH_MF
							+ " MF required: " + mfCost;
					canDo = false;
					break;							
				}
			}
		}

		return canDo;		
	}
	
	/**
	 * Execute the rule.
	 */
	public bool Command_Dash(string actor)
	{	
		// Test refreshes the cached units, locations and defender flags that the rest of this
		// method relies on.
		bool bClear = Test(actor);
		if (bClear)
		{			
			mfCost = 0;
			float finalMFCost = 0;
			
			MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
			bool locationContainsOnlyConcealedUnits = false;
			bool forceBack = false;
			bool ignoreStackingInRoadLocation = false;
			Location newLocationForStack = roadLocation;
			
			// With concealed defenders in the road location, a dummy moving stack enters and is
			// unconcealed. If the defenders are all dummies, their stack is cleared and stacking
			// in the road location is ignored. In any other case the stack is forced back to the
			// origin.
			if (locationContainsConcealedUnit)
			{
				if (movingStack.IsDummyStack())
				{
					locationContainsOnlyConcealedUnits = true;
				}
				else if (locationContainsDummyStack)
				{
					ignoreStackingInRoadLocation = true;
				}
				else 
				{
					forceBack = true;
					newLocationForStack = originLocation;
				}
			}
			
			// get MF costs for road entry for each unit and simulate the addition of the counter to
			// calculate MF spent afterwards
			foreach (Unit unit in movingStack.GetUnits())
			{				
				float stackMFCostRoad = roadLocation.stackingLimit.SimulateAddCounter(unit);
				
				// Units move here only to newLocationForStack, which is the road location or the
				// origin when forced back. The dash target is handed to movingStack.Dash together
				// with the largest cost charged.
				finalMFCost = ww2t.terrainChart.GetMF(unit.location, newLocationForStack) + stackMFCostRoad;
				
				if (forceBack) // now add the costs for road to loc. behind
				{
					// When the stack is forced back, the cost from the unit into the road location
					// is added, and the Max below charges at least all the MF the unit has. For
					// example, a cost of 3 with 4 MF available becomes 4.
					finalMFCost += ww2t.terrainChart.GetMF(unit.location, roadLocation);
					// minimum cost is what the units have available
					finalMFCost = Mathf.Max(finalMFCost, unit.GetMFWithWouldBeBonuses());
				}
				
				unit.Move(finalMFCost, newLocationForStack);
					
				if (locationContainsOnlyConcealedUnits)
				{
					unit.Unconceal();	
				}
				 
				// mfCost ends as the highest cost any unit paid, and this is the value Dash and
				// the MF explanation event report.
				mfCost = Mathf.Max(finalMFCost, mfCost);
			}
			
			movingStack.Dash(originLocation, newLocationForStack, dashTargetLocation, mfCost);
			movingStack.SyncUnits(movingStack.GetUnits());
			
			if (locationContainsOnlyConcealedUnits) // for dummy stack only
			{
				// For a dummy moving stack, no concealment check, residual fire events or MF
				// explanation are queued.
				MovementRule.ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, newLocationForStack);
			}
			else
			{
				if (ignoreStackingInRoadLocation) 
				{
					foreach (Unit unit in defenderUnits) // unconceal all dummies
					{
						unit.Unconceal();	
					}					
					MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, newLocationForStack);
				}
				else if (forceBack) 
				{
					MovementRule.ShowForcedBackEvent(ww2t, actor, newLocationForStack, movingStack.GetUnits());
				}
				
				// Concealment loss is checked for the moved units, and then a reveal event toward
				// the other side is requested.
				ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
				concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false);
				concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
				
				// resync again because revealed units are not move ended	anymore	
				movingStack.SyncUnits(movingStack.GetUnits());
				
				// this is inserted before a possible CC event can start
				ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, newLocationForStack));
				ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, newLocationForStack));	
				
				// queue MF explanation
				ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Street Dash", originLocation, newLocationForStack, mfCost));				
			}

			// Only the GUI actor's view moves to inspect the new location; for any other actor the
			// inspection is just refreshed.
			if (actor == ww2t.guiActor)
			{
				ww2t.inspection.InspectPlayerCountersNew(newLocationForStack.hex, actor);
			}
			else 
			{
				ww2t.inspection.Refresh();					
			}
			
			ww2t.selection.DeselectAllLocations(actor);
			
			// The phase's rules are tested again so the buttons match the new state.
			phase.Test_UI(ww2t.guiActor);						
		}
		else
		{			
			Log();
		}
		
		return bClear;
	}
	
	/**
	 * Ask if actor can execute the rule.
	 */
	public bool Command_AskCanDash(string actor, string item)
	{
		// Always returns true, whatever the rule's state.
		ShowTooltip(actor, item);	
		
		return true;
	}
}
