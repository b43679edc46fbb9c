/*
 * Blocking event that asks a side to abandon support weapons so an infantry unit can rout. Block
 * installs an AbandonSWRule in the current phase the first time it runs and hands control to
 * actor. Free removes that rule, unblocks the event, restores previousActor and refreshes the
 * phase. The infantry reference is not serialized and is looked up again by infantryID after
 * loading.
 */
using UnityEngine;
using System.Xml.Serialization;





public class WW2TAbandonSWEvent : WW2TEvent {
	
	public string actor;
    public int infantryID;
    [XmlIgnore]
    public Infantry infantry;
	
    
    private AbandonSWRule abandonSWRule;
    /// <summary>
    /// Private, so XmlSerializer does not save it. A reloaded event starts at false, and Block adds
    /// the rule again.
    /// </summary>
    private bool haveRulesBeenAdded;
    
    
    public WW2TAbandonSWEvent() : base() {}
    
    

    public WW2TAbandonSWEvent(bool isBlocking_, string previousActor_, Infantry infantry_) : base(isBlocking_, previousActor_) {
        haveRulesBeenAdded = false;
        
		// The acting side is the one that was acting when the event was created.
		actor = previousActor_;
        infantry = infantry_;
        infantryID = infantry.id;
        
    }

    
    
    public override void IsInitialized() {
        base.IsInitialized();
        
        if(infantry == null) {
            infantry = (Infantry)ww2t.scenario.GetCounterByID(infantryID);
        }
        
        hasBeenDisplayed = false;
    }

    



    public override void Block() {
        if(isBlocking) {

            if(!haveRulesBeenAdded) AddRules();
            
            ww2t.scenario.actor = actor;
            vM.Display("EnableEventAbandonSW", ww2t.scenario.actor == ww2t.guiActor);
            vM.Display("ShowActivePlayerColor", null);


        }
    }
    
    


    
    private void AddRules() {
        abandonSWRule = new AbandonSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(abandonSWRule);
        haveRulesBeenAdded = true;
    }
	
	
	public override void Free() {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(abandonSWRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }
    
    

    
    public override void Display() {
        if(isBlocking) {
            // hasBeenDisplayed is set whether or not the event blocks.
            ViewEvent e = new ViewEvent(infantry.location);
            e.AddLine();
            e.AddValue("Abandon SW(s) in order to Rout", Color.white);
            e.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
            e.AddLine();
            e.AddValue("Infantry # " + infantry.id, Color.yellow);

            ww2t.game.vM.Display("ShowEventColored", e, Game.EVENT_RED);
            
            hasBeenDisplayed = true;
        }
        hasBeenDisplayed = true;
    }
    
    
    
    
}
