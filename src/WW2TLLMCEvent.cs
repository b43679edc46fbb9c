/*
 * Resolves an LLMC for a leader's own units when the event is displayed. It first picks the
 * candidate units: normally every unit of the leader's side in the leader's location. If the
 * leader belongs to the attacker, has moved, and it is the movement phase, the candidates are
 * instead the units of the last moving stack there. It keeps those in play whose morale is below
 * the leader's, runs one MoraleCheck over them and reports the outcome counts. Only the leader's
 * id is stored, so IsInitialized must resolve the leader before Display runs.
 */
using System.Collections.Generic;
using UnityEngine;

    
public class WW2TLLMCEvent : WW2TEvent {
	
	public int originLocationID;
	public int leaderID;
	private Location location;
    private Leader leader;

    public WW2TLLMCEvent () {}

    public WW2TLLMCEvent (bool isBlocking_, string previousActor_, Leader leader_) :
		base (isBlocking_, previousActor_) {
        // Only the id is kept as state; the Leader reference is rebuilt from it in IsInitialized,
        // so an event made with the parameterless constructor also works once initialized.
        leaderID = leader_.id;
    }

	public override void IsInitialized () {
		base.IsInitialized ();
		leader = (Leader) ww2t.scenario.GetCounterByID (leaderID);
		hasBeenDisplayed = false;
	}

	public override void Free () {
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
	}

    public override void Display() {
        List<Unit> affectedUnits = new List<Unit>();
        List<Unit> unitsInHex = new List<Unit>();
        // A moved attacker leader in the movement phase is judged against the stack it moved with
        // rather than the whole hex; if no moving stack is found there, unitsInHex stays empty and
        // no unit is affected.
        if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT && leader.owner == ww2t.scenario.attacker && leader.hasMoved)
            {
            MovingStack movingStack = ww2t.scenario.GetLastMovingStackAtLocation(leader.location);
            if (movingStack != null)
                unitsInHex = movingStack.GetUnits();
        }
        else
            unitsInHex = leader.location.GetUnits(leader.owner);
        foreach (Unit unit in unitsInHex)
            if (unit.IsInPlay() && unit.GetMorale() < leader.GetMorale())
                affectedUnits.Add(unit);

        ViewEvent viewEvent = new ViewEvent(leader.location);
        viewEvent.AddLine();
        viewEvent.AddValue("LLMC");
        viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
        viewEvent.AddLine();

        if (affectedUnits.Count == 0)
            viewEvent.AddValue("No Units affected");
        else
        {
            // A negative leadership DRM is passed on as its size, e.g. -2 gives 2; a zero or
            // positive DRM gives 0.
            int drm = leader.GetLeadershipDRM() < 0 ? Mathf.Abs(leader.GetLeadershipDRM()) : 0;
            // No other call is made on morCheck before its counts are read, so its construction
            // yields the KIA, CR, Broken and Pinned numbers shown below.
            MoraleCheck morCheck = new MoraleCheck(affectedUnits, drm, false);
            viewEvent.AddValue("Units failed MC: ");
            if (affectedUnits.Count == 0)
                viewEvent.AddValue("-");
            else
                foreach (Unit unit in affectedUnits)
                    viewEvent.AddValue("#" + unit.id + " ");
            viewEvent.AddLine();
            viewEvent.AddValue("KIA " + morCheck.unitsEliminated, Color.red);
            viewEvent.AddValue("CR " + morCheck.unitsReduced, Color.red);
            viewEvent.AddValue("Broken " + morCheck.unitsBroken, Color.red);
            viewEvent.AddValue("Pinned " + morCheck.unitsPinned, Color.red);
        }
        // hasBeenDisplayed is set only after the view is handed over; IsInitialized resets it to
        // false.
        ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
        hasBeenDisplayed = true;
    }

}
