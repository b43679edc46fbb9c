/*
 * Base for foot units that carry support weapons. It keeps the carried weapons in a list rebuilt
 * at load and tracks their total portage points in pp. The weapons are moved, refreshed, dropped
 * or removed along with the unit, and breaking or pinning cancels any fire lanes they have.
 * supportWeaponsUsed stores weapon ids and is saved, while supportWeapons and ppMalusWouldBe are
 * excluded from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

[ XmlInclude (typeof (MMC))]
[ XmlInclude (typeof (SMC))]
public class Infantry : Unit {

	public bool hasLostInherentFirepower;
	public List<int> supportWeaponsUsed;
	public float pp;
	[XmlIgnore]
	public List<SupportWeapon> supportWeapons;
	public float ppMalus;
	[XmlIgnore]
	public float ppMalusWouldBe;

	public Infantry () {}

	public override void ResetMovement () {
		ppMalus = 0;
		ppMalusWouldBe = 0;
		base.ResetMovement();
	}

	public override void IsInitialized () {
		base.IsInitialized();
		// pp and the weapon list start empty. Each possessed weapon re-adds itself and its portage
		// through AddSupportWeapon when it initializes, so pp is rebuilt rather than taken from
		// the saved value.
		pp = 0;
		supportWeapons = new List<SupportWeapon>();
		if (supportWeaponsUsed == null) {
			supportWeaponsUsed = new List<int>();
		}
	}

	public override void Remove () {
		base.Remove();
	}

	public override void Move (float mfCost, Location targetLocation) {
		base.Move(mfCost, targetLocation);
		// Weapons follow the unit and are marked as moved; Rout and LowCrawl below relocate them
		// without setting hasMoved.
		foreach (SupportWeapon sw in supportWeapons) {
			sw.hasMoved = true;
			sw.SetLocation(targetLocation);
		}
	}

	public override void Rout (float mfCost, Location location_) {
		base.Rout(mfCost, location_);
		foreach (SupportWeapon sw in supportWeapons) {
			sw.SetLocation(location_);
		}
	}

	public override void LowCrawl (float mfCost, Location location_) {
		base.LowCrawl(mfCost, location_);
		foreach (SupportWeapon sw in supportWeapons) {
			sw.SetLocation(location_);
		}
	}

	public override void Break() {
		isTemporarilyImmobilized = false;
		base.Break();
		CancelFireLane();
	}

	public override void Pin() {
		base.Pin();
		CancelFireLane();
	}

	public void AddSupportWeapon (SupportWeapon sw) {
		supportWeapons.Add(sw);
		// pp is a running sum of GetPP over the carried weapons.
		pp += sw.GetPP();
	}

	public void RemoveSupportWeapon (SupportWeapon sw) {
		supportWeapons.Remove(sw);
		pp -= sw.GetPP();
	}

	public List<SupportWeapon> GetFunctioningSupportWeapons () {
		List<SupportWeapon> fSWs = new List<SupportWeapon>();
		foreach (SupportWeapon sw in supportWeapons) {
			if (!sw.isDestroyed && sw.HasFirepower()) {
				fSWs.Add(sw);
			}
		}
		return fSWs;
	}

	public override void KillInAction() {
		// ToArray takes a snapshot, because DropFromInfantry removes each weapon from
		// supportWeapons.
		foreach (SupportWeapon sw in supportWeapons.ToArray()) {
			sw.DropFromInfantry();
		}
		base.KillInAction();
	}

	public override void RemoveFromPlay() {
		foreach (SupportWeapon sw in supportWeapons.ToArray()) {
			// Carried weapons leave play with the unit instead of being dropped in its location.
			ww2t.selection.DeselectCounterOnRemove(sw);
			ww2t.scenario.RemoveCounter(sw);
		}
		base.RemoveFromPlay();
	}

	public void LoseInherentFirepower() {
		hasLostInherentFirepower = true;
		Report(new object[] { ReportEvent.INHERENT_FP_LOST_ID});
	}

	public void UseSupportWeapon (SupportWeapon sw) {
		if (!supportWeaponsUsed.Contains(sw.id)) {
			supportWeaponsUsed.Add(sw.id);
			Refresh();
		}
	}

	public virtual float GetIPC () {
		return 0f;
	}

	public virtual float GetPPMFMalus () {
		// Example: pp 3 with IPC 2 gives a malus of 1; when exhausted the IPC falls to 1 and the
		// malus becomes 2. A pp below the IPC gives 0, never a negative value.
		float ipc = GetIPC();
		if (isExhausted) {
			ipc -= 1f;
		}
		return Mathf.Max(pp - ipc, 0);
	}

	public override void Refresh () {
		base.Refresh();
		// supportWeapons is null if Refresh runs before IsInitialized has created the list.
		if (supportWeapons != null) {
			foreach (SupportWeapon sw in supportWeapons) {
				sw.Refresh();
			}
		}
	}

	void CancelFireLane () {
		foreach (SupportWeapon sw in supportWeapons.ToArray()) {
			if (sw.hasFireLane) {
				// Each cancelled lane is reported with the weapon's id before its residual
				// firepower counters are removed.
				Report(new object[] { ReportEvent.FIRE_LANE_CANCELLED_ID, sw.id});
				sw.RemoveFireLane();
			}
		}
	}
}
