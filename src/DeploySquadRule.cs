using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DeploySquadRule : AbstractPhaseRule
{
	private int drm;
	private Squad squad;
	private Leader leader;
	
	public DeploySquadRule(Phase phase_) : base(phase_)
	{
		priority = 170;	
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
			vM.Display("EnableButton", "Deploy Squad");
			tooltip = "Deploy Squad with NTC and DRM " + drm;			
		}
		else
		{
			vM.Display("DisableButton", "Deploy Squad");
		}	

		return bCanDo;		
	}
	
	/**
	 * Test if actor is able to execute this rule.
	 */
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		squad = null;
		leader = null;
		drm = 0;
		
		// if player cannot move, he cannot move anything with this command
		if (canDo && actor != ww2t.scenario.attacker) 
		{
			tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_PLAYER;
			canDo = false;
		}
		
		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SELECT;
			canDo = false;				
		}
		
		// check the selected leader and squad
		if (canDo)
		{		
			foreach (PlayerCounter unit in ww2t.selection.GetUnits(actor, actor)) // for all your selected units
			{			
			 	if (unit.Is(typeof(Infantry)))
				{
					if (unit.Is(typeof(Leader)))
					{
						if (leader != null)
						{
							tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
							canDo = false;
							break;
						}		
						
						leader = (Leader) unit;
						
						if (!leader.IsInGoodOrder())
						{
							tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_LEADER_GOOD_ORDER;	
							canDo = false;
							break;				
						}
						
						if (ww2t.scenario.infantriesAttemptedDeploy.Contains(leader.id))
						{
							tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE;
							canDo = false;
							break;	
						}
						
						drm = leader.GetLeadershipDRM();
					}
					else if (unit.Is(typeof(Squad)))
					{
						if (squad != null)
						{
							tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONE_SQUAD;
							canDo = false;
							break;
						}
						
						squad = (Squad) unit;
						
						if (!squad.IsInGoodOrder())
						{
							tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SQUAD_GOOD_ORDER;	
							canDo = false;
							break;				
						}
						
						if (squad.IsOffboard())
						{
							if (squad.nationality == Scenario.NATIONALITY_RUSSIAN)
							{
								tooltip = Tooltip.TOOLTIP_DEPLOY_OFFBOARD_SQUAD_RUSSIAN;
								canDo = false;
								break;					
							}
							
							if (!squad.IsSetupTurn())
							{
								tooltip = Tooltip.TOOLTIP_DEPLOY_OFFBOARD_SQUAD_TURN;
								canDo = false;
								break;					
							}					
						}
						
						if (ww2t.scenario.infantriesAttemptedDeploy.Contains(squad.id))
						{
							tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_ONLY_ONCE;
							canDo = false;
							break;	
						}
					}					
				}
			}
			
			if (canDo)
			{
				if (squad == null || leader == null)
				{
					tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_SELECT;
					canDo = false;					
				}
			}
			
			if (canDo && squad.location != leader.location)
			{
	    		tooltip = Tooltip.TOOLTIP_DEPLOY_SQUAD_LOCATION;
	    		canDo = false;					
			}
		}
		

		return canDo;		
	}
	
	/**
	 * Execute the rule.
	 */
	public bool Command_DeploySquad(string actor)
	{	
		bool bClear = Test(actor);
		if (bClear)
		{
			int originalDR = ww2t.dice.Roll(2).sum;
			int modifiedDR = originalDR + drm;

			ViewEvent viewEvent = new ViewEvent(squad.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Deploy Squad #" + squad.id);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("Original/Final DR " + originalDR + "/" + modifiedDR);

			ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t); 
			
			List<Unit> units = new List<Unit>();
			units.Add(leader);
			if (modifiedDR <= squad.morale)
			{
				List<HalfSquad> halfSquads = squad.Deploy();
				foreach (HalfSquad halfSquad in halfSquads)
				{
					units.Add(halfSquad);
				}
				
				viewEvent.AddValue("Success", Color.blue);					
			}
			else
			{
				viewEvent.AddValue("Failure", Color.red);					
				units.Add(squad);
			}
		
			ww2t.game.vM.Display("ShowEvent", viewEvent);			
			
			ww2t.scenario.infantriesAttemptedDeploy.Add(squad.id);
			ww2t.scenario.infantriesAttemptedDeploy.Add(leader.id);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(units, true, false);
			concealmentCheck.RequestRevealEvent(units, actor, ww2t.scenario.GetOtherSide(actor));
			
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
	public bool Command_AskCanDeploySquad(string actor, string item)
	{
		ShowTooltip(actor, item);	
		
		return true;
	}
}
