/*
 * A single-man leader whose leadership modifier depends on its state and who suffers harsher
 * results than other units. A casualty reduction wounds it unless it came from a casualty morale
 * check, and breaking a leader that is already broken kills it. Outside the close combat and rout
 * phases, its death or breaking queues a non-blocking event carrying the leader before the base
 * handling runs.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Leader : SMC {
	public string name;
	public int leadershipDRM;

	public Leader () {}

	public Leader (string nationality_, string owner_, SMCCapability cap, int locationID_) {
		setupCondition = SetupCondition.DEFAULT();
		nationality = nationality_;
		owner = owner_;
		morale = cap.morale;
		brokenMorale = cap.brokenMorale;
		leadershipDRM = cap.leadershipDRM;
		canSelfRally = true;
		locationID = locationID_;
	}

	public Leader (string nationality_, string owner_, int morale_,int leadershipDRM_, int locationID_, SetupCondition setupCondition_) {
		setupCondition = setupCondition_;
		nationality = nationality_;
		owner = owner_;
		morale = morale_;
		// With this constructor, broken morale equals normal morale.
		brokenMorale = morale;
		leadershipDRM = leadershipDRM_;
		canSelfRally = true;
		locationID = locationID_;
	}

	public override void IsInitialized () {
		base.IsInitialized();
	}

	public override void KillInAction () {
		if (ww2t.scenario.phaseName != Scenario.PHASE_NAME_CLOSE_COMBAT && 
			ww2t.scenario.phaseName != Scenario.PHASE_NAME_ROUT) {
			ww2t.scenario.QueueEvent(new WW2TLLMCEvent(WW2TEvent.NON_BLOCKING, string.Empty, this));
		}
		base.KillInAction();
	}

	public override Infantry CasualtyReduction (bool fromCasualtyMC = false) {
		// After a casualty morale check the leader is killed outright; otherwise Wound decides the
		// result and the unit returned.
		if (fromCasualtyMC) {
			Report(new object[] { ReportEvent.CR_LEADER_CASUALTY_MC_ID});
			KillInAction();
			return null;
		}
		return Wound();
	}

	public int GetLeadershipDRM () {
		// The wounded check comes first. A wounded leader adds 1 even when pinned (for example, -2
		// becomes -1), and a pinned leader that is not wounded gives 0.
		if (isWounded) {
			return leadershipDRM + 1;
		}
		if (isPinned) {
			return 0;
		}
		return leadershipDRM;
	}

	public override void Break () {
		if (isBroken) {
			Report(new object[] { ReportEvent.BROKEN_LEADER_BROKEN_ID});
			KillInAction();
		}
		else {
			if (ww2t.scenario.phaseName != Scenario.PHASE_NAME_CLOSE_COMBAT && 
				ww2t.scenario.phaseName != Scenario.PHASE_NAME_ROUT) {
				ww2t.scenario.QueueEvent(new WW2TLLTCEvent(WW2TEvent.NON_BLOCKING, string.Empty, this));
			}
			base.Break();
		}
	}
}
