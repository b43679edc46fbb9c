/*
 * Models a concealed decoy unit. It is forced concealed with morale 7 on initialization and never
 * counts as in good order or as a known enemy. When it would break, be killed, be reduced or lose
 * concealment, it logs the cause and removes its counter from the scenario. Moving into a location
 * claims control for the owner when no unit of the other side is there.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Dummy : Unit {

	public Dummy () {}

	public Dummy (string nationality_, string owner_, int locationID_, SetupCondition setupCondition_) {
		nationality = nationality_;
		setupCondition = SetupCondition.DEFAULT();
		owner = owner_;
		locationID = locationID_;
		setupCondition = setupCondition_;
	}

	public override void IsInitialized () {
		isConcealed = true;
		morale = 7;
		base.IsInitialized();
	}
		
	public override bool IsKnownEnemy (Unit toUnit) {
		return false;
	}

	public override bool IsInGoodOrder () {
		return false;
	}

	public override bool IsConcealed () {
		return true;
	}

	public override void SetLocation (Location location_) {
		// Control is claimed only when the location holds no enemy unit of the opposing side; the
		// base move happens either way.
		if (!location_.ContainsEnemyUnit(ww2t.scenario.GetOtherSide(owner))) {
			location_.SetControl(owner, true);
		}
		base.SetLocation(location_);
	}

	public override void Unconceal () {
		vM.Log("Dummy unit # " + id + " lost concealment and is removed");
		ww2t.scenario.RemoveCounter(this);
	}

	public override void Break () {
		vM.Log("Dummy unit # " + id + " failed Morale Check and is removed");
		ww2t.scenario.RemoveCounter(this);
	}

	public override void KillInAction () {
		vM.Log("Dummy unit # " + id + " removed due to KIA result");
		ww2t.scenario.RemoveCounter(this);
	}

	public override Infantry CasualtyReduction (bool fromCasualtyMC) {
		vM.Log("Dummy unit # " + id + " removed due to CR result");
		ww2t.scenario.RemoveCounter(this);
		// The dummy is removed outright, so there is no reduced unit to return.
		return null;
	}

	public override int GetSorting() {
		// Because IsConcealed always returns true here, the 1000 offset always applies.
		if (IsConcealed()) {
			return base.GetSorting() - 1000;
		}
		return base.GetSorting();
	}
}
