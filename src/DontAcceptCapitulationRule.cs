/**
 * A rule is an entity which may perform an action on a counter or a location.
 * Therefore, a rule encapsulates a command. Each rule monitors phase flow and raises (input) events. 
 * Each phase controller has a set of phase rules and manages the input events.
 */
public class DontAcceptCapitulationRule : AbstractPhaseRule
{
	public DontAcceptCapitulationRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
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
			vM.Display("EnableButton", "Don't accept Capitulation");
			tooltip = "Don't accept your opponent's capitulation. Match will continue.";
		}
		else
		{
			vM.Display("DisableButton", "Don't accept Capitulation");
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
	public bool Command_DontAcceptCapitulation(string actor)
	{	
		bool bClear = Test(actor);
		if (bClear)
		{
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLine();
			viewEvent.AddValue("Capitulation not accepted");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
			viewEvent.AddLine();
			ww2t.game.vM.Display("ShowEvent", viewEvent);			

			ww2tEvent.Free();							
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
	public bool Command_AskCanDontAcceptCapitulation(string actor, string item)
	{
		ShowTooltip(actor, item);	
		
		return true;
	}
}
