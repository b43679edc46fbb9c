/*
 * Tracks stacking points in one place: a squad adds 10, a half-squad 5, a leader 1, and other
 * counters nothing. The MF penalty is one per started 10 points over 34, so 45 points give
 * ceil(11/10) = 2. The Simulate and WouldBe methods compute on copies and leave count and
 * mfPenalty unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class StackingLimit {

	public float mfPenalty;
	public float count;

	public StackingLimit (ViewManager vM_) {
		mfPenalty = 0;
		count = 0;
	}
	public float SimulateAddCounter(Counter c) {
		float simMfPenalty = mfPenalty;
		float simCount = count;
		if (c.Is(typeof(Unit))) {
			if (c.Is(typeof(Squad))) {
				simCount += 10;
			}
			else if (c.Is(typeof(HalfSquad))) {
				simCount += 5;
			}
			else if (c.Is(typeof(Leader))) {
				simCount += 1;
			}
			// E.g. count 30 plus a squad gives 40 and a penalty of ceil(6/10) = 1.
			simMfPenalty = Mathf.Ceil(Mathf.Max(simCount - 34, 0) / 10);
		}
		return simMfPenalty;
	}
	public bool WouldBeOverstackedWhenAdded(List<Unit> units) {
		float simCount = this.count;
		foreach (Unit u in units) {
			if (u.Is(typeof(Unit))) {
				if (u.Is(typeof(Squad))) {
					simCount += 10;
				}
				else if (u.Is(typeof(HalfSquad))) {
					simCount += 5;
				}
				else if (u.Is(typeof(Leader))) {
					simCount += 1;
				}
			}
		}
		// Strictly over 34, so exactly 34 points are not overstacked.
		return simCount > 34;
	}
	public void AddCounter(Counter c) {
		if (c.Is(typeof(Unit))) {
			if (c.Is(typeof(Squad))) {
				count += 10;
			}
			else if (c.Is(typeof(HalfSquad))) {
				count += 5;
			}
			else if (c.Is(typeof(Leader))) {
				count += 1;
			}
			mfPenalty = Mathf.Ceil(Mathf.Max(count - 34, 0) / 10);
		}
	}
	public void RemoveCounter(Counter c) {
		if (c.Is(typeof(Unit))) {
			if (c.Is(typeof(Squad))) {
				count -= 10;
			}
			else if (c.Is(typeof(HalfSquad))) {
				count -= 5;
			}
			else if (c.Is(typeof(Leader))) {
				count -= 1;
			}
			// Any count of 34 or below gives a penalty of 0.
			mfPenalty = Mathf.Ceil(Mathf.Max(count - 34, 0) / 10);
		}
	}
}
