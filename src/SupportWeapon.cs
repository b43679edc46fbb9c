/*
 * Base for weapons carried by infantry, holding fire, portage and repair values, possession state,
 * an optional covered arc and fire lanes. Possession is kept twice: as the saved id isPossessedBy
 * and as the unsaved isPossessedByInfantry. AssignToInfantry resolves the id after loading, and
 * the recover, transfer and drop methods keep both in step with the carrier's weapon list and
 * portage total. Removing fire lanes also removes their residual firepower counters from the
 * scenario.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[ XmlInclude (typeof (DemolitionCharge))]
[ XmlInclude (typeof (Flamethrower))]
[ XmlInclude (typeof (HeavyMachineGun))]
[ XmlInclude (typeof (LightMachineGun))]
[ XmlInclude (typeof (MediumMachineGun))]
public class SupportWeapon : PlayerCounter {

	public float fp;
	public float range;
	public bool hasPrepFired;
	public bool hasFirstFired;
	public bool hasFinalFired;
	public int rateOfFire;
	public bool isPossessed;
	public bool hasDeclaredFireLane;
	public int breakdownNumber;
	public bool isMalfunctioned;
	public bool isDismantled;
	public bool isDestroyed;
	public bool hasFireLane;
	public int repairNumber;
	public int removalNumber;
	public float pp;
	public string variant;
	public bool hasMoved;
	public bool sprayingFire;
	public int isPossessedBy;
	public SWCoveredArc coveredArc;
	[XmlIgnore]
	public Infantry isPossessedByInfantry;
	[XmlIgnore]
	public List<FireLaneResidualFirepower> fireLanes;

	public SupportWeapon () {}

	public override void IsInitialized () {
		base.IsInitialized();
		// Fire lanes are not saved, so this list starts empty on every load, while the saved
		// hasFireLane flag keeps its value.
		fireLanes = new List<FireLaneResidualFirepower>();
		AssignToInfantry();
		if (HasCoveredArc()) {
			coveredArc.Initialize(ww2t, this);
		}
	}

	public void AssignToInfantry () {
		if (isPossessed) {
			// Resolves the saved id to the carrier; the cast expects that id to name an Infantry
			// counter.
			isPossessedByInfantry = (Infantry) ww2t.GetCounterByID(isPossessedBy);
			isPossessedByInfantry.AddSupportWeapon(this);
		}
	}

	public void RecoverByInfantry (Infantry infantry) {
		isPossessed = true;
		owner = infantry.owner;
		isPossessedBy = infantry.id;
		isPossessedByInfantry = infantry;
		isPossessedByInfantry.AddSupportWeapon(this);
		Report(new object[] { ReportEvent.SW_RECOVERED_ID, isPossessedByInfantry.id});
		Refresh();
	}

	public void DropFromInfantry () {
		// The report is made while the carrier is still known, because it needs the carrier's id;
		// the reference is cleared afterwards.
		Report(new object[] { ReportEvent.SW_DROPPED_ID, isPossessedByInfantry.id});
		isPossessedByInfantry.RemoveSupportWeapon(this);
		isPossessed = false;
		// Counter.NONE marks that there is no carrier.
		isPossessedBy = Counter.NONE;
		isPossessedByInfantry = null;
		if (hasFireLane) {
			vM.Log("Fire Lane cancelled, SW no longer in possession of operator # " + id);
			RemoveFireLane();
		}
		Refresh();
	}

	public virtual bool HasCoveredArc () {
		return false;
	}

	public virtual bool HasFirepower () {
		return false;
	}

	public void TransferFromInfantryToInfantry (Infantry infantry) {
		isPossessed = true;
		// The weapon first leaves any previous carrier, so its portage comes off that unit's
		// total; with no previous carrier only the new one is updated.
		if (isPossessedByInfantry != null) {
			isPossessedByInfantry.RemoveSupportWeapon(this);
		}
		isPossessedBy = infantry.id;
		owner = infantry.owner;
		isPossessedByInfantry = infantry;
		isPossessedByInfantry.AddSupportWeapon(this);
		Report(new object[] { ReportEvent.SW_TRANSFERED_ID, isPossessedByInfantry.id});
		Refresh();
	}

	public void SetSWCoveredArc (Dictionary<Location, FireAttackTargetLocation> coveredLocations) {
		List<Location> locations = new List<Location>();
		// Only the keys are kept; the fire attack data for each location is not used here.
		foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in coveredLocations) {
			locations.Add(kvp.Key);
		}
		coveredArc = new SWCoveredArc(locations, this, ww2t);
		Refresh();
	}

	public void RemoveSWCoveredArc () {
		ww2t.game.vM.Display("HideCoveredArc", new object[] {string.Empty, coveredArc, true});
		coveredArc = null;
		Refresh();
	}

	public void AddFireLane (FireLaneResidualFirepower rF) {
		fireLanes.Add(rF);
		hasFireLane = true;
	}

	public void RemoveFireLane() {
		foreach (FireLaneResidualFirepower rF in fireLanes) {
			// Each residual firepower counter is removed from the scenario before the list is
			// cleared.
			ww2t.scenario.RemoveCounter(rF);
		}
		fireLanes.Clear();
		hasFireLane = false;
	}

	public virtual float GetFP () {
		return fp;
	}

	public virtual float GetRange () {
		return range;
	}

	public virtual float GetPP () {
		if (isDismantled) {
			// A dismantled weapon weighs half, rounded up: 5 gives 3 and 4 gives 2.
			return Mathf.Ceil(pp / 2f);
		}
		return pp;
	}

	public void Destroy () {
		if (isPossessed) {
			// Dropping first releases the carrier's portage and any fire lanes, before the counter
			// is removed.
			DropFromInfantry();
		}
		isDestroyed = true;
		ww2t.scenario.SupportWeaponDestroy(this);
		ww2t.selection.DeselectCounterOnRemove(this);
		ww2t.scenario.RemoveCounter(this);
	}

	public override int GetSorting() {
		// The 3000 offset sorts a weapon below its concealed carrier; Dummy and HalfSquad lower
		// the concealed unit itself by 1000.
		if (isPossessed && isPossessedByInfantry != null &&  isPossessedByInfantry.IsConcealed()) {
			return base.GetSorting() - 3000;
		}
		return base.GetSorting();
	}

	public void Repair () {
		isMalfunctioned = false;
		Report(new object[] { ReportEvent.SW_REPAIRED_ID});
		Refresh();
	}

	public virtual void Malfunction () {
		Report(new object[] { ReportEvent.SW_MALFUNCTIONED_ID});
		// Shows an event with the weapon type, the owner's nationality in blue and the weapon id,
		// then sets the malfunction flag and refreshes.
		ViewEvent vE = new ViewEvent(location);
		vE.AddLine();
		vE.AddValue(this.GetType().ToString() + " malfunctioned "); 
		vE.AddValue(ww2t.scenario.GetNationalityBySide(owner), Color.blue);
		vE.AddLine();
		vE.AddValue("# " + id); 
		vE.AddLine();
		vM.Display("ShowEvent", new object[] { vE });
		isMalfunctioned = true;
		Refresh();
	}

	public void DebugPrint() {
	}
}
