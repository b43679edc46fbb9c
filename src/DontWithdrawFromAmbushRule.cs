/**
 * A rule is an entity which may perform an action on a counter or a location.
 * Therefore, a rule encapsulates a command. Each rule monitors phase flow and raises (input) events. 
 * Each phase controller has a set of phase rules and manages the input events.
 */
public class DontWithdrawFromAmbushRule : AbstractPhaseRule
{
	public DontWithdrawFromAmbushRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		ww2tEvent = ww2tEvent_;	
		priority = 160;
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
			vM.Display("EnableButton", "Don't Withdraw\nfrom Ambush");
			tooltip = "Do withdraw from Ambush";
		}
		else
		{
			vM.Display("DisableButton", "Don't Withdraw\nfrom Ambush");
		}	

		return bCanDo;		
	}
	
	/**
	 * Test if actor is able to execute the rule.
	 */
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		
		return canDo;
	}
	
	/**
	 * Execute the rule.
	 */
	public bool Command_DontWithdrawFromAmbush(string actor)
	{	
		bool bClear = Test(actor);
		if (bClear)
		{
			if (actor == ww2t.guiActor)
			{
				ww2t.game.PlaySound(2);
			}
			
			Location location = ww2t.map.GetLocationByID(((WW2TWithdrawFromAmbushEvent) ww2tEvent).locationID);
			
			CloseCombatAttack closeCombatAttack = ww2t.scenario.GetCloseCombatAttack(location);
			closeCombatAttack.withdrawFromAmbushDeclared = true;
			
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLocation(closeCombatAttack.location);			
			viewEvent.AddLine();
			viewEvent.AddValue("Withdraw from Ambush denied");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("Loc #" + closeCombatAttack.locationID);
			ww2t.game.vM.Display("ShowEvent", viewEvent);			

			bool addedNewEvent = CloseCombatPhase.TriggerNextWithdrawFromAmbushEvent(ww2t);
			if (!addedNewEvent)
			{
				CloseCombatPhase.TriggerAssignCCSMCEvents(ww2t);		
				CloseCombatPhase.TriggerNextDeclareCCAttacksEvent(ww2t);
			}
			
			ww2tEvent.Free();							
		}
		else
		{			
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}
		
		return bClear;
	}
	
	/**
	 * Ask if actor can execute the rule.
	 */
	public bool Command_AskCanDontWithdrawFromAmbush(string actor, string item)
	{
		ShowTooltip(actor, item);	
		
		return true;
	}
}
