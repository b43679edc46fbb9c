/*
 * A map counter marking a group of locations. On initialization it resolves its stored location
 * ids, makes each location register the area and collects the distinct hexes; Remove unregisters
 * it from the same locations. It redraws only in the scenario editor or during a scenario's setup
 * phase, while Show redraws at any time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class SetupArea : MapCounter {
	public List<int> locationIDs;
	[XmlIgnore]
	public List<Hex> hexes;
	public int concealmentPoints;
	public List<int> locationsWithConcealedUnits;

	public SetupArea () {}

	public SetupArea (List<int> locationIDs_) {
		locationIDs = new List<int>(locationIDs_);
		// The first id also serves as the counter's own location, so the list must not be empty.
		locationID = locationIDs[0];
	}

	public SetupArea (List<Location> locations_) {
		locationIDs = new List<int>();
		foreach (Location l in locations_) {
			locationIDs.Add(l.id);
		}
		locationID = locationIDs[0];
	}

	public override void IsInitialized () {
		base.IsInitialized();
		hexes = new List<Hex>();
		foreach (int iLID in locationIDs) {
			Location l =  ww2t.map.GetLocationByID(iLID);
			l.AddSetupArea(this);
			// Several locations in one hex add that hex only once.
			if (!hexes.Contains(l.hex)) {
				hexes.Add(l.hex);
			}
		}
		if (locationsWithConcealedUnits == null) {
			locationsWithConcealedUnits = new List<int>();
		}
	}

	public override void Refresh () {
		// && binds tighter than ||, so this means editor mode, or scenario mode during the setup
		// phase.
		if (ww2t.ww2tmode == WW2TMode.ScenarioEditor || ww2t.ww2tmode == WW2TMode.Scenario && ww2t.scenario.phaseName == Scenario.PHASE_NAME_SETUP) {
			base.Refresh();
		}
	}
	public override void Show() {
		// Calls the base Refresh directly to bypass the phase check above.
		base.Refresh();
	}

	public override void Hide() {
		vM.Display("HideCounter", new object[] { this });	
	}

	public override void Remove () {
		foreach (int iLID in locationIDs) {
			Location l =  ww2t.map.GetLocationByID(iLID);
			l.RemoveSetupArea(this);
		}
		base.Remove();
	}

	public void Select (string actor) {
		vM.Display("SelectSetupArea", new object[] { this, actor });
	}

	public void Deselect (string actor) {
		vM.Display("DeselectSetupArea", new object[] { this, actor});
	}

}
