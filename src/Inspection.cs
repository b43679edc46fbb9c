/*
 * Tracks what the player is inspecting: a single hex, and a selection of counters grouped first by
 * hex and then by owner. The Command_ methods parse their string arguments into ints, resolve them
 * to a hex or a counter, and hand off to the Inspect methods. Those methods change the shared
 * hexes or playerCounters state and then ask vM to show it. AddPlayerCounters toggles one owner's
 * counters in or out of the selection and sets newOwnerInspected, which the caller reads to choose
 * between the "InspectNewNationality" and "Inspect" views.
 */
using System.Collections.Generic;

public class Inspection : AbstractFact {

	public List<Hex> hexes;
	/// <summary>
	/// Maps each inspected hex to its owners, and each owner to that owner's counters in the hex,
	/// as captured when added or at the last Refresh.
	/// </summary>
	public Dictionary<Hex, Dictionary<string, List<PlayerCounter>>> playerCounters;
	/// <summary>
	/// Set only by AddPlayerCounters when an owner is added; each InspectPlayerCounters method
	/// resets it first and reads it right after.
	/// </summary>
	private bool newOwnerInspected;

	public Inspection() : base() {
		priority = 50;
		this.playerCounters = new Dictionary<Hex, Dictionary<string, List<PlayerCounter>>>();
		this.hexes = new List<Hex>();
	}
	public override void IsInitialized() {
		base.IsInitialized();
		vM.Log("Inspection created");
	}
	public void Clear() {
		ClearState();
		vM.Display("Inspect", this);
	}
	public void Refresh() {
		if (playerCounters.Count > 0) {
			// Keeps the same hexes and owners but fetches a fresh counter list for each from
			// GetPlayerCounters, so counters that moved or died since selection are reflected.
			Dictionary<Hex, Dictionary<string, List<PlayerCounter>>> newPlayerCounters = new Dictionary<Hex, Dictionary<string, List<PlayerCounter>>>();
			foreach (KeyValuePair<Hex, Dictionary<string, List<PlayerCounter>>> pair in playerCounters) {
				newPlayerCounters.Add(pair.Key, new Dictionary<string, List<PlayerCounter>>());
				foreach (KeyValuePair<string, List<PlayerCounter>> pair2 in pair.Value) {
					newPlayerCounters[pair.Key].Add(pair2.Key, pair.Key.GetPlayerCounters(pair2.Key));
				}
			}
			this.playerCounters = newPlayerCounters;
		}
		vM.Display("Inspect", this);
	}

	private void ClearState() {
		this.hexes.Clear();
		this.playerCounters.Clear();
	}
	public void Command_InspectHex(string actor, string x_, string y_) {
		// int.Parse throws on non-numeric text; coordinates with no hex on the map are ignored
		// silently.
		int x = int.Parse(x_);
		int y = int.Parse(y_);
		Hex h = ww2t.map.GetHex(x, y);
		if (h != null) {
			InspectHex(h);
		}
	}
	public void Command_InspectPlayerCountersNew(string actor, string id_) {
		int id = int.Parse(id_);
		// If the ID resolves to anything other than a PlayerCounter, the cast gives null and
		// nothing is inspected.
		PlayerCounter p = ww2t.scenario.GetCounterByID(id) as PlayerCounter;
		if (p != null) {
			InspectPlayerCountersNew(p.hex, p.owner);
		}
	}
	public void Command_InspectPlayerCountersAdd(string actor, string id_) {
		int id = int.Parse(id_);
		PlayerCounter p = ww2t.scenario.GetCounterByID(id) as PlayerCounter;
		if (p != null) {
			InspectPlayerCountersAdd(p.hex, p.owner);
		}
	}
	public void Command_InspectCountersAttacker(string actor) {
		vM.Display("InspectCountersAttacker", this);
	}
	public void Command_InspectCountersDefender(string actor) {
		vM.Display("InspectCountersDefender", this);
	}
	public void InspectHex(Hex h) {
		// Replaces rather than appends, so after this call hexes holds exactly h.
		this.hexes.Clear();
		this.hexes.Add(h);
		vM.Display("Inspect", this);
	}
	public void InspectPlayerCountersNew(Hex h, string owner) {
		newOwnerInspected = false;
		// The selection is replaced when it is empty or holds any hex other than h or any owner
		// other than owner. If it holds exactly h with owner, it is cleared and nothing is
		// re-added, so repeating the same request toggles the selection off.
		bool overrideSelection = this.playerCounters.Count == 0 ? true : false;
		if (!overrideSelection) {
			foreach (KeyValuePair<Hex, Dictionary<string, List<PlayerCounter>>> pair in this.playerCounters) {
				if (pair.Key != h) {
					overrideSelection = true;
					break;
				}
				foreach (KeyValuePair<string, List<PlayerCounter>> pair2 in pair.Value) {
					if (pair2.Key != owner) {
						overrideSelection = true;
						break;
					}
				}
			}
		}
		this.playerCounters.Clear();
		if (overrideSelection) {
			AddPlayerCounters(h, owner);
		}
		if (newOwnerInspected) {
			vM.Display("InspectNewNationality", this, owner);
		}
		else {
			vM.Display("Inspect", this);
		}
	}
	public void InspectPlayerCountersAdd(Hex h, string owner) {
		newOwnerInspected = false;
		AddPlayerCounters(h, owner);
		if (newOwnerInspected) {
			vM.Display("InspectNewNationality", this, owner);
		}
		else {
			vM.Display("Inspect", this);
		}
	}
	private void AddPlayerCounters(Hex h, string owner) {
		// Toggles: an owner already selected in this hex is removed, and the hex entry goes too
		// once its last owner is gone, so no empty inner maps remain.
		if (this.playerCounters.ContainsKey(h)) {
			if (this.playerCounters[h].ContainsKey(owner)) {
				this.playerCounters[h].Remove(owner);
				if (this.playerCounters[h].Count == 0) {
					this.playerCounters.Remove(h);
				}
			}
			else {
				this.playerCounters[h].Add(owner, h.GetPlayerCounters(owner));
				this.newOwnerInspected = true;
			}
		}
		else {
			Dictionary<string, List<PlayerCounter>> nationalities = new Dictionary<string, List<PlayerCounter>>();
			nationalities.Add(owner, h.GetPlayerCounters(owner));
			this.playerCounters.Add(h, nationalities);
			newOwnerInspected = true;
		}
	}
}
