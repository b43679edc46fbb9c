/*
 * A half-size multi-man counter, built either from a capability chart entry or by copying a
 * Squad's movement, fire and status state together with the split capability values. Copying from
 * a squad takes two steps. The constructor copies plain fields and remembers the source squad;
 * IsInitialized later copies its passage lists and event reports, optionally moves its support
 * weapons, and then drops the reference. Recombine reverses a split by building a Squad from two
 * half squads and swapping the counters in the scenario.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class HalfSquad : MMC {
	Squad copiedFromSquad;
	bool copyWithSupportWeapons;
	/// <summary>
	/// These named flags are passed as the third constructor argument; the second one keeps its
	/// default of false.
	/// </summary>
	public static bool COPY_WITH_SUPPORT_WEAPONS = true;
	public static bool COPY_WITHOUT_SUPPORT_WEAPONS;

	public HalfSquad () {}

	/// <summary>
	/// Turn state comes from the squad, while firepower, range, morale and the other combat values
	/// come from cap. The result keeps the squad's progress through the turn but has half-squad
	/// strength.
	/// </summary>
	public HalfSquad (Squad squad, MMCCapability cap, bool copyWithSupportWeapons_) {
		copiedFromSquad = squad;
		copyWithSupportWeapons = copyWithSupportWeapons_;
		nationality = squad.nationality;
		setupCondition = squad.setupCondition;
		owner = squad.owner;
		clazz = squad.clazz;
		locationID = squad.locationID;
		mfLeaderBonus = squad.mfLeaderBonus;
		mfLeaderBonusSpent = squad.mfLeaderBonusSpent;
		ppLeaderBonus = squad.ppLeaderBonus;
		ppLeaderBonusSpent = squad.ppLeaderBonusSpent;
		ppMalus = squad.ppMalus;
		mf = squad.mf;
		mfSpent = squad.mfSpent;
		mfRoadBonus = squad.mfRoadBonus;
		mfRoadBonusSpent = squad.mfRoadBonusSpent;
		isPinned = squad.isPinned;
		canSelfRally = squad.canSelfRally;
		isDesperationMorale = squad.isDesperationMorale;
		isBroken = squad.isBroken;
		hasMoveEnded = squad.hasMoveEnded;
		hasAdvanced = squad.hasAdvanced;
		hasPrepFired = squad.hasPrepFired;
		hasFirstFired = squad.hasFirstFired;
		hasFinalFired = squad.hasFinalFired;
		hasMoved = squad.hasMoved;
		isAssaulting = squad.isAssaulting;
		isExhausted = squad.isExhausted;
		wasExhausted = squad.wasExhausted;
		isBoundingFire = squad.isBoundingFire;
		isKIA = squad.isKIA;
		mustRout = squad.mustRout;
		canRout = squad.canRout;
		mustCC = squad.mustCC;
		isInMelee = squad.isInMelee;
		isWithdrawingFromMelee = squad.isWithdrawingFromMelee;
		withdrawToLocation = squad.withdrawToLocation;
		hasFired = squad.hasFired;
		isConcealed = squad.isConcealed;
		isConcealedDuringSetup = squad.isConcealedDuringSetup;
		isHidden = squad.isHidden;
		variant = cap.variant;
		fp = cap.fp;
		range = cap.range;
		morale = cap.morale;
		assaultFire = cap.assaultFire;
		sprayingFire = cap.sprayingFire;
		elr = cap.elr;
		brokenMorale = cap.brokenMorale;
		smokePlacementExponent = cap.smokePlacementExponent;
		bpv = cap.bpv;
	}

	public HalfSquad (string nationality_, string owner_, MMCCapability cap, int locationID_) {
		nationality = nationality_;
		setupCondition = SetupCondition.DEFAULT();
		owner = owner_;
		clazz = cap.clazz;
		variant = cap.variant;
		fp = cap.fp;
		range = cap.range;
		morale = cap.morale;
		assaultFire = cap.assaultFire;
		sprayingFire = cap.sprayingFire;
		elr = cap.elr;
		brokenMorale = cap.brokenMorale;
		smokePlacementExponent = cap.smokePlacementExponent;
		bpv = cap.bpv;
		locationID = locationID_;
	}

	public override void IsInitialized () {
		base.IsInitialized();
		// copiedFromSquad is private, so XmlSerializer does not save it; a loaded half squad skips
		// this block.
		if (copiedFromSquad != null) {
			// The lists are copied rather than shared, so later movement of either unit leaves the
			// other's history unchanged.
			terrainsPassed = new List<int>(copiedFromSquad.terrainsPassed);
			locationsPassed = new List<int>(copiedFromSquad.locationsPassed);
			differentLocationsPassed = new List<int>(copiedFromSquad.differentLocationsPassed);
			if (copyWithSupportWeapons) {
				// ToArray takes a snapshot, because each transfer removes the weapon from the
				// squad's list while the loop runs.
				foreach (SupportWeapon sw in copiedFromSquad.supportWeapons.ToArray()) {
					sw.TransferFromInfantryToInfantry(this);
				}
			}
			reportedEvents.AddRange(copiedFromSquad.reportedEvents);
			lastReportedEventID = copiedFromSquad.lastReportedEventID;
			// Cleared so that a later IsInitialized call does not copy or transfer a second time.
			copiedFromSquad = null;
		}
	}

	public override int GetSizeNumber () {
		return 2;
	}

	public override void KillInAction () {
		base.KillInAction();
	}

	public override Infantry CasualtyReduction (bool fromCasualtyMC) {
		// A half squad has no smaller form, so a casualty reduction kills it and returns null as
		// the replacement.
		KillInAction();
		vM.Log("Half Squad killed by CR");
		return null;
	}

	public override int GetSorting() {
		if (IsConcealed()) {
			return base.GetSorting() - 1000;
		}
		return base.GetSorting();
	}

	public override float GetIPC () {
		// Used by Infantry.GetPPMFMalus, where portage points above 2 (above 1 when exhausted)
		// become a movement penalty.
		return 2f;
	}

	public Squad Recombine (HalfSquad otherHalfSquad) {
		// Looks up the full squad's capability with this half squad's nationality, class and
		// variant, using the Squad type name as the unit-type key.
		MMCCapability cap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(Squad).ToString(), variant);
		Squad squad = new Squad (this, otherHalfSquad, cap, COPY_WITH_SUPPORT_WEAPONS);
		// The new squad is added before both halves are deselected and removed; the other half
		// squad is removed too, so callers must not keep using either half.
		ww2t.scenario.AddCounter(squad);
		ww2t.selection.DeselectCounterOnRemove(this);
		ww2t.selection.DeselectCounterOnRemove(otherHalfSquad);
		ww2t.scenario.RemoveCounter(this);
		ww2t.scenario.RemoveCounter(otherHalfSquad);
		return squad;
	}
}
