/*
 * A player counter for a sniper that can be placed on a location and pinned. Killing it removes no
 * counter; it lowers the scenario's sniper value for the owner's side, the attacker's when the
 * owner is the attacker and the defender's otherwise.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Sniper : PlayerCounter {
	public bool isPlaced;
	public bool isPinned;

	public Sniper () {}

	public Sniper (string nationality_, string owner_, Hex h_) {
		nationality = nationality_;
		owner = owner_;
		locationID = h_.GetLocation().id;
	}

	public void Place (Location l) {
		isPlaced = true;
		SetLocation(l);
	}

	public override void IsInitialized () {
		base.IsInitialized();
	}

	public void KillInAction () {
		if (owner == ww2t.scenario.attacker) {
			ww2t.scenario.sanAttacker--;
		}
		else {
			ww2t.scenario.sanDefender--;
		}
	}

	public void Pin () {
		isPinned = true;
	}
}
