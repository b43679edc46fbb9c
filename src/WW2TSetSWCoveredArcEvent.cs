/*
 * While blocking, gives a chosen side control to set the covered arc of a support weapon over a
 * set of target locations, with turn and commit rules added to the current phase. The constructor
 * takes the locations from the keys of an attacked-locations map. The weapon and locations are
 * stored as ids and resolved in IsInitialized only when the references are missing. Free removes
 * both rules, unblocks the event and restores the previous actor; Display shows the weapon and the
 * covered locations.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

    
public class WW2TSetSWCoveredArcEvent : WW2TEvent {
	

    public int swID;
	public List<int> coveredLocationIDs;
	public string settingCAActor;

    /// <summary>
    /// XmlSerializer skips sw, so swID is its stored form and IsInitialized restores sw from it
    /// when null.
    /// </summary>
    [XmlIgnoreAttribute]
	public SupportWeapon sw;

	private List<Location> coveredLocations;

    private TurnCARule turnCARule;
    private CommitCARule commitCARule;

    private bool haveRulesBeenAdded;

    public WW2TSetSWCoveredArcEvent () {}

    public WW2TSetSWCoveredArcEvent (bool isBlocking_, string previousActor_, string settingCAActor_, SupportWeapon sw_,
        Dictionary<Location, FireAttackTargetLocation> attackedLocations_) :
        base (isBlocking_, previousActor_) {
		
        haveRulesBeenAdded = false;
		
		settingCAActor = settingCAActor_;
		sw = sw_;
		swID = sw.id;
		coveredLocations = new List<Location>();
		coveredLocationIDs = new List<int>();
		// Only the map keys are used; the FireAttackTargetLocation values are dropped, and the
		// first key enumerated becomes the location Display builds its view for.
		foreach (KeyValuePair<Location, FireAttackTargetLocation> entry in attackedLocations_) {
			coveredLocations.Add (entry.Key);
			coveredLocationIDs.Add (entry.Key.id);
			}
    }
    
    public override void IsInitialized () {
    	base.IsInitialized ();
		
		if (sw == null) 
			sw = (SupportWeapon) ww2t.scenario.GetCounterByID (swID);
		
		// The private list is rebuilt from coveredLocationIDs only when it is missing, so lists
		// set by the constructor are kept.
		if (coveredLocations == null) {
			coveredLocations = new List<Location>();
			foreach (int locID in coveredLocationIDs)
				coveredLocations.Add (ww2t.map.GetLocationByID (locID));
			}
			
		hasBeenDisplayed = false;
		
		}

    public override void Block () {
        if (isBlocking) {
            if (!haveRulesBeenAdded)
                AddRules ();
			// The setting side acts until Free restores previousActor.
			ww2t.scenario.actor = settingCAActor;
			vM.Display ("EnableEventSetSWCoveredArc", new object[] { ww2t.scenario.actor == ww2t.guiActor } );
			vM.Display ("ShowActivePlayerColor", null);
            }
        }
	
	private void AddRules () {
		turnCARule = new TurnCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(turnCARule);
		commitCARule = new CommitCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitCARule);
		haveRulesBeenAdded = true;
		}
    
    public override void Free () {
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (turnCARule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (commitCARule);
		ww2t.scenarioPlayer.UnblockEvent (this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
    }
	
	public override void Display () {
		if (isBlocking) {
			// Indexes the first covered location, so an empty attacked-locations map passed to the
			// constructor makes this throw.
			ViewEvent viewEvent = new ViewEvent (ww2t.map.GetLocationByID (coveredLocationIDs[0]));
			viewEvent.AddLine ();
			viewEvent.AddValue ("Set Covered Arc", Color.white);
			viewEvent.AddValue (ww2t.scenario.GetNationalityBySide (settingCAActor), Color.cyan);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Support Weapon # " + sw.id + " in Loc #" + sw.location.id, Color.yellow);
			viewEvent.AddLine ();
			viewEvent.AddValue ("So it covers the target Locations(s)");
			foreach (Location location in coveredLocations)
				viewEvent.AddValue (" #" + location.id);
			ww2t.game.vM.Display ("ShowEventColored", new object[] { viewEvent, Game.EVENT_RED } );
			}
		// Set even when not blocking, so a non-blocking event counts as displayed without showing
		// a view.
		hasBeenDisplayed = true;
		}
}
