using System.Collections.Generic;
using System.Xml.Serialization;

    
public class WW2TRevealUnitEvent : WW2TEvent {
	
    /*
     * reveal a unmoved friendly enemy concealed unit
     * This can happen in enemy sequence, and the moved unit may leave the hex. 
     * Therefore a point event is created, alongside the actual revealable unit
     * that may be the subject of the revealing:
     * Example: 2 units enter the hex, and one unmoved unit is concealed.
     * The enemy sequence enforces having one minimum group that moves, and a unit 
     * with a remaining movementpoint will spawn this game event.
     * Believe it or not, then the player can reveal the concealed unit and 
     * move with it away to e.g. attack another StuG.
     */ 

	public int locationID;
	/// <summary>
	/// These ids are the stored form of revealableUnits. That list is ignored by XML and rebuilt
	/// from the ids in IsInitialized.
	/// </summary>
	public List<int> unitIDs;
	public string revealingActor;
	public int unitToUnconcealID;

    [XmlIgnoreAttribute]
    public List<Unit> revealableUnits;
    public Unit unitToUnconceal;

    private DontRevealUnitRule dontRevealUnitRule;
    private RevealUnitRule revealUnitRule;

    private bool haveRulesBeenAdded;

    public WW2TRevealUnitEvent () {}

    public WW2TRevealUnitEvent (bool isBlocking_, string previousActor_, string revealingActor_,
        Location location_, Unit unitToUnconceal_, List<Unit> revealableUnits_) : base (isBlocking_, previousActor_) {
        haveRulesBeenAdded = false;
		
		revealingActor = revealingActor_;	
		locationID = location_.id;
		unitIDs = new List<int>();
		foreach (Unit unit in revealableUnits_)
			unitIDs.Add (unit.id);
		revealableUnits = revealableUnits_;
		unitToUnconcealID = unitToUnconceal_.id;
		unitToUnconceal = unitToUnconceal_;
    }

	public override void IsInitialized () {
		base.IsInitialized ();
		
		// The lists are rebuilt only when missing, so an event built in this session keeps the
		// objects it was given.
		if (revealableUnits == null) {
			revealableUnits = new List<Unit>();
			foreach (int unitID in unitIDs)
				revealableUnits.Add ((Unit) ww2t.scenario.GetCounterByID (unitID));
			}
		if (unitToUnconceal == null)
			unitToUnconceal = (Unit) ww2t.scenario.GetCounterByID (unitToUnconcealID);
		
		hasBeenDisplayed = false;
	}
    
    public override void Block () {
        if (isBlocking) {
            if (!haveRulesBeenAdded)
                AddRules ();
			// Control passes to the revealing side, which need not be previousActor; Free restores
			// previousActor.
			ww2t.scenario.actor = revealingActor;
			vM.Display ("EnableEventRevealUnit", new object[] { ww2t.scenario.actor == ww2t.guiActor } );
			vM.Display ("ShowActivePlayerColor", null);
            }
        }
	
	private void AddRules () {
		dontRevealUnitRule = new DontRevealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontRevealUnitRule);
		revealUnitRule = new RevealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(revealUnitRule);
		haveRulesBeenAdded = true;
	}
    
	public override void Free () {
		// Clears the canReveal flags that Display set, before the rules are removed, so no unit
		// stays revealable after the event.
		foreach (Unit unit in revealableUnits) { 
			unit.canReveal = false;
			unit.Refresh ();
		}
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (dontRevealUnitRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule (revealUnitRule);
		ww2t.scenarioPlayer.UnblockEvent (this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
	}
	
	public override void Display () {
		if (isBlocking) {
			ViewEvent viewEvent = new ViewEvent (ww2t.map.GetLocationByID (locationID));
			viewEvent.AddLine ();
			viewEvent.AddValue ("Reveal Unit temp.", UnityEngine.Color.white);
			viewEvent.AddValue (ww2t.scenario.GetNationalityBySide (revealingActor), UnityEngine.Color.cyan);
			viewEvent.AddLine ();
			viewEvent.AddValue ("To unconceal Enemy Unit # " + unitToUnconceal.id + " in Loc #" + locationID, UnityEngine.Color.yellow);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Units");
			foreach (Unit unit in revealableUnits) {
				viewEvent.AddValue (" #" + unit.id);
				// Units are marked revealable only here, so a non-blocking event never sets
				// canReveal.
				unit.canReveal = true;
				unit.Refresh ();
				}
			ww2t.game.vM.Display ("ShowEventColored", new object[] { viewEvent, Game.EVENT_RED } );
			}
		hasBeenDisplayed = true;
		}
	}
