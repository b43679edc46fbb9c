/*
 * Blocking event in which a side assigns its single-man counters to the close combats in one
 * location. On its first call, Block adds two rules to the current phase, one for assigning and
 * one for locking, and makes actor the active side. Free removes both rules, unblocks the event
 * and restores previousActor. Only the location id is stored, and Display resolves it through the
 * map.
 */
using UnityEngine;
using System.Xml.Serialization;





public class WW2TAssignCCSMCEvent : WW2TEvent {
	
    
    public int locationID;
    public string actor;

    private AssignSMCToCCMMCRule assignSMCToCCMMCRule;
    private LockCCSMCRule lockCCSMCRule;
    private bool haveRulesBeenAdded;
    
    
    public WW2TAssignCCSMCEvent() : base() {}
    
    
    
    public WW2TAssignCCSMCEvent(bool isBlocking_, string previousActor_, string actor_, Location location_) : base(isBlocking_, previousActor_) {
        haveRulesBeenAdded = false;
		
		actor = actor_;
        locationID = location_.id;
        
    }

    
    
    public override void IsInitialized() {
        base.IsInitialized();
        hasBeenDisplayed = false;
    }

    



    public override void Block() {
        if(isBlocking) {

            if(!haveRulesBeenAdded) AddRules();
            
            ww2t.scenario.actor = actor; 
            // The event controls are enabled only when the acting side is the one using this GUI.
            vM.Display("EnableEventAssignCCSMC", ww2t.scenario.actor == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor", null);
        }
    }
    
    


    
    private void AddRules() {
        assignSMCToCCMMCRule = new AssignSMCToCCMMCRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(assignSMCToCCMMCRule);
		lockCCSMCRule = new LockCCSMCRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(lockCCSMCRule);
        haveRulesBeenAdded = true;
    }
	
	
	/// <summary>
	/// Removes the rules from the phase that is current at this call; that matches where Block
	/// added them only if the phase has not changed in between.
	/// </summary>
	public override void Free() {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(assignSMCToCCMMCRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(lockCCSMCRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    
    
    
    
    

    
    public override void Display() {
        if(isBlocking) {
            ViewEvent e = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            e.AddLine();
            e.AddValue("Assign Close Combat SMC", Color.white);
            e.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
            e.AddLine();
            e.AddValue("Assign all SMC in CCs in Loc #" + locationID, Color.yellow);

            ww2t.game.vM.Display("ShowEventColored", e, Game.EVENT_RED);
        }
        // Set even for a non-blocking event, which shows nothing.
        hasBeenDisplayed = true;
    }
    
    
    
    
}
