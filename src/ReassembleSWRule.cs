/*
 * Lets one good-order infantry unit put back together a dismantled support weapon that it
 * possesses. Test picks exactly one infantry and one support weapon out of the actor's selection
 * and ignores other counters. Command_ReassembleSW calls Test again and reuses those fields. In
 * Prep Fire and Defensive Fire the reassembly also marks the weapon used, and Test refuses it once
 * the unit's use limit is reached. An optional setup event passed to the constructor lets the rule
 * work while that event blocks others.
 */
using UnityEngine;

public class ReassembleSWRule: AbstractPhaseRule {
    private SupportWeapon sw;
    private Infantry infantry;
    private WW2TSetupUnitsEvent setupUnitsEvent;

    /// <summary>
    /// The event is optional. When it is given, it must be a WW2TSetupUnitsEvent or the cast
    /// throws.
    /// </summary>
    public ReassembleSWRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base(phase_) {
        priority = 180;
        if(ww2tEvent_ != null) {
            setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
        }
    }

	public override void IsInitialized() {
		base.IsInitialized ();
	}

    public override bool IsAnyEventBlocking() {
        // events of this type blocks all except setup ones
        if((setupUnitsEvent != null) && (ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent)) {
            return false;
        }
        return base.IsAnyEventBlocking();
    }

    public override bool  Test_UI (string actor) {
		bool canReassembleSW = Test(actor);
		
		if (canReassembleSW) {
			vM.Display ("EnableButton", "Reassemble\nSupport Weapon");
            tooltip = "Reassemble Support Weapon";
		} else {
			vM.Display ("DisableButton", "Reassemble\nSupport Weapon");			
		}
		
		return canReassembleSW;
    }

	public override bool Test(string actor) {
        canDo = base.Test (actor);

        if(canDo) {
            // Reset only when the base test passes, so after a base failure the fields keep their
            // previous values.
            sw = null;
            infantry = null;
		    foreach (PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(actor, actor)) {
                if(playerCounter.Is (typeof(Infantry))) {
                    // A second infantry or a second weapon in the selection makes the choice
                    // ambiguous, so Test fails.
                    if(infantry != null) {
                        tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                        canDo = false;
                        break;
                    }
                    infantry = (Infantry)playerCounter;
                    if(!infantry.IsInGoodOrder()) {
                        tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER;
                        canDo = false;
                        break;
                    }
                } else {
                    if(playerCounter.Is (typeof(SupportWeapon))) {
                        if(sw != null) {
                            tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                            canDo = false;
                            break;
                        }
                        sw = (SupportWeapon)playerCounter;
                        if(!sw.isDismantled) {
                            tooltip = Tooltip.TOOLTIP_ASSEMBLE_ALREADY;
                            canDo = false;
                            break;
                        }
                    }
                }
            }
        }

        if(canDo) {
            if((infantry == null) || (sw == null)) {
                tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
                canDo = false;
            }
        }

        if(canDo) {
            // Only a weapon already held by the chosen infantry can be reassembled.
            if(!infantry.supportWeapons.Contains(sw)) {
                tooltip = Tooltip.TOOLTIP_DISASSEMBLE_POSSESSION;
                canDo = false;
            }
        }
        
        if(canDo) {
            if((ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE)||
               (ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)) {
                int firingCount = infantry.supportWeaponsUsed.Count;
                // Example: a Squad that has already used two weapons this phase is refused, as is
                // an SMC or half squad that has used one.
                if((infantry.Is(typeof(SMC))&&(firingCount == 1))||
                   (infantry.Is(typeof(HalfSquad))&&(firingCount == 1))||
                   (infantry.Is(typeof(Squad))&&(firingCount == 2))) {
                    tooltip = Tooltip.TOOLTIP_DISASSEMBLE_USAGE_COUNT;
                    canDo = false;
                }

                // The offboard check applies only in these two fire phases.
                if((canDo) && (infantry.IsOffboard())) {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                }
            }
        }

        return canDo;
    }

	public bool Command_ReassembleSW (string actor) {
		bool canReassembleSW = Test(actor);
		
		if (canReassembleSW) {
            // The weapon is removed, flagged assembled and added back, so AddSupportWeapon sees it
            // with isDismantled already false.
            infantry.RemoveSupportWeapon (sw);
            sw.isDismantled = false;
            infantry.AddSupportWeapon (sw);
            sw.Refresh ();

            if((ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE) || (ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE)) {
                // Marks the weapon used in the same two phases where Test limits support weapon
                // use.
                infantry.UseSupportWeapon (sw);
            }

            phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
		// Also reports true when this rule's phase is no longer the current one, even if Test
		// failed.
		return canReassembleSW || phase != ww2t.scenarioPlayer.GetCurrentPhase();
	}
	
	public bool Command_AskCanReassembleSW(string actor, string item) {
        ShowTooltip (actor, item);
		return true;
	}
}
