/*
 * Decides whether one good-order leader can rally the broken infantry selected with it, and
 * carries out the rally roll. Test rebuilds the leader, the units to rally, their shared location
 * and the DRM from the current selection on every call. Command_Rally relies on those fields, so
 * it runs Test itself before rolling. Each rolled unit's id goes into the scenario's
 * attempted-rally set, which Test reads to refuse a second attempt. Test_UI and
 * Command_AskCanRally reuse the tooltip that Test leaves behind.
 */
using System.Collections.Generic;
using UnityEngine;

public class RallyRule: AbstractPhaseRule {
    /// <summary>
    /// Sum of the leader's leadership DRM and a -1 for building or wood terrain. It is only valid
    /// after a Test call that returned true.
    /// </summary>
    private int rallyDRM = 0;
    private List<Infantry> infantriesToRally;
    private Leader leaderThatRallies;
    private Location rallyLocation;

    public RallyRule(Phase phase_) : base(phase_) {
        priority = 170;
    }

	public override void IsInitialized() {
		base.IsInitialized ();
	}

	/// <summary>
	/// Enables the Rally button. Only when rallying is possible does it replace the failure tooltip
	/// with one showing the computed DRM.
	/// </summary>
	public override bool  Test_UI (string actor) {
        bool canRally = Test(actor);
		
		if (canRally) {
			vM.Display ("EnableButton", "Rally");
            tooltip = "Rally Unit(s) with DRM " + rallyDRM + " and possibly DM DRM per unit";
		} else {
			vM.Display ("DisableButton", "Rally");			
		}
		
		return canRally;
    }

	public override bool Test(string actor) {
        canDo = base.Test(actor);

        // Cleared before any check, so a failed base test never leaves units, a leader or a DRM
        // from an earlier selection.
        infantriesToRally = new List<Infantry>();
        leaderThatRallies = null;
        rallyLocation = null;
        rallyDRM = 0;

        if((canDo) && (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)) {
            tooltip = Tooltip.TOOLTIP_RALLY_SELECT;
            canDo = false;
        }
        
		if(canDo) {
            foreach(PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(actor, actor)) {
                // Runs even after canDo turns false, because the canDo guard below only skips the
                // rally checks.
                if(playerCounter.IsOffboard()) {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }
                if((canDo) && (playerCounter.Is(typeof(Infantry)))) {
                    Infantry infantry = (Infantry) playerCounter;
                    // Only a leader in good order can lead the rally. A broken leader drops to the
                    // else branch and is handled as a broken unit to rally.
                    if((infantry.Is(typeof(Leader))) && (infantry.IsInGoodOrder())) {
                        Leader leader = (Leader) playerCounter;
                        if(leaderThatRallies == null) {
                            leaderThatRallies = leader;
                            rallyDRM += leaderThatRallies.GetLeadershipDRM();
                            if(rallyLocation == null) {
                                rallyLocation = leaderThatRallies.location;
                            } else {
                                // Unlike the duplicate-leader case this does not break, but the
                                // canDo guard makes the loop skip the remaining rally checks.
                                if(rallyLocation != leaderThatRallies.location) {
                                    tooltip = Tooltip.TOOLTIP_RALLY_SAME_LOCATION;
                                    canDo = false;
                                }
                            }
                        } else {
                            tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                            canDo = false;
                            break;
                        }
                    } else {
                        if(infantry.isBroken) {
                            // Ids are added by Command_Rally, so a unit that has already been
                            // rolled for is refused here.
                            if(ww2t.scenario.infantriesAttemptedRally.Contains(infantry.id)) {
                                tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONCE;
                                canDo = false;
                                break;
                            } else {
                            infantriesToRally.Add(infantry);
                                if(rallyLocation == null) {
                                    rallyLocation = infantry.location;
                                } else {
                                    if(rallyLocation != infantry.location) {
                                        tooltip = Tooltip.TOOLTIP_RALLY_SAME_LOCATION;
                                        canDo = false;
                                    }
                                }
                            }
                        } else {
                            // Any selected good-order infantry other than the rallying leader
                            // blocks the rally.
                            tooltip = Tooltip.TOOLTIP_RALLY_ONLY_BROKEN;
                            canDo = false;
                            break;
                        }
                    }
                }
            }
        }
        
        if(canDo) {
            // Both a rallying leader and at least one broken unit are required; a leader alone or
            // broken units alone fail here.
            if((leaderThatRallies == null) || (infantriesToRally.Count == 0)) {
                tooltip = Tooltip.TOOLTIP_RALLY_SELECT;
                canDo = false;
            }
        }
        
        if(canDo) {
            // Example: a leader with DRM -1 in a building gives a rallyDRM of -2.
            if((rallyLocation.terrain.Is(typeof(Building))) || (rallyLocation.terrain.Is(typeof(Wood)))) {
                rallyDRM--;
            }
        }


		return canDo;
	}

