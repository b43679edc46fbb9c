/*
 * Shows a search for concealed units from a location and, while blocking, adds a PerformSearchRule
 * to the current phase. The caller supplies the dr, drm, final dr and number of searchable hexes,
 * and they are only displayed here. IsInitialized rebuilds the location from its id and looks up
 * the last moving stack there; GetMovingStack exposes that stack and Display lists its units. Free
 * removes the rule, unblocks the event and restores the previous actor.
 */
using UnityEngine;

    
public class WW2TSearchEvent : WW2TEvent {
	
	public int originLocationID;
	public int searchableHexesOtherThanOwn;
	
	public int originalDr;
	public int drm;
	public int finalDr;
	
	private PerformSearchRule performSearchRule;

    private bool haveRulesBeenAdded;

    private MovingStack movingStack;
    private Location originLocation;

    public WW2TSearchEvent () {}

    /// <summary>
    /// Parameter order differs from the fields: finalDr comes before drm, so callers must pass them
    /// in that order.
    /// </summary>
    public WW2TSearchEvent (bool isBlocking_, string previousActor_, Location originLocation_,
        int searchableHexesOtherThanOwn_, int originalDr_, int finalDr_, int drm_) :
        base (isBlocking_, previousActor_) {
		
		originLocationID = originLocation_.id;
		originLocation = originLocation_;
		originalDr = originalDr_;
		finalDr = finalDr_;
		drm = drm_;
		searchableHexesOtherThanOwn = searchableHexesOtherThanOwn_;
		
        haveRulesBeenAdded = false;
    }
    
    public override void IsInitialized () {
        base.IsInitialized ();
        originLocation = ww2t.map.GetLocationByID (originLocationID);
        movingStack = ww2t.scenario.GetLastMovingStackAtLocation (originLocation);
        hasBeenDisplayed = false;
    }
    /// <summary>
    /// scenario.actor is left unchanged; the search menu is enabled only if the side already acting
    /// is the one at this GUI.
    /// </summary>
    public override void Block () {
        if (isBlocking) {
            if (!haveRulesBeenAdded)
                AddRules ();
			vM.Display ("EnableEventSearchMenu", new object[] { ww2t.scenario.actor == ww2t.guiActor } );
        }
    }
	
	private void AddRules () {
		performSearchRule = new PerformSearchRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(performSearchRule);
		haveRulesBeenAdded = true;
	}
    
    public override void Free () {
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (performSearchRule);
		ww2t.scenarioPlayer.UnblockEvent (this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
    }
	
	/// <summary>
	/// Returns null until IsInitialized has run, or if no moving stack was found at the origin.
	/// </summary>
	public MovingStack GetMovingStack () {
		return movingStack;
	}
	
	public override void Display () {
		if (isBlocking) {
			ViewEvent viewEvent = new ViewEvent (originLocation);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Search for concealed Units (1 MF)", Color.white);
			viewEvent.AddValue (ww2t.scenario.GetNationalityBySide (ww2t.scenario.attacker), Color.blue);
			viewEvent.AddLine ();
			viewEvent.AddValue ("dr " + originalDr + " + " + drm + " (drm) = " + finalDr);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Searchable Hexes: " + searchableHexesOtherThanOwn + " + occupied Hex");
			viewEvent.AddLine ();
			viewEvent.AddValue ("Units");
			foreach (Unit unit in movingStack.GetUnits ())
				viewEvent.AddValue (" #" + unit.id);
			// Only a blocking event shows this view and sets hasBeenDisplayed; otherwise it stays
			// false.
			ww2t.game.vM.Display ("ShowEventColored", new object[] { viewEvent, Game.EVENT_RED } );
			hasBeenDisplayed = true;
		}	
	}
	
}
