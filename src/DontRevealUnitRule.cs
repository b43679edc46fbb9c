/**
 * A rule is an entity which may perform an action on a counter or a location.
 * Therefore, a rule encapsulates a command. Each rule monitors phase flow and raises (input) events. 
 * Each phase controller has a set of phase rules and manages the input events.
 */
public class DontRevealUnitRule : AbstractPhaseRule
{
	public DontRevealUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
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
			vM.Display("EnableButton", "Skip Reveal");
			tooltip = "Do not reveal a Unit";
		}
		else
		{
			vM.Display("DisableButton", "Skip Reveal");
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
	public bool Command_DontRevealUnit(string actor)
	{	
		bool bClear = Test(actor);
		if (bClear)
		{
			if (actor == ww2t.guiActor)
			{
				ww2t.game.PlaySound(2);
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
	public bool Command_AskCanDontRevealUnit(string actor, string item)
	{
		ShowTooltip(actor, item);	
		
		return true;
	}
}
