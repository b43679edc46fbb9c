/*
 * Lets one infantry unit try to pick up an unpossessed support weapon in its location with a
 * single die roll. Test picks one infantry and one weapon from the actor's selection and builds
 * the DRM. In the Movement Phase it also builds the moving-stack query. Command_RecoverSW runs
 * Test again and uses those fields. Each infantry-and-weapon pair gets one attempt, recorded
 * before the roll. In the Movement Phase the attempt costs 1 MF through the moving stack and
 * queues residual-fire and MF-expenditure events; in other phases only concealment is checked.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecoverSWRule: AbstractPhaseRule {
    private Infantry recoveringInfantry;
    private SupportWeapon recoveredSupportWeapon;
    /// <summary>
    /// Built afresh in Test. It holds the CX modifier when the infantry is exhausted, and its
    /// result is both shown in the tooltip and added to the roll.
    /// </summary>
    private DRM drm;
    /// <summary>
    /// Only set in the Movement Phase, where the command passes it to GetMovingStack.
    /// </summary>
    private MovingStackQuery movingStackQuery;
    private List<Unit> movingUnits;

    public RecoverSWRule(Phase phase_) : base(phase_) {
        priority = 180;
    }

	public override void IsInitialized() {
		base.IsInitialized ();
	}

	public override bool  Test_UI (string actor) {
		bool canRecoverSW = Test(actor);
		
		if(canRecoverSW) {
			vM.Display ("EnableButton", "Recover\nSupport Weapon");
            tooltip = "Recover with dr < 6 with DRM " + drm.result + ", MF 1 in Movement Phase";
        } else {
			vM.Display ("DisableButton", "Recover\nSupport Weapon");			
		}
		
		return canRecoverSW;
    }

	public override bool Test(string actor) {
        canDo = base.Test (actor);

        // The selection is queried by actor alone, so it can include a weapon owned by another
        // side. Ownership of the infantry is checked separately below.
        if((canDo)&&(ww2t.selection.GetPlayerCounters(actor).Count == 0)) {
            tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
            canDo = false;
        }

        if(canDo) {
            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor);
            recoveringInfantry = null;
            recoveredSupportWeapon = null;
            drm = new DRM();
            foreach(PlayerCounter playerCounter in playerCounters) {
                if(playerCounter.IsOffboard()) {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }
                // Counters that are neither infantry nor support weapons are ignored.
                if(playerCounter.Is (typeof(Infantry))) {
                    if(recoveringInfantry != null) {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                        canDo = false;
                        break;
                    }
                    recoveringInfantry = (Infantry)playerCounter;
                    if(recoveringInfantry.isExhausted) {
                        // The modifier is added before the good-order check, but a failed check
                        // ends Test anyway.
                        drm.SetModifier(DRModifier.CX());
                    }
                    if((recoveringInfantry.isPinned)||(!recoveringInfantry.IsInGoodOrder())) {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_GOOD_ORDER;
                        canDo = false;
                        break;
                    }
                    if(phase.GetType() == typeof(MovementPhase)) {
                        // Recovery costs 1 MF in the Movement Phase, so the unit needs at least
                        // that much.
                        if(recoveringInfantry.GetMFWithWouldBeBonuses() < 1) {
                            tooltip = Tooltip.TOOLTIP_RECOVER_SW_MF;
                            canDo = false;
                            break;
                        }

                        // An assaulting unit with exactly 1 MF would have none left after paying
                        // for the recovery, so it is refused.
                        if((recoveringInfantry.isAssaulting)&&(recoveringInfantry.GetMFWithWouldBeBonuses() - 1 == 0)) {
                            tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
                            canDo = false;
                            break;
                        }
                   }
                } else if(playerCounter.Is (typeof(SupportWeapon))) {
                    if(recoveredSupportWeapon != null) {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                        canDo = false;
                        break;
                    }
                    recoveredSupportWeapon = (SupportWeapon)playerCounter;
                    // A weapon already held by any unit cannot be recovered.
                    if(recoveredSupportWeapon.isPossessed) {
                        tooltip = Tooltip.TOOLTIP_RECOVER_SW_MUST_BE_UNPOSSESSED;
                        canDo = false;
                        break;
                    }
                }
            }
            
            if(canDo) {
                if((recoveringInfantry == null)||(recoveredSupportWeapon == null)) {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_INFANTRY_UNIT_AND_SW;
                    canDo = false;
                }
            }
            if(canDo) {
                if(recoveringInfantry.location != recoveredSupportWeapon.location) {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_LOCATION;
                    canDo = false;
                }
            }
            if(canDo) {
                // Only the infantry must belong to the actor; the weapon may belong to the other
                // side.
                if(recoveringInfantry.owner != actor) {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_NOT_OWN_UNIT;
                    canDo = false;
                }
            }
            if(canDo) {
                // Limits attempts to one per infantry-and-weapon pair. The same unit may still try
                // a different weapon, and another unit may try this one.
                KeyPair pair = new KeyPair(recoveringInfantry.id, recoveredSupportWeapon.id);
                if(ww2t.scenario.infantryRecoveryAttempts.Contains(pair)) {
                    tooltip = Tooltip.TOOLTIP_RECOVER_SW_SELECT_UNUSED_INFANTRY;
                    canDo = false;
                }
            }
            
            if((phase.GetType() == typeof(MovementPhase)) && (canDo != false)) {
                movingUnits = new List<Unit>();
                movingUnits.Add(recoveringInfantry);
                movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
                // A stack that mixes new and old units is refused, unless only non-movement MF has
                // been spent.
                if(movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                    canDo = false;
                } else {
                    MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                    if(bypassStack != null) {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                        canDo = false;
                    } else {
                        // Reset on the stored query, which the command later passes to
                        // GetMovingStack.
                        if(movingStackQuery.isSubStack) {
                            movingStackQuery.isSubStack = false;
                        }
                        MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                        if(dashStack != null) {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                            canDo = false;
                        }
                    }
                }
            }

        }

		return canDo;
	}

	public bool Command_RecoverSW(string actor) {
		bool canRecoverSW = Test(actor);
		
		if(canRecoverSW) {
            ViewEvent viewEvent = new ViewEvent(recoveringInfantry.location);
            int row = viewEvent.AddLine();
            viewEvent.AddValue ("Recover SW", Color.black);
            viewEvent.AddValue (ww2t.scenario.GetNationalityBySide(actor), Color.blue);

            row = viewEvent.AddLine();
            KeyPair keyPair = new KeyPair(recoveringInfantry.id, recoveredSupportWeapon.id);
            // Recorded before rolling, so a failed roll also uses up this pair's attempt.
            ww2t.scenario.infantryRecoveryAttempts.Add(keyPair);
            int rollResult = ww2t.dice.Roll(1).sum;
            float finalResult = rollResult + drm.result;
            viewEvent.AddValue(recoveringInfantry.GetType().ToString() + " #" + recoveringInfantry.id +
                "  dr " + rollResult + ((drm.result < 0) ? " -" :" +") + Mathf.Abs(drm.result) + " DRM = ", Color.black);
            viewEvent.AddValue(finalResult.ToString(), Color.black);
            row = viewEvent.AddLine();
            // Success needs a modified result below 6. Example: a roll of 5 with DRM 0 succeeds,
            // while the same roll with DRM +1 gives 6 and fails.
            if(finalResult < 6) {
                // deselect SW if it is assigned to other player, can create problem for multiple selection deselection for SW recovery
                if(recoveringInfantry.owner != recoveredSupportWeapon.owner) {
                    // The weapon is dropped from both the owner's and the actor's selection before
                    // it changes hands.
                    ww2t.selection.DeselectPlayerCounter(recoveredSupportWeapon.owner, recoveredSupportWeapon);
                    ww2t.selection.DeselectPlayerCounter(actor, recoveredSupportWeapon);
                }
                recoveredSupportWeapon.RecoverByInfantry(recoveringInfantry);
                viewEvent.AddValue("Successfully recovered SW # " + recoveredSupportWeapon.id.ToString(), Color.red);
                vM.Log ("SW recovered by infantry: " + recoveringInfantry.id + " with original/final dr of " + rollResult + "/" + finalResult);
            } else {
                viewEvent.AddValue("Recovery failed of SW # " + recoveredSupportWeapon.id.ToString(), Color.red);
                vM.Log ("SW recovery attempt failed with original/final dr of " + rollResult + "/" + finalResult);
            }
            ww2t.game.vM.Display ("ShowEvent", viewEvent);

            if(phase.GetType() == typeof(MovementPhase)) {
				MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, recoveringInfantry.location);
				// Spends 1 MF in place, since the infantry moves to its own location.
				recoveringInfantry.Move (1, recoveringInfantry.location);
				recoveringInfantry.Refresh ();
				movingStack.RecoverSW (recoveringInfantry.location, 1);
                ww2t.inspection.Refresh();
	            
				ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
				concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits (), true, false);
				concealmentCheck.RequestRevealEvent (movingStack.GetUnits (), actor, ww2t.scenario.GetOtherSide (actor));

                // Both residual-fire events are non-blocking and tied to the attacker and this
                // location. The MF-expenditure event queued after them is blocking.
                ww2t.scenario.QueueEvent (new WW2TResidualFirepowerEvent (WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, recoveringInfantry.location));
                ww2t.scenario.QueueEvent (new WW2TFireLaneResidualFirepowerEvent (WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, recoveringInfantry.location));
                ww2t.scenario.QueueEvent (new WW2TMFExpenditureInMovementPhaseEvent (WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Recover SW (MF spent)", recoveringInfantry.location, recoveringInfantry.location, 1));

            } else {
				// Outside the Movement Phase no MF is spent, and only the infantry itself is
				// checked for concealment.
				List<Unit> unitsToCheck = new List<Unit> ();
                unitsToCheck.Add (recoveringInfantry);
				ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(unitsToCheck, true, false);
				concealmentCheck.RequestRevealEvent (unitsToCheck, actor, ww2t.scenario.GetOtherSide (actor));            	
            }

            phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
		// Also reports true when this rule's phase is no longer the current one, even if Test
		// failed.
		return canRecoverSW || phase != ww2t.scenarioPlayer.GetCurrentPhase();
	}
	
	public bool Command_AskCanRecoverSW(string actor, string item) {
        ShowTooltip (actor, item);
		return true;
	}
}
