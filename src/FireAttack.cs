/*
 * Resolves one fire attack and applies its effects to the target units. A setup method builds the
 * FireAttackTarget, and DetermineTEM then sets each target location's terrain value. Execute or
 * ExecuteDC rolls two dice, runs the concealment and sniper steps, and calls ComputeIFTResult.
 * ComputeIFTResult splits each target location into firer groups and target groups, looks each
 * pair up on the infantry fire table, and passes the results to FireAttackResolution, which
 * changes the units and counts the outcomes. ShowEvent and LeaveResidualFirepower read diceRoll,
 * groupResults and resolution, so they must run after an Execute call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FireAttack {
	/// <summary>
	/// Built by one of the Setup methods. It must be set before Execute, ExecuteDC, DetermineTEM,
	/// ShowEvent or GetFireAttackTooltip, since each of them iterates its locations.
	/// </summary>
	public FireAttackTarget fireAttackTarget;
	public FireAttackType fireAttackType;
	public bool isThrowingDCAttackerAttackedAsWell;
	public bool isFireLaneDeclared;
	/// <summary>
	/// Replaced on every ComputeIFTResult call; the units have already been changed by the time
	/// this is assigned.
	/// </summary>
	public FireAttackResolution resolution;
	public DiceRoll diceRoll;
	/// <summary>
	/// Sum of the two dice from the latest roll. It is the basis for both the fire table lookup and
	/// the breakdown check.
	/// </summary>
	public int originalDR;
	/// <summary>
	/// Filled by CheckForMalfunctionedSupportWeapon and acted on only by
	/// RandomSelectMalfunctionedSupportWeapons. Entries accumulate across calls on the same
	/// instance.
	/// </summary>
	public List<SupportWeapon> breakdownSupportWeapons;
	/// <summary>
	/// Set only in Execute. When true, the fire table lookup uses a column shift of -1.
	/// </summary>
	public bool isCowering;
	/// <summary>
	/// Only read in this class, by ShowEvent, to add a notice line.
	/// </summary>
	public bool subsequentFirstFireUsed;
	public bool finalProtectiveFireUsed;
	public WW2T ww2t;
	/// <summary>
	/// Filled in Execute from the firing MMCs when the attack cowers; queried through
	/// IsUnitToBeMarkedWithFireCounterDueToCowering.
	/// </summary>
	private List<Unit> unitsToBeMarkedWithFireCounterDueToCowering;
	/// <summary>
	/// One entry per pairing of target location, firer group and target group. It is rebuilt by
	/// each ComputeIFTResult call.
	/// </summary>
	private List<FireAttackGroupResult> groupResults;

	public FireAttack(WW2T ww2t_, FireAttackType fireAttackType_){
		ww2t = ww2t_;
		fireAttackType = fireAttackType_;
		breakdownSupportWeapons = new List<SupportWeapon> ();
		unitsToBeMarkedWithFireCounterDueToCowering = new List<Unit> ();
		isCowering = false;
	}

	/// <summary>
	/// Normal fire attack. The order is: concealment loss and reveal for the firers, the dice roll,
	/// the sniper probe, the cowering decision, the table lookup with resolution, and finally the
	/// line-of-sight display.
	/// </summary>
	public void Execute(FireGroup fireGroup){
		// The firers are the MMCs, the leaders and the owner of each support weapon. The Contains
		// check keeps an owner who is already listed, or who holds two weapons, from being checked
		// twice.
		List<Unit> unitsToCheckForLoss = new List<Unit> (fireGroup.mmcs.ToArray ());
		unitsToCheckForLoss.AddRange (fireGroup.leaders.ToArray ());
		foreach (SupportWeapon sw in fireGroup.sws) {
			if (!unitsToCheckForLoss.Contains (sw.isPossessedByInfantry)) {
				unitsToCheckForLoss.Add (sw.isPossessedByInfantry);
			}
		}
		ConcealmentCheck cC = new ConcealmentCheck (ww2t);
		cC.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (unitsToCheckForLoss, true, false);
		cC.RequestRevealEvent (unitsToCheckForLoss, ww2t.scenario.actor, ww2t.scenario.GetOtherSide (ww2t.scenario.actor));

		// Example: dice of 3 and 5 give an originalDR of 8.
		diceRoll = ww2t.dice.Roll (2);
		originalDR = diceRoll.sum;

		// Needs at least one location in the fire group, because index 0 is read.
		WW2TSniperEvent.Probe (ww2t, fireGroup.side, originalDR, fireGroup.locations [0]);

		// Cowering needs doubles, such as (4,4), on a group that no leader directs. A random
		// selection of the group's MMCs is then kept for fire counter marking.
		if (!fireGroup.isDirectedByLeader && diceRoll.isDoubles) {
			isCowering = true;
			unitsToBeMarkedWithFireCounterDueToCowering = ww2t.dice.RandomSelectUnits (fireGroup.mmcs);
		}

		ComputeIFTResult(fireGroup, (float) originalDR, isCowering ? -1 : 0);

		// Clears the lines of sight first, so only this group's lines of sight stay shown.
		ww2t.game.vM.Display("ClearLineOfSights", null);
		foreach(KeyValuePair<LocKeyPair, LineOfSight> los in fireGroup.locationsToLOS){
			ww2t.game.vM.Display("ShowLOS", new object[]{los.Value});
		}
	}

	/// <summary>
	/// Demolition charge attack. The firer concealment step runs only for the ThrownDC type. Only
	/// the first support weapon goes through the breakdown check, and the table lookup always uses
	/// a column shift of 0.
	/// </summary>
	public void ExecuteDC(FireGroup fireGroup){
		if (fireAttackType == FireAttackType.ThrownDC) {
			List<Unit> unitsToCheckForLoss = new List<Unit> (fireGroup.mmcs.ToArray ());
			unitsToCheckForLoss.AddRange (fireGroup.leaders.ToArray ());
			foreach (SupportWeapon sw in fireGroup.sws) {
				if (!unitsToCheckForLoss.Contains (sw.isPossessedByInfantry)) {
					unitsToCheckForLoss.Add (sw.isPossessedByInfantry);
				}
			}
			ConcealmentCheck cC = new ConcealmentCheck (ww2t);
			cC.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (unitsToCheckForLoss, true, false);
			cC.RequestRevealEvent (unitsToCheckForLoss, ww2t.scenario.actor, ww2t.scenario.GetOtherSide (ww2t.scenario.actor));
		}
		diceRoll = ww2t.dice.Roll (2);
		originalDR = diceRoll.sum;

		WW2TSniperEvent.Probe (ww2t, fireGroup.side, originalDR, fireGroup.locations [0]);
		// fireGroup.sws must hold at least one weapon. This check only records a breakdown; it
		// does not call Malfunction.
		CheckForMalfunctionedSupportWeapon (fireGroup.sws [0]);
		// An empty breakdown list means the check above added nothing, so the log reports an
		// explosion. The table lookup below runs in both cases.
		if (breakdownSupportWeapons.Count == 0) {
			ww2t.game.vM.Log ("DC exploded on original DR: " + originalDR + " (" + diceRoll.result [0] + "," + diceRoll.result [1] + "), finalDR ");
		} else {
			ww2t.game.vM.Log ("DC malfunctioned on original DR: " + originalDR + " (" + diceRoll.result [0] + "," + diceRoll.result [1] + "), finalDR ");
		}
		ComputeIFTResult(fireGroup, (float) originalDR, 0);

		ww2t.game.vM.Display("ClearLineOfSights", null);
	}

	/// <summary>
	/// Example of the grouping for one location: units A (fpm 1, drm 0), B (fpm 1, drm 1) and C
	/// (fpm 0.5, drm 0) form three target groups. With two firer groups this gives six group
	/// results for that location. originalDR arrives as a float only to suit the table call.
	/// </summary>
	private void ComputeIFTResult(FireGroup fireGroup, float originalDR, int shiftColumn){
		groupResults = new List<FireAttackGroupResult> ();

		foreach (KeyValuePair<Location, FireAttackTargetLocation> ftl in fireAttackTarget.fireAttackTargetLocations) {
			Dictionary<float, Dictionary<float, List<FireAttackTargetUnit>>> groupedTargetUnitsByFPandDRM = new Dictionary<float, Dictionary<float, List<FireAttackTargetUnit>>> ();
			// group units into same FPM and DM
			if (ftl.Value.units.Count == 0) {
				// A location with no units still gets one placeholder group, with fpm key 1, drm
				// key 0 and an empty list. This keeps a result for that location, for example for
				// residual firepower.
				groupedTargetUnitsByFPandDRM.Add (1f, new Dictionary<float, List<FireAttackTargetUnit>> ());
				groupedTargetUnitsByFPandDRM [1f].Add (0f, new List<FireAttackTargetUnit> ());
			} else {
				foreach (FireAttackTargetUnit u in ftl.Value.units) {
					if (!groupedTargetUnitsByFPandDRM.ContainsKey (u.fpm.result)) {
						groupedTargetUnitsByFPandDRM.Add (u.fpm.result, new Dictionary<float, List<FireAttackTargetUnit>> ());
					}
					if (!groupedTargetUnitsByFPandDRM [u.fpm.result].ContainsKey (u.drm.result)) {
						groupedTargetUnitsByFPandDRM [u.fpm.result].Add (u.drm.result, new List<FireAttackTargetUnit> ());
					}
					groupedTargetUnitsByFPandDRM [u.fpm.result] [u.drm.result].Add (u);
				}
			}
			// LOS Actor Leader FP/DRM
			Dictionary<float, List<FireGroupFP>> fireGroupFPsByFPMresult = new Dictionary<float, List<FireGroupFP>> ();
			foreach (FireGroupFP fireGroupFP in fireGroup.fireGroupFPs) {
				// Firer entries are grouped by their GetDRMResult value for this location. That
				// key is added to the drm total below.
				float fpmResult = fireGroupFP.GetDRMResult (ftl.Value);
				if (!fireGroupFPsByFPMresult.ContainsKey (fpmResult)) {
					fireGroupFPsByFPMresult.Add (fpmResult, new List<FireGroupFP> ());
				}
				fireGroupFPsByFPMresult [fpmResult].Add (fireGroupFP);
			}

			foreach (KeyValuePair<float, List<FireGroupFP>> fireGroupFPsByFPM in fireGroupFPsByFPMresult) {
				foreach (KeyValuePair <float, Dictionary<float, List<FireAttackTargetUnit>>> fpmDrmGroup in groupedTargetUnitsByFPandDRM) {
					foreach (KeyValuePair<float, List<FireAttackTargetUnit>> drmGroup in fpmDrmGroup.Value) {
						float fpGroup = 0;
						foreach (FireGroupFP fireGroupFP in fireGroupFPsByFPM.Value) {
							// The summed firepower uses the fire group's fpm and the target
							// group's fpm key, so the same firers can produce different totals for
							// different target groups.
							fpGroup += fireGroupFP.GetFP (fireGroup.fpm.result, fpmDrmGroup.Key, ftl.Value);
						}

						// Total drm is fire group drm + hindrance + location drm + firer group key
						// + target drm key. Example: -1 + 1 + 2 + 0 + 1 = 3.
						float drmIFT = fireGroup.drm.result + fireGroup.hindranceDRM.result;
						drmIFT += ftl.Value.drm.result;
						drmIFT += fireGroupFPsByFPM.Key + drmGroup.Key;
						InfantryFireTableResult resultingIFT = ww2t.infantryFireTable.GetResult (fpGroup, originalDR, drmIFT, shiftColumn);

						// The first firer entry stands for its whole group. A missing location FPM
						// or DRM is replaced by a new object, so ShowEvent can always call
						// GetDebug on it.
						FPM firerGroupLocationFPM = fireGroupFPsByFPM.Value[0].GetLocationFPM(ftl.Value);
						DRM firerGroupLocationDRM = fireGroupFPsByFPM.Value [0].GetLocationDRM (ftl.Value);
						// An empty placeholder group has no unit to copy from, so new FPM and DRM
						// objects are used instead.
						FPM targetGroupFPM = drmGroup.Value.Count > 0 ? drmGroup.Value [0].fpm : new FPM ();
						DRM targetGroupDRM = drmGroup.Value.Count > 0 ? drmGroup.Value [0].drm : new DRM ();
						FireAttackGroupResult fireAttackGroupResult = new FireAttackGroupResult (drmGroup.Value, resultingIFT, ftl.Value, fireGroupFPsByFPM.Value [0].fpm, firerGroupLocationFPM == null ? new FPM () : firerGroupLocationFPM, 
							                                            firerGroupLocationDRM == null ? new DRM(): firerGroupLocationDRM, targetGroupFPM, targetGroupDRM, fireGroupFPsByFPM.Value, fpGroup);
						groupResults.Add (fireAttackGroupResult);
					}
				}
			}
		}
		// resolve FireAttack
		resolution = new FireAttackResolution(ww2t, groupResults);
	}

	/// <summary>
	/// Builds and displays the summary event. The LOS and cowering values appear only for attacks
	/// that are not DC detonations. Each group result adds its own lines, and its drm breakdown
	/// text goes to the log instead of the view.
	/// </summary>
	public void ShowEvent(FireGroup fireGroup, string actor){
		ViewEvent viewEvent = new ViewEvent ();
		foreach(KeyValuePair<Location, FireAttackTargetLocation> ftl in fireAttackTarget.fireAttackTargetLocations){
			viewEvent.AddLocation(ftl.Key);
		}

		viewEvent.AddLine();
		// AdvancingFire is shortened to "AdvFire", the three DC types get their own labels, and
		// any other type shows its enum name.
		string type = fireAttackType == FireAttackType.AdvancingFire ? "AdvFire" : fireAttackType.ToString(); 
		if(fireAttackType == FireAttackType.PlacedDC){
			type = "Placed DC Detonation";
		}else if(fireAttackType == FireAttackType.ThrownDC || fireAttackType == FireAttackType.ThrownDCResponse){
			type = "Thrown DC Detonation";
		}
		viewEvent.AddValue(type, Color.red);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
		if(fireAttackType != FireAttackType.PlacedDC && fireAttackType != FireAttackType.ThrownDC && fireAttackType != FireAttackType.ThrownDCResponse){
			string losInfo = "No LOS";
			if (fireGroup.hasLOS == FireGroup.LOS_ALL) {
				losInfo = "LOS";
			} else if (fireGroup.hasLOS == FireGroup.LOS_PARTIAL) {
				losInfo = "Partial LOS";
			} 
			viewEvent.AddValue(losInfo, Color.magenta);

			if(isCowering){
				viewEvent.AddValue("COWERING", Color.red);
			}
		}
		viewEvent.AddLine();
		viewEvent.AddValue("Original DR " + originalDR + " (" + diceRoll.result[0] + "," + diceRoll.result[1] + ")", Color.black);
		foreach(FireAttackGroupResult result in groupResults){
			viewEvent.AddLine();
			string resultDEBUG = "--- DRM Debug Loc# " + result.fireAttackTargetLocation.location.id + " " + result.fireAttackTargetLocation.drm.GetDebug() + fireGroup.drm.GetDebug() + fireGroup.hindranceDRM.GetDebug() + result.firerGroupDRM.GetDebug() + result.targetGroupDRM.GetDebug();
			string resultMetaDEBUG = "--- FPM Debug Loc# " + result.fireAttackTargetLocation.location.id + " " + fireGroup.fpm.GetDebug() + result.firerGroupFPM.GetDebug() + result.firerGroupLocationFPM.GetDebug() + result.targetGroupFPM.GetDebug();
			// Shows the sign explicitly: a drm of -2 prints "-2" and 0 prints "+0".
			viewEvent.AddValue("Loc #" + result.fireAttackTargetLocation.location.id + " DRM " + (result.result.drm < 0 ? "-" : "+") + Mathf.Abs(result.result.drm), Color.black);
			// Example: original DR 8 with drm -2 shows a final DR of 6.
			viewEvent.AddValue(" = Final DR " + (originalDR + result.result.drm),  Color.black);
			viewEvent.AddLine();
			viewEvent.AddValue(result.result.result.ToUpper()+ "/" + result.result.number, Color.blue);
			viewEvent.AddValue(result.result.fpIFT + " FP", Color.red);
			string units = string.Empty;
			foreach(FireAttackTargetUnit u in result.targetUnits){
				units += "#" + u.unit.id + " ";
			}
			viewEvent.AddValue("Units " + units);
			ww2t.game.vM.Log(resultDEBUG + resultMetaDEBUG);
		}

		if(subsequentFirstFireUsed || finalProtectiveFireUsed){
			viewEvent.AddLine();
			if(subsequentFirstFireUsed){
				viewEvent.AddValue("Some units using Subsequ. First Fire", Color.red);
			}
			if(finalProtectiveFireUsed){
				viewEvent.AddValue("Some units using Final Protect. Fire", Color.red);
			}
		}
		viewEvent.AddLine();
		// These totals come from the resolution across all groups, not from a single location.
		viewEvent.AddValue("KIA " + resolution.unitsEliminated, Color.red);
		viewEvent.AddValue("CR " + resolution.unitsReduced, Color.red);
		viewEvent.AddValue("Broken " + resolution.unitsBroken, Color.red);
		viewEvent.AddValue("Pinned " + resolution.unitsPinned, Color.red);
		ww2t.game.vM.Display("ShowEvent", new object[]{viewEvent});
	}

	/// <summary>
	/// Places or raises the residual firepower counter on location l. It takes the group result
	/// with the highest table firepower at targetLocation; on a tie the first one wins, because the
	/// comparison is strict. groupResults must hold at least one entry for targetLocation.
	/// </summary>
	public void LeaveResidualFirepower(Location l, FireAttackTargetLocation targetLocation){
		FireAttackGroupResult mostEffectiveResult = null;
		// find result with higher fp (most likely to be rest)
		foreach (FireAttackGroupResult result in groupResults) {
			if (result.fireAttackTargetLocation == targetLocation) {
				if (mostEffectiveResult == null || result.result.fpIFT > mostEffectiveResult.result.fpIFT) {
					mostEffectiveResult = result;
				}
			}
		}
		// determine how many FPs essentially fired
		float fp = mostEffectiveResult.fp;
		// Support weapons that are malfunctioned, have a fire lane, or have not first fired do not
		// count toward the residual amount, so their final FP is subtracted.
		foreach (FireGroupFP fGFP in mostEffectiveResult.fireGroupFPs) {
			if (fGFP.sw != null) {
				if (fGFP.sw.isMalfunctioned || fGFP.sw.hasFireLane || !fGFP.sw.hasFirstFired) {
					fp -= fGFP.finalFP;
				}
			}
		}
		// Half of the remaining firepower goes through GetFirepower with a second argument of 0.
		// For example, 12 becomes a lookup on 6.
		fp = ww2t.infantryFireTable.GetFirepower (fp / 2f, 0);
		// An existing counter is only ever raised, never lowered. A new counter is created only
		// when the value is at least 1.
		if(l.HasResidualFirepower()){
			if (fp > l.GetResidualFirepower ().fp) {
				l.GetResidualFirepower().SetNewFP (fp);
				l.GetResidualFirepower ().Refresh ();
			}
		}else if(fp >= 1){
			ResidualFirepower rFP = new ResidualFirepower (fp, l.id);
			ww2t.scenario.AddCounter (rFP);
		}
	}

	/// <summary>
	/// Does nothing if canDo is already false. The target constructor may itself clear canDo. An
	/// empty unit list or location list also fails, with the select-units tooltip.
	/// </summary>
	public void SetupAttackedUnitsAndLocations(string actor, List<Unit> units, List<Location> locations, ref bool canDo, ref string tooltip){
		if (canDo) {
			fireAttackTarget = new FireAttackTarget (this, actor, units, locations, ref canDo, ref tooltip);
			if (canDo) {
				if (fireAttackTarget.attackedUnits.Count == 0 || fireAttackTarget.fireAttackTargetLocations.Count == 0) {
					tooltip = Tooltip.TOOLTIP_SELECT_ATTACKED_UNITS;
					canDo = false;
				}
			}
		}
	}

	/// <summary>
	/// Demolition charge target: the single location and every unit in it, with no owner checks.
	/// </summary>
	public void SetupAttackedUnitsInDCLocation(string actor, MovingStack mS, Location location, ref bool canDo, ref string tooltip){
		if (canDo) {
			fireAttackTarget = new FireAttackTarget (this, actor, ref canDo, ref tooltip, mS, location);
		}
	}

	/// <summary>
	/// Target for fire at a moving stack. This path never checks or changes canDo.
	/// </summary>
	public void SetupAttackedUnitsAndLocations(string actor, MovingStack mS, List<Location> locations, bool isAimedAtHexVertex, VertexDirection hexVertexAimedAt){
		fireAttackTarget = new FireAttackTarget (this, actor, mS, locations, isAimedAtHexVertex, hexVertexAimedAt);
	}

	/// <summary>
	/// A flamethrower in the fire group sets every location's TEM to 0. Otherwise a FactoryBuilding
	/// location gets the factory TEM only when every firing location shares that same terrain
	/// object, and the stone building TEM otherwise. Any other terrain gets its chart TEM, raised
	/// to at least 0 by Mathf.Max.
	/// </summary>
	public void DetermineTEM(FireGroup fG){
		foreach(KeyValuePair<Location, FireAttackTargetLocation> ftl in fireAttackTarget.fireAttackTargetLocations){
			if (fG.containsFlamethrower) {
				ftl.Value.SetTEM (0);
			} else {
				bool isOnlyBuilding = true;
				float tem = 0;
				FactoryBuilding fB = null;
				if(ftl.Key.terrain.Is(typeof(FactoryBuilding))){
					fB = (FactoryBuilding) ftl.Key.terrain;
				}else{
					tem = Mathf.Max (ww2t.terrainChart.GetTEM (ftl.Key), tem);
					isOnlyBuilding = false;
				}
				if (isOnlyBuilding) {
					bool attackedOnlyFactoryBuildings = true;
					foreach (Location l in fG.locations) {
						// This compares object references. If fG.locations is empty, the flag
						// stays true and the factory TEM is used.
						if (l.terrain != fB) {
							attackedOnlyFactoryBuildings = false;
							break;
						}
					}
					if (attackedOnlyFactoryBuildings) {
						ftl.Value.SetTEM (ww2t.terrainChart.GetTEM (typeof(FactoryBuilding).ToString ()));
					} else {
						ftl.Value.SetTEM (ww2t.terrainChart.GetTEM (typeof(StoneBuilding).ToString ()));
					}
				} else {
					ftl.Value.SetTEM (tem);
				}
			}
		}
	}

	/// <summary>
	/// Returns how many flamethrowers an Infantry unit carries, and 0 for any other unit. AddUnit
	/// turns that count into a negative location modifier.
	/// </summary>
	public static int IsFTOperatorAttacked(Unit u){
		int ftMalus = 0;
		if (u.Is(typeof(Infantry))) {
			Infantry inft = (Infantry) u;
			foreach (SupportWeapon sw in inft.supportWeapons) {
				if (sw.Is (typeof(Flamethrower))) {
					ftMalus++;
				}
			}
		}
		return ftMalus;
	}

	/// <summary>
	/// A weapon breaks down when originalDR is at least breakdownNumber plus the maluses. Example:
	/// breakdownNumber 12 with sustained fire (-2) and captured use (-2) gives 8, so any roll of 8
	/// or more adds the weapon. Each malus category counts at most once, so the dc flag and a
	/// nationality mismatch together still give only -2.
	/// </summary>
	public bool CheckForMalfunctionedSupportWeapon(SupportWeapon sw){
		bool isMalfunctioned = false;
		int sustainedFireMalus = 0;
		// The sustained fire malus applies only to a weapon that has already first fired, and only
		// in FirstFire or FinalFire attacks.
		if (sw.hasFirstFired) {
			if (fireAttackType == FireAttackType.FirstFire || fireAttackType == FireAttackType.FinalFire) {
				sustainedFireMalus = -2;
				ww2t.game.vM.Log("Support Weapon #" + sw.id + " with -2 malus for Malfunction check due to using Sustained Fire");
			}
		}

		int flamethrowerAntiNonEliteMalus = 0;
		int capturedEquipmentMalus = 0;
		if (sw.Is(typeof(Flamethrower)) && sw.isPossessedByInfantry.Is(typeof(MMC))) {
			MMC mmc = (MMC) sw.isPossessedByInfantry;
			if (mmc.clazz != MMC.CLAZZ_ELITE) {
				flamethrowerAntiNonEliteMalus = -2;
				ww2t.game.vM.Log("Flamethrower #" + sw.id + " with -2 malus for Malfunction check due be used by non-elite operator");
			}
		} else if (sw.Is(typeof(DemolitionCharge))) {
			DemolitionCharge dc = (DemolitionCharge)sw;
			if (!dc.ownerWasElite) {
				flamethrowerAntiNonEliteMalus = -2;
				ww2t.game.vM.Log("DemolitionCharge #" + sw.id + " with -2 malus for Malfunction check due be used by non-elite operator");
			}
			if (dc.dcWasCaptured) {
				capturedEquipmentMalus = -2;
				ww2t.game.vM.Log ("DemolitionCharge #" + sw.id + " with -2 malus for Malfunction check due be used as captured equipment");
			}
		}
		if (sw.isPossessed && sw.isPossessedByInfantry.nationality != sw.nationality) {
			capturedEquipmentMalus = -2;
		}
			
		if(originalDR >= sw.breakdownNumber + sustainedFireMalus + flamethrowerAntiNonEliteMalus + capturedEquipmentMalus){
			breakdownSupportWeapons.Add (sw);
			isMalfunctioned = true;
		}
		return isMalfunctioned;
	}

	/// <summary>
	/// With one candidate, that weapon malfunctions. With several, the first entry of the random
	/// selection always malfunctions, and the walk stops at the first key lower than the previous
	/// one. The log counts only the weapons beyond the first.
	/// </summary>
	public void RandomSelectMalfunctionedSupportWeapons(){
		int nbrOfMalfunctionedSupportWeapons = 0;
		if (breakdownSupportWeapons.Count > 0) {
			if (breakdownSupportWeapons.Count > 1) {
				SortedList<int, int> rndGroups = ww2t.dice.RandomSelection (breakdownSupportWeapons.Count);
				int currentKey = 0;
				foreach (KeyValuePair<int, int> rndValues in rndGroups) {
					if(nbrOfMalfunctionedSupportWeapons >= 1 && rndValues.Key < currentKey){
						break;
					}
					currentKey = rndValues.Key;
					breakdownSupportWeapons [rndValues.Value].Malfunction ();
					nbrOfMalfunctionedSupportWeapons++;
				}
			} else {
				breakdownSupportWeapons [0].Malfunction ();
			}
		}
		if(nbrOfMalfunctionedSupportWeapons > 1){
			ww2t.game.vM.Log("Random Selection resulted in " + (nbrOfMalfunctionedSupportWeapons-1) + " additional malfunctioned SWs");
		}
	}

	public bool IsUnitToBeMarkedWithFireCounterDueToCowering(Unit u){
		return unitsToBeMarkedWithFireCounterDueToCowering.Contains (u);
	}

	/// <summary>
	/// Preview text per location. Firepower is summed with a target fpm of 1 and is 0 for an empty
	/// location. The drm shown is only fire group drm plus location drm. Example: "Loc# 12: 6 FP,
	/// DRM 2 ".
	/// </summary>
	public string GetFireAttackTooltip(FireGroup fireGroup){
		string tooltip = string.Empty;
		foreach(KeyValuePair<Location, FireAttackTargetLocation> ftl in fireAttackTarget.fireAttackTargetLocations){
			tooltip += "Loc# " + ftl.Key.id + ": ";
			float fp = 0;
			if(ftl.Value.units.Count > 0){
				foreach (FireGroupFP fGFP in fireGroup.fireGroupFPs) {
					fp += fGFP.GetFP (fireGroup.fpm.result, 1, ftl.Value);
				}
			} 
			tooltip += fp + " FP, DRM " + (fireGroup.drm.result + ftl.Value.drm.result) + " ";
		}
		return tooltip;
	}
}

/// <summary>
/// Stores one fire table lookup: the units it applies to, the firer entries that produced it, the
/// summed firepower, and the modifiers used, which ShowEvent reads back for its display and debug
/// text.
/// </summary>
public class FireAttackGroupResult{
	public List<FireAttackTargetUnit> targetUnits;
	public List<FireGroupFP> fireGroupFPs;
	public InfantryFireTableResult result;
	public FireAttackTargetLocation fireAttackTargetLocation;
	public FPM firerGroupFPM;
	public FPM firerGroupLocationFPM;
	public DRM firerGroupDRM;
	public FPM targetGroupFPM;
	public DRM targetGroupDRM;
	public float fp;

	public FireAttackGroupResult(List<FireAttackTargetUnit> targetUnits_, InfantryFireTableResult result_, FireAttackTargetLocation fireAttackTargetLocation_, FPM firerGroupFPM_, FPM firerGroupLocationFPM_ ,DRM firerGroupDRM_, FPM targetGroupFPM_, DRM targetGroupDRM_, List<FireGroupFP> fireGroupFPs_, float fp_){
		targetUnits = targetUnits_;
		result = result_;
		fireAttackTargetLocation = fireAttackTargetLocation_;
		firerGroupFPM = firerGroupFPM_;
		firerGroupLocationFPM = firerGroupLocationFPM_;
		firerGroupDRM = firerGroupDRM_;
		targetGroupFPM = targetGroupFPM_;
		targetGroupDRM = targetGroupDRM_;
		fireGroupFPs = fireGroupFPs_;
		fp = fp_;
	}
}

/// <summary>
/// Applies fire table results to units. The counters accumulate over every group handled by one
/// instance, and resultingUnits collects the unit list returned for each group.
/// </summary>
public class FireAttackResolution {
	public int unitsEliminated;
	public int unitsReduced;
	public int unitsBroken;
	public int unitsPinned;
	public List<Unit> resultingUnits;
	private WW2T ww2t;

	public FireAttackResolution(WW2T ww2t_, List<FireAttackGroupResult> fireAttackGroupResults){
		ww2t = ww2t_;
		resultingUnits = new List<Unit> ();
		foreach (FireAttackGroupResult fAGR in fireAttackGroupResults) {
			List<Unit> units = new List<Unit> ();
			foreach(FireAttackTargetUnit u in fAGR.targetUnits){
				units.Add (u.unit);
			}
			resultingUnits.AddRange (ComputeResult (fAGR.result, units));
		}
	}

	public FireAttackResolution(WW2T ww2t_, InfantryFireTableResult iftResult, List<Unit> affectedUnits){
		ww2t = ww2t_;
		resultingUnits = new List<Unit>();
		resultingUnits.AddRange (ComputeResult (iftResult, affectedUnits));
	}

	/// <summary>
	/// Returns the affected units after the changes, including units produced by casualty reduction
	/// or morale checks. A NONE result skips all changes, but the later step for already broken
	/// units still runs.
	/// </summary>
	private List<Unit> ComputeResult(InfantryFireTableResult iftResult, List<Unit> affectedUnits){
		if (iftResult.result != InfantryFireTableResult.NONE) {
			ConcealmentCheck cC = new ConcealmentCheck (ww2t);
			cC.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (affectedUnits, false, false);
			if (iftResult.result == InfantryFireTableResult.KIA) {
				// At least iftResult.number units are eliminated. After that, elimination
				// continues until a key falls below the previous one.
				SortedList<int, int> rndGroups = ww2t.dice.RandomSelection (affectedUnits.Count);
				int currentKey = 0;
				int eliminatedBefore = unitsEliminated;
				foreach (KeyValuePair<int, int> rndValues in rndGroups) {
					if(unitsEliminated - eliminatedBefore >= iftResult.number && rndValues.Key < currentKey){
						break;
					}
					currentKey = rndValues.Key;
					affectedUnits [rndValues.Value].KillInAction ();
					unitsEliminated++;
				}
				affectedUnits = Unit.CleanUnits (affectedUnits);
				// Iterates over a copy because the loop adds and removes entries. Broken survivors
				// are reduced and replaced by the returned unit, if any; unbroken survivors are
				// broken.
				foreach (Unit u in affectedUnits.ToArray()) {
					if (u.isBroken) {
						Infantry r = u.CasualtyReduction (false);
						unitsReduced++;
						if (r != null) {
							affectedUnits.Add(r);
						}
						affectedUnits.Remove (u);
					} else {
						u.Break ();
						unitsBroken++;
					}
				}
			} else if (iftResult.result == InfantryFireTableResult.CR) { 
				SortedList<int, int> rndGroups = ww2t.dice.RandomSelection (affectedUnits.Count);
				int currentKey = 0;
				// This local list holds the units returned by reduction and hides the field of the
				// same name.
				List<Unit> resultingUnits = new List<Unit> ();
				int casualties = 0;
				foreach (KeyValuePair<int, int> rndValues in rndGroups) {
					if(casualties >= 1 && rndValues.Key < currentKey){
						break;
					}
					currentKey = rndValues.Key;
					casualties++;
					// An SMC is wounded rather than reduced. A reduction that returns null counts
					// as an elimination.
					if (affectedUnits [rndValues.Value].Is (typeof(SMC))) {
						SMC s = (SMC)affectedUnits [rndValues.Value];
						s.Wound ();
					} else {
						Infantry r = affectedUnits [rndValues.Value].CasualtyReduction (false);
						if (r != null) {
							resultingUnits.Add (r);
							unitsReduced++;
						} else {
							unitsEliminated++;
						}
					}
				}
				affectedUnits = Unit.CleanUnits (affectedUnits);
				affectedUnits.AddRange (resultingUnits);
				// The morale check covers the survivors together with the reduced units, using the
				// result's number.
				MoraleCheck mCheck = new MoraleCheck (affectedUnits, iftResult.number, true);
				affectedUnits.AddRange (mCheck.resultingUnits);
				ReadInResultNumbers (mCheck);
			} else if(iftResult.result == InfantryFireTableResult.MC || iftResult.result == InfantryFireTableResult.NMC){
				affectedUnits = Unit.CleanUnits (affectedUnits);
				MoraleCheck mCheck = new MoraleCheck (affectedUnits, iftResult.number, true);
				affectedUnits.AddRange (mCheck.resultingUnits);
				ReadInResultNumbers (mCheck);
			}else if(iftResult.result == InfantryFireTableResult.PTC){
				affectedUnits = Unit.CleanUnits (affectedUnits);
				PinTaskCheck pinCheck = new PinTaskCheck(affectedUnits, iftResult.number, true);
				unitsPinned += pinCheck.unitsPinned;
			}
			// Passes the current actor as both sides of the reveal request.
			cC.RequestRevealEvent (affectedUnits, ww2t.scenario.actor, ww2t.scenario.actor);
		}

		if (iftResult.inflictsDMOnAlreadyBrokenUnits) {
			affectedUnits = Unit.CleanUnits (affectedUnits);
			foreach (Unit u in affectedUnits) {
				if (u.isBroken && !u.isDesperationMorale) {
					u.DM ();
					ww2t.game.vM.Log ("Enemy Unit #" + u.id + " became DM again");
				}
			}
		}

		return affectedUnits;
	}

	private void ReadInResultNumbers(MoraleCheck mC){
		unitsReduced += mC.unitsReduced;
		unitsEliminated += mC.unitsEliminated;
		unitsPinned += mC.unitsPinned;
		unitsBroken += mC.unitsBroken;
	}
}

/// <summary>
/// Gathers the attacked units and their locations. Each location gets a FireAttackTargetLocation
/// that holds its units and modifiers.
/// </summary>
public class FireAttackTarget{
	public List<Unit> attackedUnits;
	public Dictionary<Location, FireAttackTargetLocation> fireAttackTargetLocations;
	public VertexDirection hexVertexAimedAt;
	public bool isAimedAtHexVertex;
	public bool attackedUnitsBypassing;
	public List<int> bypassedHexSides;
	public MovingStack movingStack;
	public FireAttack fireAttack;

	/// <summary>
	/// Fails on the first offboard or own unit, and stops there, which leaves the lists partly
	/// filled. Selected locations that are not offboard are added, and then every unit standing in
	/// any target location joins the attack. An own unit found there also fails.
	/// </summary>
	public FireAttackTarget(FireAttack fireAttack_, string actor, List<Unit> units, List<Location> locations, ref bool canDo, ref string tooltip){
		fireAttack = fireAttack_;
		attackedUnits = new List<Unit> ();
		fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation> ();

		foreach(Unit u in units){
			if(u.IsOffboard()){
				tooltip = Tooltip.TOOLTIP_OFFBOARD;
				canDo = false;
				break;
			}
			if (u.owner == actor) {
				tooltip = Tooltip.TOOLTIP_OWN_UNITS;
				canDo = false;
				break;
			}
			if(!fireAttackTargetLocations.ContainsKey(u.location)){
				AddLocation(u.location);
			}
			AddUnit (u);
		}
		foreach (Location l in locations) {
			// one cannot fire at offboard fire
			if (!fireAttackTargetLocations.ContainsKey (l) && !l.hex.IsOffboard()) {
				AddLocation (l);
			}
		}
		// add all units at selected locations
		if (canDo) {
			foreach (KeyValuePair<Location, FireAttackTargetLocation> l in fireAttackTargetLocations) {
				List<Unit> unitsAtLocation = l.Key.GetUnits ();
				foreach (Unit u in unitsAtLocation) {
					if (!attackedUnits.Contains (u)) {
						if (u.owner == actor) {
							tooltip = Tooltip.TOOLTIP_OWN_UNITS;
							canDo = false;
							break;
						}
						AddUnit (u);
					}
				}
				if (!canDo) {
					break;
				}
			}
		}
	} 

	public FireAttackTarget(FireAttack fireAttack_, string actor, ref bool canDo, ref string tooltip, MovingStack movingStack_, Location location){
		fireAttack = fireAttack_;
		attackedUnits = new List<Unit> ();
		movingStack = movingStack_;
		fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation> ();
		AddLocation (location);
		foreach (KeyValuePair<Location, FireAttackTargetLocation> l in fireAttackTargetLocations) {
			List<Unit> unitsAtLocation = l.Key.GetUnits ();
			foreach (Unit u in unitsAtLocation) {
				if (!attackedUnits.Contains (u)) {
					AddUnit (u);
				}
			}
		}
	}

	/// <summary>
	/// Adds the stack's units and their locations. An extra location is skipped when the stack
	/// bypassed during its last move and the location is in the hex of its last location. The
	/// bypass data and vertex aim are recorded only for a stack that bypassed.
	/// </summary>
	public FireAttackTarget(FireAttack fireAttack_, string actor, MovingStack movingStack_, List<Location> locations, bool isAimedAtHexVertex_, VertexDirection hexVertexAimedAt_){
		fireAttack = fireAttack_;
		attackedUnits = new List<Unit> ();
		movingStack = movingStack_;
		fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation> ();
		foreach (Unit u in movingStack.GetUnits()) {
			if (!fireAttackTargetLocations.ContainsKey (u.location)) {
				AddLocation (u.location);
			}
			AddUnit (u);
		}
		foreach (Location l in locations) {
			if (!fireAttackTargetLocations.ContainsKey (l) && !l.hex.IsOffboard()) {
				if (!movingStack.HasBypassedDuringLastMove () || movingStack.GetLastLocation().hex != l.hex) {
					AddLocation (l);
				}
			}
		}
		// Add bypassing units which may have passed through stone building
		if (movingStack.HasBypassedDuringLastMove ()) {
			attackedUnitsBypassing = true;
			bypassedHexSides = movingStack.GetBypassedHexSidesOfLastMove();
			if (isAimedAtHexVertex_) {
				isAimedAtHexVertex = true;
				hexVertexAimedAt = hexVertexAimedAt_;
			}
		}
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so callers check ContainsKey first.
	/// </summary>
	private void AddLocation(Location l){
		fireAttackTargetLocations.Add (l, new FireAttackTargetLocation (l, this));
	}

	/// <summary>
	/// The unit's location must already be added, or the indexer throws. Each flamethrower carrier
	/// adds its own modifier, so two carriers that each hold one flamethrower add -1 twice.
	/// </summary>
	private void AddUnit(Unit u){
		attackedUnits.Add (u);
		fireAttackTargetLocations [u.location].AddUnit (u);
		int ftOffensive = FireAttack.IsFTOperatorAttacked (u);
		if (ftOffensive > 0) {
			fireAttackTargetLocations[u.location].drm.AddModifier(DRModifier.FT_VULNERABILITY(-ftOffensive));
		}
	}
		

}
