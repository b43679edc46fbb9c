/*
 * Runs a pin task check on a group of units as soon as it is constructed. Unbroken, in-play
 * leaders are sorted by ascending leadership DRM and checked first, the other unbroken units
 * after. Each check uses number plus the DRM of the first leader in the list, unless that leader
 * is the unit itself. A leader that becomes pinned is removed from the list, so the next leader
 * supplies the DRM from then on. unitsPinned and resultingUnits report the units that became
 * pinned.
 */
using System.Collections.Generic;

public class PinTaskCheck {

	public int unitsPinned;
	private List<Leader> leaders;
	private List<Unit> otherUnits;
	private List<Unit> units;
	private int number;
	private bool leadershipDRMApplies;

	public List<Unit> resultingUnits;

	public PinTaskCheck(List<Unit> units_, int number_, bool leadershipDRMApplies_ = true) {
		units = units_;
		number = number_;
		leadershipDRMApplies = leadershipDRMApplies_;
		Init();
	}
	private void Init() {
		unitsPinned = 0;
		leaders = new List<Leader>();
		otherUnits = new List<Unit>();
		resultingUnits = new List<Unit>();
		PerformPinTaskCheck();
	}
	private void PerformPinTaskCheck() {
		// This local list hides the leaders field until it is assigned below.
		List<Leader> leaders = new List<Leader>();
		// Sort units and leaders in rounds with leaders being sorted in order of DRM values
		foreach (Unit u in units) {
			if (u.IsInPlay()) {
				if (u.Is(typeof(Leader))) {
					Leader l = (Leader)u;
					if (!l.isBroken) {
						AddLeaderSorted(l, leaders);
					}
				}
				else {
					if (!u.isBroken) {
						otherUnits.Add(u);
					}
				}
			}
		}
		// Adjust lists, put reused leaders into list again
		this.leaders = leaders;
		// Iterates a snapshot, so leaders dropped from the list after pinning are still checked
		// themselves.
		foreach (Leader l in this.leaders.ToArray()) {
			CalculatePinTaskCheckResult(l);
			if (l.isPinned) {
				leaders = new List<Leader>();
				foreach (Leader l2 in this.leaders.ToArray()) {
					if (l2 != l) {
						AddLeaderSorted(l2, leaders);
					}
				}
				this.leaders = leaders;
			}
		}
		foreach (Unit u in otherUnits) {
			CalculatePinTaskCheckResult(u);
		}
	}
	private void CalculatePinTaskCheckResult(Unit u) {
		// Units already pinned are skipped and not counted.
		if (!u.isPinned) {
			u.PinTaskCheck(number + GetLeadershipDRM(u));
			if (u.isPinned) {
				unitsPinned++;
				resultingUnits.Add(u);
			}
		}
	}
	private int GetLeadershipDRM(Unit u) {
		int leadershipDRM = 0;
		if (this.leadershipDRMApplies && this.leaders.Count > 0) {
			// A leader does not apply its own DRM. E.g. leaders at -2 and -1 with number 3: the -2
			// leader checks at 3, the -1 leader at 1, and other units at 1. If the -2 leader pins,
			// the -1 leader checks at 3 and other units at 2.
			if (this.leaders[0] != u) {
				leadershipDRM = leaders[0].GetLeadershipDRM();
				if (leaders[0].IsConcealed()) {
					// Supplying the DRM unconceals the leader.
					leaders[0].Unconceal();
				}
			}
		}
		return leadershipDRM;
	}
	private void AddLeaderSorted(Leader l, List<Leader> leaders_) {
		if (leaders_.Count == 0) {
			leaders_.Add(l);
		}
		else {
			int ix = 0;
			foreach (Leader l2 in leaders_.ToArray()) {
				// Strict less-than puts a leader after others with equal DRM; e.g. inserting -1
				// into [-2, 0] gives [-2, -1, 0], and inserting 0 appends.
				if (l.GetLeadershipDRM() < l2.GetLeadershipDRM()) {
					leaders_.Insert(ix, l);
					break;
				}
				ix++;
			}
			if (ix == leaders_.Count) {
				leaders_.Add(l);
			}
		}
	}
}
