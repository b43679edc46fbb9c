/*
 * Moves a group of routing units to a new location by low crawl or by rout, spending the given MF.
 * For a rout it also checks whether infantry ending in open ground is interdicted. Units and
 * locations are stored as ids and rebuilt in IsInitialized, which must run before Display. Display
 * moves the units through a moving stack, shows a morale-check view for each interdicted unit,
 * syncs the stack with the routing units, and updates inspection and selection for the moving
 * side. Free restores the previous actor.
 */
using System.Collections.Generic;

    
public class WW2TRoutEvent : WW2TEvent {
	
	public int originLocationID;
	public int locationID;
	public string actor;
	public List<int> routingUnitIDs;
	public float mfCost;
	public bool isLowCrawl;

	private Location originLocation;
	private Location location;
	private List<Unit> routingUnits;

    public WW2TRoutEvent () {}

    public WW2TRoutEvent(bool isBlocking_, string previousActor_, Location originLocation_, Location location_,
    List<Unit> routingUnits_, float mfCost_, bool isLowCrawl_) : base(isBlocking_, previousActor_) {

		originLocationID = originLocation_.id;
		locationID = location_.id;
		// The moving side is the actor passed in as previousActor; Display uses it to tell friend
		// from enemy and to decide how inspection is updated.
		actor = previousActor_;
		routingUnits = routingUnits_;
		isLowCrawl = isLowCrawl_;
		mfCost = mfCost_;
		
		routingUnitIDs = new List<int>();
		foreach (Unit unit in routingUnits) 
			routingUnitIDs.Add (unit.id);
	}
	
	public override void IsInitialized () {
		base.IsInitialized ();
        originLocation = ww2t.map.GetLocationByID(originLocationID);
		location = ww2t.map.GetLocationByID (locationID);
		// Units passed to the constructor are kept; only an event without them rebuilds the list
		// from the stored ids.
		if (routingUnits == null) {
			routingUnits = new List<Unit>();
			foreach (int counterID in routingUnitIDs)
				routingUnits.Add ((Unit) ww2t.scenario.GetCounterByID (counterID));
		}
	}

	public override void Free () {
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
	}
	
	public override void Display () {
		//Find out a impermeable stack for the current routing, or form one and get the counters
	    MovingStackQuery query = ww2t.scenario.QueryMovingStack(routingUnits);
		MovingStack stack = ww2t.scenario.GetMovingStack(query, routingUnits, originLocation);
		
		// Every unit of the returned stack is moved on its own, then the stack itself is moved to
		// the same location with the same MF cost.
		foreach (Unit unit in stack.GetUnits()) {
			if (isLowCrawl)
				unit.LowCrawl (mfCost, location);
			else
				unit.Rout (mfCost, location);
		}
		
		if (isLowCrawl)
			stack.LowCrawl (location, mfCost);
		else
			stack.Rout (location, mfCost);

        if (!isLowCrawl) {
			// The enemy is whichever of attacker or defender the actor is not.
			string enemy = actor == ww2t.scenario.attacker ? ww2t.scenario.defender : ww2t.scenario.attacker;
			string opponent = ww2t.scenario.GetNationalityBySide (enemy);
		    // Interdiction is tested only when the stack's last location is open ground for
		    // movement, and only for Infantry units.
		    if (stack.GetLastLocation().hex.IsOpenGroundForMovement())
		        foreach (Unit unit in stack.GetUnits())
		            if (IsInterdicted (unit) && unit.Is(typeof(Infantry))) {
                        ViewEvent viewEvent1 = new ViewEvent(unit.location);
                        viewEvent1.AddLine();
                        viewEvent1.AddValue("Interdiction by");
                        viewEvent1.AddValue(opponent, UnityEngine.Color.blue);
                        viewEvent1.AddLine();
		                vM.Log("Infantry is interdicted in Open Ground, must pass NMC");
		                // The morale check is taken with a DRM of 0.
		                MoraleCheckResult mCheckRes1 = unit.MoraleCheck(0);
                        viewEvent1.AddValue("MC original/final DR " + mCheckRes1.originalDR + "/" + mCheckRes1.finalDR);
                        viewEvent1.AddLine();
                        // A final DR equal to the unit's brokenMorale pins it. Otherwise a unit no
                        // longer in play is reported as casualty reduction. Any other result adds
                        // no outcome line, though the view is still shown.
                        if (mCheckRes1.finalDR == unit.brokenMorale) {
		                    unit.isPinned = true;
		                    unit.Refresh();
		                    viewEvent1.AddValue ("Unit #" + unit.id + " is Pinned");
		                }
                        else if (!unit.IsInPlay())
                            viewEvent1.AddValue("Unit #" + unit.id + " suffers Casualty Reduction");
                        ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent1 });
                    }
		        }
        stack.SyncUnits (routingUnits);
		// For the side at this GUI, its counters in the destination hex are inspected; for the
		// other side the inspection view is only refreshed.
		if (actor == ww2t.guiActor)
			ww2t.inspection.InspectPlayerCountersNew (location.hex, actor);
		else
			ww2t.inspection.Refresh ();
		ww2t.selection.DeselectAllLocations (actor);
		hasBeenDisplayed = true;
	}

	/// <summary>
	/// A unit is interdicted if some unbroken Infantry unit in its LOS has LOS with hindrance DRM 0
	/// and lies within range. That range is the MMC range (0 for other infantry), raised to the
	/// longest range of its functioning support weapons. E.g. an MMC of range 4 holding a weapon of
	/// range 6 interdicts at distance 5. The loop stops at the first such unit.
	/// </summary>
	private bool IsInterdicted(Unit unit) {
        bool isUnitInterdicted = false;
        List<LOSUnit> unitList = ww2t.scenario.GetListOfUnitsInLOSOf(unit);
	    foreach (LOSUnit losUnit in unitList) {
	        if (!losUnit.unit.isBroken) {
	            LineOfSight losMG = new LineOfSight(ww2t, losUnit.unit.location, unit.location, true, false);
	            if (losMG.hasLOS && losMG.hindranceDRM == 0 && losUnit.unit.Is(typeof (Infantry))) {
	                Infantry infaMG = (Infantry) losUnit.unit;
	                float interdictionRange = 0;
                    if (infaMG.Is(typeof (MMC))) {
                        MMC mmcMG = (MMC) infaMG;
                        interdictionRange = mmcMG.range;
	                }
	                foreach (SupportWeapon sw in infaMG.GetFunctioningSupportWeapons()) {
	                    if (sw.GetRange() > interdictionRange)
	                        interdictionRange = sw.GetRange();
	                }
	                if (losUnit.unit.hex.DistanceFrom(unit.hex) <= interdictionRange) {
	                    isUnitInterdicted = true;
                        break;
	                }
	            }
	        }
	    }
        return isUnitInterdicted;
	}


}
