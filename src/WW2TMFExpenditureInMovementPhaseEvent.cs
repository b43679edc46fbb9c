/*
 * Represents an attacker's move from one location to another with its MF cost and, while blocking,
 * hands control to the defender. Block adds first-fire, fire-lane first-fire, DC-throw and pass
 * rules to the current phase once; in hotseat play it also adds a pass-to-other-player rule. Free
 * removes those rules, clears any fire lanes declared during the event, unblocks it and restores
 * the previous actor. Locations and support weapons are stored as ids and rebuilt in
 * IsInitialized, which must run before Block, Display or Free.
 */
using System.Collections.Generic;
using UnityEngine;

    
public class WW2TMFExpenditureInMovementPhaseEvent : WW2TEvent {
	
	public string movementType;
	public int originLocationID;
	public int targetLocationID;
	
	public float mf;
	
	/// <summary>
	/// Ids mirror supportWeaponsDeclaredFireLanes so the object list can be rebuilt in
	/// IsInitialized; AddSWDeclaredFireLane keeps both in step.
	/// </summary>
	public List<int> supportWeaponsDeclaredFireLaneIDs;
		
	private PassRule passRule;
	private FirstFireRule defensiveFirstFireRule;
    private FirstFireWithFireLaneRule defensiveFirstFireWithFireLaneRule;
	private ThrowDCRule throwDCRule;
	private PassOtherPlayerRule passOtherPlayerRule;
	
	/// <summary>
	/// Guards AddRules so repeated Block calls do not register the same rules on the phase twice.
	/// </summary>
	private bool haveRulesBeenAdded;

	private MovingStack movingStack;
	private Location targetLocation;
	
	public List<SupportWeapon> supportWeaponsDeclaredFireLanes;
	
	public WW2TMFExpenditureInMovementPhaseEvent () {}
	
	public WW2TMFExpenditureInMovementPhaseEvent (bool isBlocking_, string previousActor_,
		string movementType_, Location originLocation_, Location targetLocation_, float mf_) :
		base (isBlocking_, previousActor_) {

		movementType = movementType_;

		originLocationID = originLocation_.id;
		targetLocationID = targetLocation_.id;
		
		targetLocation = targetLocation_;

		mf  = mf_;
		
		haveRulesBeenAdded = false;
		
		supportWeaponsDeclaredFireLaneIDs = new List<int>();
	}
	
	public override void IsInitialized () {
		base.IsInitialized ();
		targetLocation = ww2t.map.GetLocationByID (targetLocationID);
		// Display calls GetUnits on this stack without a null check, so a moving stack must exist
		// at the target location when the event is initialized.
		movingStack = ww2t.scenario.GetLastMovingStackAtLocation (targetLocation);
		// A fresh list is built from the stored ids, so any SupportWeapon references held before
		// initialization are replaced.
		supportWeaponsDeclaredFireLanes = new List<SupportWeapon>();
		foreach (int swID in supportWeaponsDeclaredFireLaneIDs) 
			supportWeaponsDeclaredFireLanes.Add ((SupportWeapon) ww2t.GetCounterByID(swID));
		hasBeenDisplayed = false;
	}

	public override void Block () {
		if (isBlocking) {
			if (!haveRulesBeenAdded)
				AddRules ();
			// The defender acts while this event blocks; Free hands control back to previousActor.
			ww2t.scenario.actor = ww2t.scenario.defender;

			// The menu is enabled only when the acting side is the one playing at this GUI.
			vM.Display ("EnableEventMFExpenditureInMovementPhaseMenu", new object[] { ww2t.scenario.actor == ww2t.guiActor });
			vM.Display ("ShowActivePlayerColor", null);
		}
	}
	
	private void AddRules () {
		defensiveFirstFireRule = new FirstFireRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(defensiveFirstFireRule);
        defensiveFirstFireWithFireLaneRule = new FirstFireWithFireLaneRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(defensiveFirstFireWithFireLaneRule);
        throwDCRule = new ThrowDCRule (ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(throwDCRule);
		passRule = new PassRule (ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(passRule);
		// Free repeats this hotseat test, so the same set of rules is removed as was added
		// provided multiPlayerChoice does not change in between.
		if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
			passOtherPlayerRule = new PassOtherPlayerRule (ww2t.scenarioPlayer.GetCurrentPhase(), this);
			ww2t.scenarioPlayer.GetCurrentPhase().AddRule(passOtherPlayerRule);
		}
		haveRulesBeenAdded = true;
	}

	public override void Free () {

		// Each support weapon that declared a fire lane during this event has its flag cleared and
		// is redrawn before both lists are emptied.
		foreach (SupportWeapon sw in supportWeaponsDeclaredFireLanes) {
			sw.hasDeclaredFireLane = false;
			sw.Refresh ();
		}
		
		supportWeaponsDeclaredFireLanes.Clear ();
		supportWeaponsDeclaredFireLaneIDs.Clear ();
		
		// Rules are removed before UnblockEvent and the actor reset; the phase is refreshed last,
		// after the previous actor is back.
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (defensiveFirstFireRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(defensiveFirstFireWithFireLaneRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (throwDCRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (passRule);
		if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
			ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (passOtherPlayerRule);
		ww2t.scenarioPlayer.UnblockEvent (this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
	}
	
	/// <summary>
	/// Adds to both the id list and the object list so that Free and a later IsInitialized agree on
	/// the same weapons.
	/// </summary>
	public void AddSWDeclaredFireLane (SupportWeapon sw) {
		supportWeaponsDeclaredFireLaneIDs.Add (sw.id);
		supportWeaponsDeclaredFireLanes.Add (sw);
	}
	
	public override void Display () {
		// A non-blocking event builds no view but is still marked displayed below.
		if (isBlocking) {
			ViewEvent viewEvent = new ViewEvent (targetLocation);
			viewEvent.AddLine ();
			viewEvent.AddValue (movementType, Color.white);
			viewEvent.AddValue (ww2t.scenario.GetNationalityBySide (ww2t.scenario.attacker), Color.cyan);
			viewEvent.AddLine ();
			Location originLocation = ww2t.map.GetLocationByID(originLocationID);
			viewEvent.AddValue ("From/to Hex (Loc#)", Color.white);
			// Renders as e.g. "3,4 (#12) to 3,5 (#15)": the origin's hex x,y and location id, then
			// the target's.
			viewEvent.AddValue (originLocation.hex.x + "," + originLocation.hex.y + " (#" + originLocation.id + ") to " + 
			            targetLocation.hex.x + "," + targetLocation.hex.y + " (#" + targetLocation.id + ")", Color.yellow);
			viewEvent.AddLine ();
			viewEvent.AddValue (mf.ToString() + " MF spent", Color.yellow);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Units");
			foreach (Unit unit in movingStack.GetUnits ())
				viewEvent.AddValue (" #" + unit.id);
			ww2t.game.vM.Display ("ShowEventColored", new object[] { viewEvent, Game.EVENT_RED } );
			hasBeenDisplayed = true;
		}	
		hasBeenDisplayed = true;
	}


}
