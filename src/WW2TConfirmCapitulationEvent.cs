/*
 * Blocking event that asks the opponent of a capitulating side to accept the capitulation or
 * continue play. On its first call, Block adds the accept and decline rules to the current phase
 * and makes actor the active side. Free removes both rules, unblocks the event and restores
 * previousActor.
 */
using UnityEngine;
using System.Xml.Serialization;





public class WW2TConfirmCapitulationEvent : WW2TEvent {
	
    public string capitulatingSide;
    public string actor;
    
    private DontAcceptCapitulationRule dontAcceptCapitulationRule;
    private AcceptCapitulationRule acceptCapitulationRule;
    private bool haveRulesBeenAdded;
	
    
    
    public WW2TConfirmCapitulationEvent() : base() {}
    
    

    /// <summary>
    /// The constructor leaves actor unset. IsInitialized derives it, so IsInitialized must run
    /// before Block.
    /// </summary>
    public WW2TConfirmCapitulationEvent(bool isBlocking_, string capitulatingSide_, string previousActor_) : base(isBlocking_, previousActor_) {
        haveRulesBeenAdded = false;
		
        capitulatingSide = capitulatingSide_;
        
    }

    
    
    public override void IsInitialized() {
        base.IsInitialized();
        
        // Recomputed from capitulatingSide on every initialization, so any saved actor is
        // overwritten.
        actor = ww2t.scenario.GetOtherSide(capitulatingSide);



        hasBeenDisplayed = false;
    }

    



    public override void Block() {
        if(isBlocking) {

            if(!haveRulesBeenAdded) AddRules();
            
            ww2t.scenario.actor = actor;
            // The accept and decline controls are enabled only when the accepting side is the one
            // using this GUI.
            vM.Display("EnableEventConfirmCapitulation", actor == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor", null);
        }
    }
    
    


    
    private void AddRules() {
        dontAcceptCapitulationRule = new DontAcceptCapitulationRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontAcceptCapitulationRule);
		acceptCapitulationRule = new AcceptCapitulationRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(acceptCapitulationRule);
        haveRulesBeenAdded = true;
    }
	
	
	public override void Free() {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontAcceptCapitulationRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(acceptCapitulationRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }
    
    

    
    /// <summary>
    /// Unlike the other events here, the message is shown even when the event is not blocking, and
    /// it is tied to no location.
    /// </summary>
    public override void Display() {
        ViewEvent e = new ViewEvent();
        e.AddLine();
        e.AddValue("Capitulation offered", Color.white);
        e.AddValue("by " + ww2t.scenario.GetNationalityBySide(capitulatingSide), Color.cyan);
        e.AddLine();
        e.AddValue("Confirm and win the match or continue", Color.yellow);
        e.AddLine();
       
        ww2t.game.vM.Display("ShowEventColored", e, Game.EVENT_RED);
        
        hasBeenDisplayed = true;
    }
    
    
    
    
}
