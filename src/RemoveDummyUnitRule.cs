/*
 * Takes selected dummy counters off the map during unit setup and gives each one's concealment
 * point back to its setup area. The rule works only while its own setup event is the blocking
 * event. Test accepts a selection only if it is non-empty and every unit in it is a dummy.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveDummyUnitRule: AbstractPhaseRule {
    private WW2TSetupUnitsEvent setupUnitsEvent;
    private List<Dummy> dummies;
    
    public RemoveDummyUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
        priority = 160;
		// The event is required and must be a WW2TSetupUnitsEvent, or the cast throws.
		setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
    }

    public static string REMOVE_DUMMY = "RemoveDummyUnit";

	public override bool  Test_UI (string actor) {
		bool canRemoveDummyUnit = Test(actor);
		
		if (canRemoveDummyUnit) {
			vM.Display ("EnableButton", "Remove\nDummy Unit");
            tooltip = "Create Dummy Unit for 1 Concealment Point";
		} else {
			vM.Display ("DisableButton", "Remove\nDummy Unit");			
		}
		
		return canRemoveDummyUnit;
    }

	public override bool Test(string actor) {
        canDo = base.Test(actor);

        if(canDo) {
            if(ww2t.selection.GetUnits(actor, actor).Count == 0) {
                tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_SELECT;
                canDo = false;
            }
        }

        if(canDo) {
            dummies = new List<Dummy>();
            foreach(Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                // A single non-dummy in the selection fails the whole removal.
                if(unit.Is(typeof(Dummy))) {
                    dummies.Add((Dummy)unit);
                } else {
                    tooltip = Tooltip.TOOLTIP_SETUP_DUMMY_SELECT;
                    canDo = false;
                    break;
                }
            }
        }
        return canDo;
	}

    public override bool IsAnyEventBlocking() {
        // Unlike the base rule, this one is disabled by any other blocking event, and also when no
        // event is blocking.
        if(ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) {
            return false;
        }
        return true;
    }

    public bool Command_RemoveDummyUnit (string actor) {
		bool canRemoveDummyUnit = Test(actor);
		
		if (canRemoveDummyUnit) {
            foreach(Dummy dummy in dummies) {
                // Each dummy returns one point to the setup area named in its setup condition.
                dummy.setupCondition.setupArea.concealmentPoints++;
                dummy.setupCondition.setupArea.Refresh ();
                ww2t.scenario.RemoveCounter (dummy);
            }
            ww2t.inspection.Refresh();
            ww2t.selection.DeselectAllPlayerCounters (actor);
            // Buttons are refreshed only when the acting player is the GUI actor.
            if(actor == ww2t.guiActor) {
                phase.Test_UI(ww2t.guiActor);
            }
		} else {
			Log ();
		}
		return canRemoveDummyUnit;
	}
	
	public bool Command_AskCanRemoveDummyUnit(string actor, string item) {
        ShowTooltip (actor, item);
		return true;
	}
}
