/*
 * A map counter for smoke at one location, with height and strength values. It refreshes itself
 * when initialized, and SmokeGrenade is included for XML.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[ XmlInclude (typeof (SmokeGrenade))]
public class Smoke : MapCounter {
	public float height;
	public float strength;

	public Smoke () {}

	public Smoke (int locationID_) {
		locationID = locationID_;
	}
		
	public override void IsInitialized () {
		base.IsInitialized();
		Refresh();
	}

	public override void Remove() {
		base.Remove();
	}
}
