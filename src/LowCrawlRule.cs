using System.Collections.Generic;
using UnityEngine;

// Low crawl rule.
//
public class LowCrawlRule : AbstractPhaseRule
{
	// Low crawl MF cost.
	//
	public  float mfCost;
	private float terrainEntranceCost;

	// Target to low crawl.
	//
	private Location location;

	// Rout matching rule instance.
	//
	private RoutRule routRule;

	// Constructor.
	//
	public LowCrawlRule( Phase phase_) : base( phase_)
	{
		priority = 121;
	}

	// Used when the rule is added and we want to make quick checks
	//
	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	// Give an instane of the rout matching rule because it contains the implementation.
	//
	public void SetRoutRule( RoutRule routRule_)
	{
		routRule = routRule_;
	}

	// User Interface support functions.
	//
	public override bool Test_UI( string actor)
	{
		bool result = Test( actor);

		if( result) 
		{ 
			vM.Display( "EnableButton", new object[] { "Crawl"});
			tooltip = "Low Crawl Unit";
		}
		else
			vM.Display( "DisableButton", new object[] { "Crawl"});

		return result;
	}

	// Can the button be displayed and enabled for this player.
	//
	public override bool Test( string actor)
	{
		// routRule must be given through SetRoutRule before Test runs. Its rout state is rebuilt
		// on every call and read throughout the checks below.
		routRule.SetupUnitsCanOrMustRout();

		canDo = base.Test( actor);
		
		// Can we low crawl something?
		if( canDo && ww2t.selection.GetUnits( actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
			canDo = false;
		}

		// Add ref units?
		if( canDo)
		{
			routRule.SetupRoutingUnits( actor, ref canDo, ref tooltip);

			if( routRule.routingUnits.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
				canDo = false;
			}
		}

		// Do we have a path to calculate all possible locations to rout to.
		if( canDo)
		{
			// Only the first routing unit is used as the reference for target locations, entry
			// checks and MF.
			routRule.DetermineTargetLocations( routRule.routingUnits[ 0]);
			if( routRule.targetLocations.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH;
				canDo = false;
			}
		}

		// RefUnit and one Location needs to be selected
		if( canDo && ww2t.selection.GetLocations( actor).Count != 1)
		{
			tooltip = Tooltip.TOOLTIP_ROUT_SELECT_HEX;
			canDo = false;
		}

		if( canDo)
		{
			location = ww2t.selection.GetLocations( actor)[ 0];

			// Low crawl moves one hex only, so the selected hex must touch the rout origin.
			if( !location.IsADJACENT( routRule.originLocationRout))
			{
				tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
				canDo = false;				
			}
		}

		// Evaluate hex if we are returning to fast.
		if( canDo && !routRule.CanEnterLocation( routRule.routingUnits[ 0], location))
		{
			tooltip = Tooltip.TOOLTIP_ROUT_CLOSER_TO_ENEMY;
			canDo = false;
		}

		// Evaluate hex MF.
		if( canDo)
		{
			// The cost never drops below 6. A 2 MF hex costs 6 and an 8 MF hex costs 8, and the
			// reference unit must have at least that many MF.
			mfCost = Mathf.Max( ww2t.terrainChart.GetMF( routRule.routingUnits[ 0].location, location), 6f);
			if( routRule.routingUnits[ 0].mf < mfCost)
			{
				tooltip = Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF;
				canDo = false;
			}
		}

		// Validate looking for first path before forwarding.
		if( canDo)
		{
			bool pathResult = false;

			// Verify path existance, only need to find one that matches.
			routRule.pathStep = 1;
			foreach( KeyValuePair<int, List<Location>> path in routRule.paths)
			{
				Location candidateLocation  = path.Value[ routRule.pathStep];
				float    candidateMFCost    = ww2t.terrainChart.GetMF( path.Value[ routRule.pathStep - 1], candidateLocation);

				// A path qualifies if its first step costs no more than mfCost. If the path goes
				// on, the selected hex must be adjacent to step 2. If it ends at step 1, the
				// selected hex must be that step.
				if( mfCost >= candidateMFCost)
				{
					// target is in a path, but does the selected hex continue the path?
					if( path.Value.Count > (routRule.pathStep+1))
					{
						if( location.IsADJACENT( path.Value[ routRule.pathStep + 1]))
						{
							pathResult = true;
							break;
						}
					}
					else if( location == candidateLocation)
					{
						// Now we know the target is in the path, path is exhausted, we can assume the specified location destination.
						pathResult = true;
						break;
					}
				}
			}

			if( !pathResult)
			{
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH;
				canDo = false;
			}
		}


		return canDo;
	}

	// Run commands for this rule.
	//
	public bool Command_LowCrawl( string actor)
	{
		bool result = Test( actor);

		if( result)
		{
			LowCrawlInternal( actor);
		}
		else
		{
			Log();
		}

		return result;
	}

	// Low crawl may be used in move phase as an instant low-crawl.
	// This should be almost a duplicate of the RoutRule.RoutInternal() 
	// but without the Pause pat.
	//
	private void LowCrawlInternal( string actor)
	{
		// First we remove Abandon IPC SW
		foreach( Unit routingUnit in routRule.routingUnits)
		{
			// Only infantry
			if( routingUnit.Is( typeof( Infantry)))
			{
				Infantry routingInfantry = (Infantry)routingUnit;
				// Abandoning only happens for infantry whose PP malus is positive. Other units
				// keep their support weapons.
				if( routingInfantry.GetPPMFMalus() > 0)
				{
					// Abandon support weapon with priority before test rout.
					if( routingInfantry.supportWeapons.Count > 1)
					{
						// With several SWs the choice is left to a blocking event. A single SW is
						// dropped at once.
						ww2t.scenario.QueueEvent( new WW2TAbandonSWEvent( WW2TEvent.BLOCKING, actor, routingInfantry));
					}
					else if( routingInfantry.supportWeapons.Count == 1)
					{
						// We know there is only one so abandon it.
						SupportWeapon sw = routingInfantry.supportWeapons[ 0];
						sw.DropFromInfantry();
						vM.Log( "Infantry #" + routingInfantry.id + " abandones SW # " + sw.id + " due to lack of IPC");
					}
				}

			} // end if infantry
				
		} // end foreach
				
		// Queued after any abandon events, with the mfCost and location fixed by the last Test.
		ww2t.scenario.QueueEvent( new WW2TRoutEvent( WW2TEvent.NON_BLOCKING, actor, 
			                             routRule.originLocationRout, location, 
				                         routRule.routingUnits, mfCost, true));

		// Refresh UI so that Player can go on with the game.
		phase.Test_UI( ww2t.guiActor);
	}

	// Was asked commands for the GUI
	//
	public bool Command_AskCanLowCrawl( string actor, string item)
	{
		ShowTooltip( actor, item);
		return true;
	} // end Command_AskCanLowCrawl()
};
