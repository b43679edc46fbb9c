using UnityEngine;
using System;
using System.Collections.Generic;

// Mop Up rule.
//
public class MopUpRule : AbstractPhaseRule
{
    // MMCs involved.
    //
    private List<MMC> mmcs;

    // First building encountered, all must be the same.
    //
    private Building building;

    // Ground level locations of the building still controlled by the defender.
    //
    private List<Location> uncontrolledGroundLevelLocations;

    // All enemy units in the building
    //
    private List<Unit> enemyUnits;

    // Constructor.
    //
    public MopUpRule( Phase phase_) : base( phase_)
	{
		priority = 180;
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
			vM.Display( "EnableButton", new object[] { "Mop Up\nBuilding"});
			tooltip = "Mop Up building, becomes TI";
		}
		else
			vM.Display( "DisableButton", new object[] { "Mop Up\nBuilding"});

		return result;
	}

	// Can the button be displayed and enabled for this player.
	//
	public override bool Test( string actor)
	{
		canDo = base.Test( actor);

        // Only the attacker may mop up.
        if( canDo && actor != ww2t.scenario.attacker)
        {
            canDo = false;
            tooltip = Tooltip.TOOLTIP_MOPUP_ACTOR;
        }

		if( canDo && ww2t.selection.GetUnits( actor, actor).Count == 0)
		{
            tooltip = Tooltip.TOOLTIP_MOPUP_SELECT;
            canDo = false;
		}

		if( canDo)
		{
            mmcs = new List<MMC>();
            building = null;

            // Each selected unit must be onboard, unpinned, in good order, not fired this phase,
            // an MMC and inside a building. The first failure ends the check.
            foreach( Unit unit in ww2t.selection.GetUnits( actor, actor))
            {
                if( unit.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_OFFBOARD;
                    canDo   = false;
                    break;
                }
                if( unit.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_PINNED;
                    canDo   = false;
                    break;
                }
                if( !unit.IsInGoodOrder())
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_GOOD_ORDER;
                    canDo   = false;
                    break;
                }
                if( unit.hasPrepFired || unit.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_FIRE;
                    canDo   = false;
                    break;
                }
                if( !unit.Is( typeof( MMC)))
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_MMC;
                    canDo   = false;
                    break;
                }
                if( !unit.location.terrain.Is( typeof( Building)))
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_NOT_IN_BUILDING;
                    canDo   = false;
                    break;
                }

                mmcs.Add( (MMC)unit);

                // The terrain check just above guarantees this cast.
                Building checkBuilding = (Building)unit.location.terrain;

                // All MMCs must stand in the same building object. Different levels of that
                // building are allowed.
                if( building == null)
                {
                    building = checkBuilding;
                }
                else if( building != checkBuilding)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_SAME_BUILDING;
                    canDo   = false;
                    break;
                }
            }
		}

        // The building must occupy more than one location. 
        if( canDo && building.locations.Count == 1)
        {
            tooltip = Tooltip.TOOLTIP_MOPUP_MULTI_LOC_BUILDING;
            canDo   = false;
        }

        // The building must not have been checked before.
        if( canDo && ww2t.scenario.buildingsMoppedUp.Contains( building.id))
        {
            tooltip = Tooltip.TOOLTIP_MOPUP_BUILDING_ALREADY;
            canDo   = false;
        }

        if( canDo)
        {
            uncontrolledGroundLevelLocations = new List<Location>();
            enemyUnits                       = new List<Unit>();

            // Any visible, unbroken, unhidden defender unit blocks the mop up. The rest are
            // collected for Command_MopUp.
            foreach( Location location in building.locations)
            {
                // No enemy units whatsoever must be in any of the locations *other than* concealed, broken or hidden units.
                if( location.ContainsEnemyUnit( ww2t.scenario.defender))
                {
                    foreach( Unit enemy in location.GetUnits( ww2t.scenario.defender))
                    {
                        if( !enemy.IsConcealed() && !enemy.isBroken && !enemy.IsHidden()) 
                        {
                            tooltip = Tooltip.TOOLTIP_MOPUP_ENEMY_UNIT;
                            canDo   = false;
                            break;
                        }
                        enemyUnits.Add( enemy);
                    }

                    if( !canDo)
                    {
                        break;
                    }
                }

                // If this ground level location is defender controlled we keep track of it.
                if( location.IsOnGroundLevel() && location.IsControlledBy( ww2t.scenario.defender))
                {
                    // Despite the list name, this holds ground-level locations the defender still
                    // controls.
                    uncontrolledGroundLevelLocations.Add( location);
                }

            } // end foreach
        }

        // Each MMC must be within 2 hexes of every defender controlled ground level location.
        if( canDo)
        {
            foreach( MMC mmc in mmcs)
            {
                bool inRange = true;

                foreach( Location controlled in uncontrolledGroundLevelLocations)
                {
                    // Because we might have the building in controlled/uncontrolled hexes but 
                    // in different heights
                    if( mmc.location.hex.DistanceFrom( controlled.hex) > 2)
                    {
                        inRange = false;
                        break;
                    }
                }

                if( !inRange)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_DISTANCE;
                    canDo = false;
                    break;
                }
            }
        }

		return canDo;
	}

	// Run commands for this rule.
	//
	public bool Command_MopUp( string actor)
	{
		bool result = Test( actor);

		if( result)
		{
			// MMCs are all put to TI.
            foreach( MMC mmc in mmcs)
            {
                // All MMCs become TI whether or not the building ends up cleared.
                mmc.TI();
                mmc.Refresh();
            }

            // Dummy, concealment and broken is replaced|removed. 
            bool concealedLeft = false;
            List<Unit> brokenUnits = new List<Unit>();

            foreach( Unit enemy in enemyUnits)
            {
                // Dummies are tested first, so a concealed Dummy is removed instead of counting as
                // concealed. Hidden units become concealed and also keep control from changing.
                if( enemy.Is( typeof( Dummy)))
                {
                    enemy.Unconceal();
                    vM.Log( "Removed Dummy Unit # " + enemy.id);
	            }
                else if( enemy.IsConcealed()) 
                {
                    concealedLeft = true;
                }
                else if( enemy.IsHidden()) 
                {
                    enemy.Unhide();
                    enemy.Conceal();
                    enemy.Refresh();
                    concealedLeft = true;
                    vM.Log( "Hidden Unit # " + enemy.id + " now concealed");
                }
                else if( enemy.isBroken) 
                {
                    brokenUnits.Add( enemy);
                }
            }

            // Test admits at least one MMC, so index 0 exists.
            ViewEvent ve = new ViewEvent( mmcs[ 0].location);
            ve.AddLine();
            ve.AddValue( "Mop Up building");
            ve.AddValue( ww2t.scenario.GetNationalityBySide( ww2t.scenario.attacker), Color.blue);
            ve.AddLine();

            // Broken units are eliminated and control changes only when no concealed unit is left.
            // Otherwise broken units stay in place.
            if( !concealedLeft)
            {
                foreach( Unit broken in brokenUnits)
                {
                    broken.KillInAction();
                    vM.Log( "Removed broken enemy Unit # " + broken.id);
                }

                // All is clear so the building is under attacker control.
                building.SetControl( ww2t.scenario.attacker);

                ve.AddValue( "Building # " + building.id + " under control");
            }
            else
            {
                ve.AddValue( "Still concealed enemy Units remaining");
            }
			ww2t.game.vM.Display( "ShowEvent", new object[] { ve});

            // The building is recorded even when concealed units remain, so it cannot be mopped up
            // again.
            ww2t.scenario.buildingsMoppedUp.Add( building.id);

			// Refresh UI so that Player can go on with the game.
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
	public bool Command_AskCanMopUp( string actor, string item)
	{
		ShowTooltip( actor, item);
		return true;
	} // end Command_AskCanMopUp
};
