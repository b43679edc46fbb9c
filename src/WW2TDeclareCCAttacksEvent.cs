/*
 * Runs a blocking step in which one side declares close combat attacks. While blocking, it adds
 * four rules to the current phase once, makes the stored side the scenario actor and enables the
 * declaration menu for that side. Free undoes all of this in turn: it removes the rules, unblocks
 * the event, restores the previous actor and refreshes the phase. Display lists either every
 * unresolved close combat location or the single location held in locationID.
 */
using UnityEngine;

public class WW2TDeclareCCAttacksEvent : WW2TEvent {

	public int locationID;
	public string actor;

	/// <summary>
	/// Sentinel for locationID. With this value, Display lists all unresolved close combat attacks
	/// instead of naming one location.
	/// </summary>
	public static int NO_LOCATION_SET = - 1;

	//Rules
	CloseCombatRule closeCombatRule;
	AssignUnitToCCGroupRule assignUnitToCCGroupRule;
	SwitchCCAttackModeRule switchCCAttackModeRule;
	WithdrawFromMeleeRule withdrawFromMeleeRule;

	/// <summary>
	/// Guards AddRules so that repeated Block calls do not add the same four rules to the phase
	/// twice.
	/// </summary>
	bool haveRulesBeenAdded;
			
	public WW2TDeclareCCAttacksEvent() : base() { } 
	public WW2TDeclareCCAttacksEvent(bool isBlocking_, string previousActor_, string actor_, int locationID_) : base(isBlocking_, previousActor_) {
		haveRulesBeenAdded = false;
		actor = actor_;
		locationID = locationID_;	
	}
	
	public override void IsInitialized() {
		base.IsInitialized();		
		// Marks the event as not yet displayed again. Display sets the flag back once it has shown
		// the panel.
		hasBeenDisplayed = false;
	}
	
	//The event is blocking;
	public override void Block() {
		if (isBlocking) {			
			if (!haveRulesBeenAdded) { AddRules(); }
			ww2t.scenario.actor = actor;
			// The flag tells the view whether the local GUI side is the side that now has to act.
			vM.Display("EnableEventDeclareCCAttacks", new object[] { ww2t.scenario.actor == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	void AddRules() {
		// Each rule is built with the current phase and this event and is kept in a field, so that
		// Free can later remove the same instances.
		closeCombatRule = new CloseCombatRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(closeCombatRule);
		assignUnitToCCGroupRule = new AssignUnitToCCGroupRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(assignUnitToCCGroupRule);
		switchCCAttackModeRule = new SwitchCCAttackModeRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(switchCCAttackModeRule);
		withdrawFromMeleeRule = new WithdrawFromMeleeRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(withdrawFromMeleeRule);
		haveRulesBeenAdded = true;
	}

	public override void Free() {
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(closeCombatRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(assignUnitToCCGroupRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(switchCCAttackModeRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(withdrawFromMeleeRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		// Block overwrote the scenario actor with this event's actor, so the previous actor is
		// restored only after the rules are gone and the event is unblocked.
		ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
	
	public override void Display() {
		if (isBlocking) {
			ViewEvent ve = new ViewEvent();
			ve.AddLine();
			ve.AddValue("Declare CC Attacks", Color.white);			
			ve.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
			ve.AddLine();
			// With no location set, every unresolved attack is offered as a choice. Resolved ones
			// are skipped.
			if (locationID == NO_LOCATION_SET) {
				ve.AddValue("Declare a CC Attack in one of the Locations", Color.yellow);
				ve.AddLine();
				foreach (CloseCombatAttack cca in ww2t.scenario.closeCombatAttacks) {
					if (!cca.isResolved) {
						ve.AddValue("Loc #" + cca.locationID);
						ve.AddLocation(ww2t.map.GetLocationByID(cca.locationID));
                    }
                }
			} else {
				ve.AddLocation(ww2t.map.GetLocationByID(locationID));
				ve.AddValue("Declare your CC Attack in Loc #" + locationID, Color.yellow);
			}

			ww2t.game.vM.Display("ShowEventColored", new object[] { ve, Game.EVENT_RED });
		}						
		hasBeenDisplayed = true;		
	}
}
