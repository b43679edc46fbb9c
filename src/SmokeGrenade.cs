/*
 * Smoke with strength 2 and height 2. It registers itself with its location on initialization and
 * unregisters before the base removal.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class SmokeGrenade : Smoke {

	public SmokeGrenade () {}

	public SmokeGrenade (int locationID_) {
		locationID = locationID_;
		strength = 2;
		height = 2f;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		location.AddSmokeGrenade(this);
		Refresh();
	}

	public override void Remove() {
		location.RemoveSmokeGrenade();
		base.Remove();
	}
}
