/*
 * Merges two matching half squads into a squad under a good-order leader in the same location.
 * Test requires the actor's selection to hold exactly those three units. It stores the leader and
 * the half squads for Command_RecombineHalfSquad, which calls Test again before merging. Units
 * whose ids are in the scenario's attempted-recombine set are refused, and the new squad's id is
 * added to that set after a merge. The leader and the new squad then go through concealment
 * checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecombineHalfSquadRule: AbstractPhaseRule {
    private List<HalfSquad> halfSquads;
    private Leader leader;

    public RecombineHalfSquadRule(Phase phase_) : base(phase_) {
        priority = 170;
    }

	public override void IsInitialized() {
		base.IsInitialized ();
	}

	public override bool  Test_UI (string actor) {
		bool canRecombineHalfSquad = Test(actor);
		
		if(canRecombineHalfSquad) {
			vM.Display ("EnableButton", "Recombine\nHalf Squad");
            tooltip = "Recombine Half Squads as their sole action";
		} else {
			vM.Display ("DisableButton", "Recombine\nHalf Squad");			
		}
		
		return canRecombineHalfSquad;
    }

	public override bool Test(string actor) {
        canDo = base.Test(actor);
        
        // Reset on every call, even when the base test fails, so the command never works from a
        // stale pair.
        halfSquads = new List<HalfSquad>();
        leader = null;
        if(canDo) {
            string halfSquadClazz = string.Empty;
            string halfSquadVariant = string.Empty;
            // Iterates the selected units, not all player counters, so the count checked below is
            // the number of selected units.
            foreach(PlayerCounter playerCounter in ww2t.selection.GetUnits(actor, actor)) {
                if(playerCounter.IsOffboard()) {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }
                if((canDo)&&(playerCounter.Is (typeof(Infantry)))) {
                    // Leader is tested before HalfSquad, so a leader counter is never collected as
                    // a half squad.
                    if(playerCounter.Is (typeof(Leader))) {
                        if(leader != null) {
                            tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                            canDo = false;
                            break;
                        }
                        leader = (Leader)playerCounter;
                        if(!leader.IsInGoodOrder()) {
                            tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_LEADER_GOOD_ORDER;
                            canDo = false;
                            break;
                        }
                        // A leader whose id is in the attempted-recombine set cannot lead another
                        // recombination.
                        if(ww2t.scenario.infantriesAttemptedRecombine.Contains(leader.id)) {
                            tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE;
                            canDo = false;
                            break;
                        }
                    } else {
                        if(playerCounter.Is (typeof(HalfSquad))) {
                            HalfSquad halfSquad = (HalfSquad)playerCounter;
                            if(!halfSquad.IsInGoodOrder()) {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_SQUAD_GOOD_ORDER;
                                canDo = false;
                                break;
                            }
                            if(ww2t.scenario.infantriesAttemptedRecombine.Contains(halfSquad.id)) {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE;
                                canDo = false;
                                break;
                            }
                            // The first half squad fixes the class and variant, and every later
                            // one must match both. Two half squads of different kinds therefore
                            // cannot merge.
                            if(halfSquadClazz == string.Empty) {
                                halfSquadClazz = halfSquad.clazz;
                                halfSquadVariant = halfSquad.variant;
                            } else {
                                if((halfSquad.clazz != halfSquadClazz)||(halfSquad.variant != halfSquadVariant)) {
                                    tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_CLAZZ;
                                    canDo = false;
                                    break;
                                }
                            }
                            halfSquads.Add(halfSquad);
                        }
                    }
                }
            }
        }
        if(canDo) {
            // Infantry that is neither a leader nor a half squad is skipped by the loop but still
            // counted here, so it fails the selection. Example: a leader, two half squads and a
            // squad give a count of 4.
            if((ww2t.selection.GetUnits(actor, actor).Count != 3)||(halfSquads.Count != 2)||(leader == null)) {
                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_SELECT;
                canDo = false;
            }
        }
        if(canDo) {
            foreach(HalfSquad halfSquad in halfSquads) {
                // The half squads are compared only with the leader's location; matching the
                // leader also puts them in one location together.
                if(halfSquad.location != leader.location) {
                    tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_LOCATION;
                    canDo = false;
                    break;
                }
            }
        }

		return canDo;
	}

	public bool Command_RecombineHalfSquad (string actor) {
		bool canRecombineHalfSquad = Test(actor);
		
		if (canRecombineHalfSquad) {
            // The first half squad is recombined with the second. The returned squad is used for
            // the id record and the concealment checks.
            Squad squad = halfSquads[0].Recombine(halfSquads[1]);
            vM.Log ("Half Squads recombined into Squad # " + squad.id);
            // Recording the new squad's id puts it in the set that Test reads.
            ww2t.scenario.infantriesAttemptedRecombine.Add(squad.id);

            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
			List<Unit> unitsToCheck = new List<Unit> ();
			unitsToCheck.Add (leader);
			unitsToCheck.Add(squad);
			// Concealment is checked for both the leader and the new squad, and a reveal event is
			// requested toward the other side.
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (unitsToCheck, true, false);
			concealmentCheck.RequestRevealEvent (unitsToCheck, actor, ww2t.scenario.GetOtherSide (actor));
            
            phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
		return canRecombineHalfSquad;
	}
	
	public bool Command_AskCanRecombineHalfSquad(string actor, string item) {
        ShowTooltip (actor, item);
		return true;
	}
}
