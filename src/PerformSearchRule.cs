/*
 * Resolves a search from an origin location: the acting player selects hexes adjacent to the
 * origin hex, and every hidden or concealed enemy unit in those hexes and in the origin hex itself
 * is revealed. IsInitialized copies the origin and the allowed hex count from the event, and Test
 * checks the selection against both. Command_PerformSearch then reveals units, clears the
 * selection and frees the event.
 */
using System;
using System.Collections.Generic;

public class PerformSearchRule : AbstractPhaseRule {

	private Location originLocation;
	private int searchableHexesOtherThanOwn;

	public PerformSearchRule (Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		ww2tEvent = ww2tEvent_;
		priority = 180;
	}

	public override void IsInitialized () {
		base.IsInitialized ();
		// Any event that is not a WW2TSearchEvent is cast to WW2TSearchCasualtyEvent, so the event
		// must be one of these two types.
		if (ww2tEvent.Is (typeof (WW2TSearchEvent))) {
			originLocation = ww2t.map.GetLocationByID (((WW2TSearchEvent)ww2tEvent).originLocationID);
			searchableHexesOtherThanOwn = ((WW2TSearchEvent)ww2tEvent).searchableHexesOtherThanOwn;
		} else {
			originLocation = ww2t.map.GetLocationByID (((WW2TSearchCasualtyEvent)ww2tEvent).originLocationID);
			searchableHexesOtherThanOwn = ((WW2TSearchCasualtyEvent)ww2tEvent).searchableHexesOtherThanOwn;
		}
	}

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Perform Search");
			tooltip = "Perform Search";
		} else {
			vM.Display ("DisableButton", "Perform Search");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		canDo = base.Test (actor);
		// An allowance above zero requires at least one selected hex; with an allowance of 0, an
		// empty selection passes and only the origin hex is searched.
		if (canDo && ww2t.selection.GetHexes (actor).Count == 0 && searchableHexesOtherThanOwn > 0) {
			tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEXES + searchableHexesOtherThanOwn;
			canDo = false;
		}
		// For example, with 2 hexes allowed, selecting 3 fails here.
		if (canDo && ww2t.selection.GetHexes (actor).Count > searchableHexesOtherThanOwn) {
			tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_COUNT + searchableHexesOtherThanOwn;
			canDo = false;
		}
		if (canDo) {
			foreach (Hex hex in ww2t.selection.GetHexes (actor)) {
				if (!hex.IsAdjacent (originLocation.hex)) {
					tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_ADJACENT;
					canDo = false;
					break;
				}
			}
		}
		return canDo;
	}

	public bool Command_PerformSearch (string actor) {
		bool result = Test (actor);
		if (result) {
			// Builds a new list so the origin hex is appended without touching the list GetHexes
			// returned.
			List<Hex> hexes = new List<Hex> (ww2t.selection.GetHexes (actor));
			hexes.Add (originLocation.hex);
			foreach (Hex hex in hexes) {
				foreach (Location location in hex.locations) {
					foreach (Unit unit in location.GetUnits (ww2t.scenario.GetOtherSide (actor)).ToArray ()) {
						if (unit.IsHidden () || unit.IsConcealed ()) {
							unit.Unhide ();
							unit.Unconceal ();
							unit.Refresh ();
							vM.Log ("Search revealed Unit #" + unit.id);
						}
					}
				}
			}
			ww2t.selection.DeselectAllLocations (actor);
			ww2tEvent.Free ();
		} else {
			Log ();
		}
		return result;
	}

	public bool Command_AskCanPerformSearch (string actor, string item) {
		ShowTooltip (actor, item);
		return true;
	}
}
