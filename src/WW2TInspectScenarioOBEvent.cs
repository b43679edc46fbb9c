/*
 * Runs a blocking step in which one side inspects the scenario order of battle until it ends the
 * inspection. Block adds a single end-inspection rule once, makes the inspecting side the actor
 * and enables the menu. Free removes the rule, unblocks the event and refreshes the phase.
 */
using UnityEngine;

public class WW2TInspectScenarioOBEvent : WW2TEvent {

	public string againstSide;
	public string bySide;
	
	//Rules
	EndInspectionRule endInspectScenarioOBRule;

	bool haveRulesBeenAdded;

	public WW2TInspectScenarioOBEvent() : base() { } 
	/// <summary>
	/// The previous actor is empty, and Free does not reset scenario.actor, so the actor stays the
	/// side set in Block.
	/// </summary>
	public WW2TInspectScenarioOBEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty) {
		bySide = bySide_;
		haveRulesBeenAdded = false;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		// The opposing side is derived from bySide on every initialization rather than stored by
		// the constructor.
		againstSide = ww2t.scenario.GetOtherSide(bySide);
		hasBeenDisplayed = false;		
	}

	//The event is blocking;
	public override void Block() {
		if (isBlocking) {
			if (!haveRulesBeenAdded) { AddRules(); }
			ww2t.scenario.actor = bySide;
			vM.Display("EnableEventInspectScenarioOBMenu", new object[] { bySide == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	void AddRules() {
		endInspectScenarioOBRule = new EndInspectionRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(endInspectScenarioOBRule);
		haveRulesBeenAdded = true;
	}

	public override void Free() {
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(endInspectScenarioOBRule);
		ww2t.scenarioPlayer.UnblockEvent(this);		
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
	
	public override void Display() {
				
		// The panel is anchored to the location of hex (0, 0).
		ViewEvent ve = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
		ve.AddLine();
		ve.AddValue("Inspect Scenario OB", Color.white);
		ve.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
		ve.AddLine();
		ve.AddValue("End inspection to continue", Color.yellow);
		ww2t.game.vM.Display("ShowEventColored", new object[] { ve, Game.EVENT_RED });
		hasBeenDisplayed = true;
	}
}
