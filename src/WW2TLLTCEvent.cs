/*
 * Resolves an LLTC for a leader's own units when displayed. Candidates are chosen as in the LLMC
 * event, but broken and pinned units are also excluded. One PinTaskCheck over the remaining units
 * with lower morale than the leader produces the pinned count and the listed units. The leader is
 * stored by id and resolved in IsInitialized, which must run before Display; Free only refreshes
 * the current phase.
 */
using System.Collections.Generic;
using UnityEngine;

    
public class WW2TLLTCEvent : WW2TEvent {
	
	public int originLocationID;
	public int leaderID;
	private Location location;
    private Leader leader;

    public WW2TLLTCEvent () {}

    public WW2TLLTCEvent (bool isBlocking_, string previousActor_, Leader leader_) :
		base (isBlocking_, previousActor_) {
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
        if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT && leader.owner == ww2t.scenario.attacker && leader.hasMoved)
        {
            MovingStack movingStack = ww2t.scenario.GetLastMovingStackAtLocation(leader.location);
            if (movingStack != null)
                unitsInHex = movingStack.GetUnits();
        }
        else
            unitsInHex = leader.location.GetUnits(leader.owner);
        foreach (Unit unit in unitsInHex)
            if (unit.IsInPlay() && !unit.isBroken && !unit.isPinned && unit.GetMorale() < leader.GetMorale())
                affectedUnits.Add(unit);

        ViewEvent viewEvent = new ViewEvent(leader.location);
        viewEvent.AddLine();
        viewEvent.AddValue("LLTC");
        viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(leader.owner), Color.blue);
        viewEvent.AddLine();

        if (affectedUnits.Count == 0)
            viewEvent.AddValue("No Units affected");
        else
        {
            // A negative leadership DRM becomes its size, e.g. -1 becomes 1; any non-negative DRM
            // becomes 0.
            int drm = leader.GetLeadershipDRM() < 0 ? Mathf.Abs(leader.GetLeadershipDRM()) : 0;
            PinTaskCheck pinCheck = new PinTaskCheck(affectedUnits, drm, false);
            viewEvent.AddValue("Units failed PTC ");
            // The listed ids come from pinCheck.resultingUnits, not from affectedUnits, so only
            // units returned by the check are shown.
            foreach(Unit unit in pinCheck.resultingUnits)
                viewEvent.AddValue("#" + unit.id + " ");
            viewEvent.AddLine();
            viewEvent.AddValue("Pinned " + pinCheck.unitsPinned, Color.red);
        }
        ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
        hasBeenDisplayed = true;
    }

}
