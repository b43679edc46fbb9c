using UnityEngine;

public class CreateDummyUnitRule : AbstractPhaseRule
{
	public static string CREATE_DUMMY = "CreateDummyUnit";
	
	private WW2TSetupUnitsEvent setupUnitsEvent;
	private Location location;
	private SetupArea setupArea;
	
	/**
	 * Constructor.
	 */
	public CreateDummyUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		priority = 160;
		setupUnitsEvent = (WW2TSetupUnitsEvent) ww2tEvent_;
	}
	
	/**
	 * Test if GUI Actor is able to show the button.
	 */ 
	public override bool Test_UI(string actor)
	{					    	
		bool bCanDo = Test(actor);
		
    	if (bCanDo)
		{
			vM.Display("EnableButton", "Create\nDummy Unit");
			tooltip = "Create Dummy Unit for 1 Concealment Point";
		}
		else
		{
			vM.Display("DisableButton", "Create\nDummy Unit");
		}	

		return bCanDo;		
	}
	
	/**
	 * Test if actor is able to execute this rule.
	 */
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		
		if (canDo && ww2t.selection.GetLocations(actor).Count != 1)
		{
			tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_LOCATION;
			canDo = false;
		}
		
		if (canDo)
		{
			location = ww2t.selection.GetLocations(actor)[0];
			if (ww2t.selection.GetSetupArea(actor) == null)
			{
				tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_AREA;
				canDo = false;
			}				
		}
		
		if (canDo)
		{
			setupArea = ww2t.selection.GetSetupArea(actor);
			if (setupArea.concealmentPoints == 0)
			{
				tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_POINTS;
				canDo = false;						
			}
		}

		return canDo;		
	}
	
	/**
	 * Overridden for some rules.
	 */
	public override bool IsAnyEventBlocking()
	{
		if (ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) // allow setup unit events
		{
			return false;
		}
		else
		{
			return true;				
		}
	}
	
	/**
	 * Execute the rule.
	 */
	public bool Command_CreateDummyUnit(string actor)
	{	
		bool bClear = Test(actor);
		if (bClear)
		{
			SetupCondition sc = new SetupCondition(0, 0, setupArea.id);
			Dummy dummy = new Dummy(ww2t.scenario.GetNationalityBySide(actor), actor, location.id, sc);
			dummy.Hide();
			ww2t.scenario.AddCounter(dummy);		
			dummy.ResetMovement();
			
			setupArea.concealmentPoints--;
			setupArea.Refresh();
			
			if (actor == ww2t.guiActor)
			{
				phase.Test_UI(ww2t.guiActor);					
			}	
		}
		else
		{
			Log();
		}
		
		return bClear;
	}
	
	/**
	 * Ask if actor can execute the rule?
	 */
	public bool Command_AskCanCreateDummyUnit(string actor, string item)
	{
		ShowTooltip(actor, item);	
		
		return true;
	}
}
