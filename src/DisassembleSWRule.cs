/*
 * Lets a good-order infantry counter dismantle a medium or heavy machine gun it holds. Test
 * requires the selection to contain exactly one Infantry and one SupportWeapon, and caches both
 * for Command_DisassembleSW, which runs Test again before changing anything. When the rule is
 * built with a setup-units event, it stays usable while that event is the blocking one. In the
 * prep fire and defensive fire phases, dismantling counts as a use of the weapon.
 */
using UnityEngine;
using System.Linq;

public class DisassembleSWRule : AbstractPhaseRule
{
	private SupportWeapon sw;
	private Infantry infantry;

	/// <summary>
	/// Set only when the constructor receives an event; that event must then be a
	/// WW2TSetupUnitsEvent, or the cast throws.
	/// </summary>
	private WW2TSetupUnitsEvent setupUnitsEvent;

	/**
	 * Constructor.
	 */
	public DisassembleSWRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base(phase_)
	{
		priority = 180;
		
		if (ww2tEvent_ != null)
		{
			setupUnitsEvent = (WW2TSetupUnitsEvent) ww2tEvent_;
		}
	}
	
	/**
	 * Overridden; calls the base initialization.
	 */
	public override void IsInitialized()
	{
		base.IsInitialized();		
	}	
	
	/**
	 * Overridden for special rules.
	 */
	public override bool IsAnyEventBlocking()
	{
		// Only the stored setup event is exempted; any other blocking event is judged by the base
		// rule.
		if (setupUnitsEvent != null && ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) // allow setup unit events
		{
			return false;
		}
		else
		{
			return base.IsAnyEventBlocking();				
		}
	}

	/**
	 * Test if GUI Actor is able to show the button.
	 */
	public override bool Test_UI(string actor)
	{					    	
		bool bCanDo = Test(actor);
		
    	if (bCanDo)
		{
			vM.Display("EnableButton", "Disassemble\nSupport Weapon");
			tooltip = "Disassemble Support Weapon";
		}
		else
		{
			vM.Display("DisableButton", "Disassemble\nSupport Weapon");
		}	

		return bCanDo;		
	}
	
	/**
	 * Test if actor is able to execute the rule.
	 */
	public override bool Test(string actor)
	{
		canDo = base.Test(actor);
		
		if (canDo)
		{
			sw = null;
			infantry = null;

			// get all selected counters and check
			foreach (PlayerCounter unit in ww2t.selection.GetPlayerCounters(actor, actor))
			{				
			 	if (unit.Is(typeof(Infantry)))
				{
				 	if (infantry != null)
				 	{
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
						canDo = false;
						break;				 		
				 	}
				 	
				 	infantry = (Infantry) unit;
				 	
				 	if (!infantry.IsInGoodOrder())
				    {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER;
						canDo = false;
						break;				    
				    }
				}
				else if (unit.Is(typeof(SupportWeapon)))
				{
					if (sw != null)
					{
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
						canDo = false;
						break;				 		
					}
				 	
				 	sw = (SupportWeapon) unit;
				 	
				 	if (!sw.Is(typeof(MediumMachineGun)) && !sw.Is(typeof(HeavyMachineGun)))
				    {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_TYPE;
						canDo = false;
						break;				    
				    }
				 	
				 	if (sw.nationality == Scenario.NATIONALITY_RUSSIAN)
				    {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_NATIONALITY;
						canDo = false;
						break;				    
				    }
				 	
				 	if (sw.isDismantled)
				    {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_ALREADY;
						canDo = false;
						break;				    
				    }				 	
				}
			}
			
			if (canDo)
			{
				if (infantry == null || sw == null)
				{
					tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
					canDo = false;					
				}				
			}
			
			// Possession is checked only once both counters are known, so infantry and sw are not
			// null here.
			if (canDo && !infantry.supportWeapons.Contains(sw))
			{
				tooltip = Tooltip.TOOLTIP_DISASSEMBLE_POSSESSION;
				canDo = false;					
			}

			if (canDo)
			{
				if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || 
					ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
				{
					int swUsageCount = infantry.supportWeaponsUsed.Count;
					// An SMC or half squad with one weapon already used, or a squad with two,
					// cannot dismantle during these phases.
					if (infantry.Is(typeof(SMC)) && swUsageCount == 1
						|| (infantry.Is(typeof(HalfSquad)) && swUsageCount == 1)
						|| (infantry.Is(typeof(Squad)) && swUsageCount == 2))
					{
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_USAGE_COUNT;
						canDo = false;						
					}
				    
					if (canDo && infantry.IsOffboard())
				    {
						tooltip = Tooltip.TOOLTIP_OFFBOARD;
						canDo = false;						
				    }
				}
			}
		}

		return canDo;		
	}
	
	/**
	 * Execute the rule.
	 */
	public bool Command_DisassembleSW(string actor)
	{	
		bool bClear = Test(actor);
		if (bClear)
		{
			// The weapon is removed while still assembled, its flag is changed, and then it is
			// added back, so the infantry holds the dismantled weapon afterwards.
			infantry.RemoveSupportWeapon(sw);			
			sw.isDismantled = true;
			infantry.AddSupportWeapon(sw);
			sw.Refresh();
						
			if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || 
				ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)
			{
				// In these fire phases, dismantling uses up one of the infantry's weapon uses,
				// which counts against the limit checked in Test.
				infantry.UseSupportWeapon(sw);
			}	
			
			phase.Test_UI(ww2t.guiActor);
		}
		else
		{			
			Log();
		}
		
		// Also returns true when the current phase is no longer this rule's phase, even if Test
		// failed.
		return bClear || phase != ww2t.scenarioPlayer.GetCurrentPhase();
	}
	
	/**
	 * Ask if actor can execute the rule.
	 */
	public bool Command_AskCanDisassembleSW(string actor, string item)
	{
		ShowTooltip(actor, item);	
		
		return true;
	}
}