	/// <summary>
	/// Rolls 2d6 for each unit. A 12 means casualty reduction. Otherwise the total of roll,
	/// rallyDRM and any desperation-morale +4 must not exceed the unit's broken morale.
	/// </summary>
	public bool Command_Rally (string actor) {
		bool canRally = Test(actor);
		
		if (canRally) {
            ViewEvent viewEvent = new ViewEvent(rallyLocation);

            int lineToDisplay = viewEvent.AddLine ();
			viewEvent.AddValue (lineToDisplay, "Rally", Color.black);
			viewEvent.AddValue (lineToDisplay, ww2t.scenario.GetNationalityBySide(actor), Color.blue);

            int nrOfCR = 0, nrOfRallied = 0, nrOfNotRallied = 0;
            foreach (Infantry infantryToRally in infantriesToRally) {
                lineToDisplay = viewEvent.AddLine ();

                DiceRoll diceRoll = ww2t.dice.Roll(2);
                int diceResult = diceRoll.sum;
                int desperationMoraleDRM = 0;
                int morale = 0;
                // A 12 fails regardless of modifiers. Morale stays 0, so the line shows "= 0", and
                // the id recorded is that of the reduced unit, if one remains.
                if(diceResult == 12) {
                    infantryToRally.Report (new object[] { ReportEvent.RALLY_FAILED_ID, diceResult, morale });
                    Infantry newInfantry = infantryToRally.CasualtyReduction(false);
                    nrOfCR++;
                    if(newInfantry != null) {
                        ww2t.scenario.infantriesAttemptedRally.Add(newInfantry.id);
                    }

                } else {
                    if(infantryToRally.isDesperationMorale) {
                        desperationMoraleDRM = 4;
                    }

                    // Example: a roll of 7 with rallyDRM -2 gives 5, which rallies a unit with
                    // broken morale 6. Under desperation morale the same roll becomes 9 and fails.
                    morale = diceResult + rallyDRM + desperationMoraleDRM;
                    if(morale <= infantryToRally.brokenMorale) {
                        infantryToRally.Rally ();
						nrOfRallied++;
                        infantryToRally.Report (new object[] { ReportEvent.RALLY_SUCCEEDED_ID, diceResult, morale });
                    } else {
						nrOfNotRallied++;
                        infantryToRally.Report (new object[] { ReportEvent.RALLY_FAILED_ID, diceResult, morale });
                    }
                    // Recorded for success and failure alike, so Test refuses another attempt on
                    // this unit.
                    ww2t.scenario.infantriesAttemptedRally.Add(infantryToRally.id);
                }

                viewEvent.AddValue(lineToDisplay, infantryToRally.GetType().ToString() + " #" + infantryToRally.id +
                    "  Morale " + infantryToRally.brokenMorale + " DR " + diceResult +
                    ((rallyDRM + desperationMoraleDRM) < 0 ? " -" : " +") + Mathf.Abs(rallyDRM + desperationMoraleDRM) + " DRM = ", Color.black);
                viewEvent.AddValue (lineToDisplay, morale.ToString (), Color.black);
            }

            lineToDisplay = viewEvent.AddLine ();
			viewEvent.AddValue (lineToDisplay, "Rallied " + nrOfRallied.ToString() + " Failed " + nrOfNotRallied.ToString() + " CR " + nrOfCR.ToString(), Color.red);

            ww2t.game.vM.Display ("ShowEvent", viewEvent);

			ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
			List<Unit> unitsToCheck = new List<Unit> ();
			// Only the leader is checked for concealment here; the rallied units are not in this
			// list.
			unitsToCheck.Add (leaderThatRallies);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (unitsToCheck, true, false);
			concealmentCheck.RequestRevealEvent (unitsToCheck, actor, ww2t.scenario.GetOtherSide (actor));
            
            // Refreshes the phase buttons, since the rally changed unit states and the
            // attempted-rally set.
            phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
		return canRally;
	}

	public bool Command_AskCanRally(string actor, string item) {
        ShowTooltip (actor, item);
		return true;
	}
}
