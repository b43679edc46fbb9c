/*
 * Carries one fire attack, including thrown and placed demolition charges, from declaration to
 * resolution. The full constructor stores the live FireAttack and FireGroup and also copies them
 * into plain ID lists and flags. When those objects are absent, IsInitialized rebuilds them from
 * the IDs and recomputes TEM. Display executes the attack and runs the per-type bookkeeping that
 * marks units and support weapons as having fired. It also leaves residual firepower against
 * moving stacks, records new leader-directed fire groups, shows the result and then runs morale
 * checks for units that used final protective fire. A thrown charge may queue a response attack at
 * the front of the event queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TFireAttackEvent : WW2TEvent {

	public string actor;
	public string phaseName;

	public FireAttackType fireAttackType;
	public VertexDirection hexVertexDirectionAimedAt;
	public bool isAimedAtHexVertex;
	public bool isThrowingDCAttackerAttackedAsWell;
	public bool isFireLaneDeclared;

	/// <summary>
	/// Target units are stored only for the opportunity-style attack types. First fire instead
	/// stores the hex-vertex aim, and the moving stack is found again by location.
	/// </summary>
	public List<int> targetLocationIDs;
	public List<int> targetUnitIDs;
	public List<int> fireGroupSWIDs;
	public List<int> fireGroupUnitIDs;
	public List<int> fireGroupLeaderIDs;

	FireAttack fireAttack;
	FireGroup fireGroup;
	MovingStack movingStack;
	// Key: location where unit was -> Value: list of units that FPF'd there
	Dictionary<Location, List<Unit>> unitsUsingFPF;

	public WW2TFireAttackEvent() : base() { }
	public WW2TFireAttackEvent(bool isBlocking_, string previousActor_, FireAttack fireAttack_, FireGroup fireGroup_, string phaseName_) : base(isBlocking_, previousActor_)  {
		// The firing side is the side that was acting when the attack was declared, and Free
		// restores that same value.
		actor = previousActor_;
		phaseName = phaseName_;

		fireAttack = fireAttack_;
		isThrowingDCAttackerAttackedAsWell = fireAttack.isThrowingDCAttackerAttackedAsWell;
		isFireLaneDeclared = fireAttack.isFireLaneDeclared;
		fireGroup = fireGroup_;

		targetLocationIDs = new List<int>();
		foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in fireAttack.fireAttackTarget.fireAttackTargetLocations) {			
			targetLocationIDs.Add(kvp.Key.id);
		}

		fireAttackType = fireAttack.fireAttackType;
		// Attacks on stationary targets record target unit IDs. First fire, and thrown charges
		// during movement, instead keep the moving stack and any vertex aim.
		if (fireAttackType == FireAttackType.PrepFire ||
			fireAttackType == FireAttackType.FinalFire || 
			fireAttackType == FireAttackType.AdvancingFire ||
			fireAttackType == FireAttackType.PlacedDC ||
			(fireAttackType == FireAttackType.ThrownDC && fireGroup.phaseName != Scenario.PHASE_NAME_MOVEMENT)) {			
			
			targetUnitIDs = new List<int>();
			foreach (Unit unit in fireAttack.fireAttackTarget.attackedUnits) {
				targetUnitIDs.Add(unit.id);
			}

		} else if (fireAttackType == FireAttackType.FirstFire ||
			(fireAttackType == FireAttackType.ThrownDC && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT)) {
			
			isAimedAtHexVertex = fireAttack.fireAttackTarget.isAimedAtHexVertex;
			hexVertexDirectionAimedAt = fireAttack.fireAttackTarget.hexVertexAimedAt;
			movingStack = fireAttack.fireAttackTarget.movingStack;
		}		

		// These assignments share the fire group's list objects rather than copying them.
		fireGroupLeaderIDs = fireGroup.leaderIDs;
		fireGroupUnitIDs = fireGroup.unitIDs;
		fireGroupSWIDs = fireGroup.swIDs;

	}

	public override void IsInitialized() {
		base.IsInitialized();		

		// fireAttack is set only by the full constructor, so this branch rebuilds the attack from
		// the public ID lists and flags.
		if (fireAttack == null) {		
			//Setup fireAttack
			bool valid = true;
			string externalResult = string.Empty;

			List<Location> targetLocations = new List<Location>();
			foreach (int id in targetLocationIDs) {
				targetLocations.Add(ww2t.map.GetLocationByID(id));
			}

			fireAttack = new FireAttack(ww2t, fireAttackType);
			fireAttack.isThrowingDCAttackerAttackedAsWell = isThrowingDCAttackerAttackedAsWell;
			fireAttack.isFireLaneDeclared = isFireLaneDeclared;

			if (fireAttackType == FireAttackType.PrepFire ||
				fireAttackType == FireAttackType.FinalFire ||
				fireAttackType == FireAttackType.AdvancingFire ||
				fireAttackType == FireAttackType.PlacedDC ||
				(fireAttackType == FireAttackType.ThrownDC && phaseName != Scenario.PHASE_NAME_MOVEMENT)) {

				List<Unit> attackedUnits = new List<Unit>();
				foreach (int id in targetUnitIDs) {
					// Looks units up whether or not they have been eliminated, so the rebuilt
					// target list keeps the same members as the stored IDs.
					attackedUnits.Add(ww2t.scenario.GetUnitKIAOrNotByID(id));
				}
				
				fireAttack.SetupAttackedUnitsAndLocations(actor, attackedUnits, targetLocations, ref valid, ref externalResult);				

			} else if (fireAttackType == FireAttackType.FirstFire ||
				(fireAttackType == FireAttackType.ThrownDC && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT)) {

				//movingStack will have been synced, but fireproperties should not be reset...
				movingStack = ww2t.scenario.GetLastMovingStackAtLocation(targetLocations[0]);
				fireAttack.SetupAttackedUnitsAndLocations(actor, movingStack, targetLocations, isAimedAtHexVertex, hexVertexDirectionAimedAt);
			}

			//Setup fireGroup
			fireGroup = new FireGroup(ww2t, phaseName);
			fireGroup.unitIDs = fireGroupUnitIDs;
			fireGroup.leaderIDs = fireGroupLeaderIDs;
			fireGroup.swIDs = fireGroupSWIDs;
			fireGroup.SetupFromIDs(fireAttack);

			fireGroup.TestValidity(ref valid, ref externalResult, fireAttack);
			fireAttack.DetermineTEM(fireGroup);
		}
	}

	public override void Free() {
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display() {
		
		// Demolition charge types resolve through ExecuteDC and their own finishing step. All
		// other types use Execute.
		if (fireAttack.fireAttackType == FireAttackType.ThrownDC || 
			fireAttack.fireAttackType == FireAttackType.ThrownDCResponse ||
			fireAttack.fireAttackType == FireAttackType.PlacedDC) {
			fireAttack.ExecuteDC(fireGroup);
			if (fireAttack.fireAttackType == FireAttackType.PlacedDC) {
				FinishPlacedDC();
            } else {
				FinishThrowDC();
			}
		} else {
			fireAttack.Execute(fireGroup);
		}

		// Each attack type's bookkeeping runs after resolution, because cowering and rate-of-fire
		// checks read the attack's dice roll.
		if (fireAttackType == FireAttackType.PrepFire) { FinishPrepFire(); }
		if (fireAttackType == FireAttackType.FinalFire) { FinishFinalFire(); }
		if (fireAttackType == FireAttackType.AdvancingFire) { FinishAdvancingFire(); }
		// The final protective fire map is created just before FinishFirstFire fills it. It is
		// read below only when final protective fire was used.
		if (fireAttackType == FireAttackType.FirstFire) { unitsUsingFPF = new Dictionary<Location, List<Unit>>(); FinishFirstFire(); }

		fireAttack.RandomSelectMalfunctionedSupportWeapons();
		
		foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower) {
			infantry.LoseInherentFirepower();
		}

		// Only new fire groups that a leader directs are registered with the scenario.
		if (fireGroup.isDirectedByLeader && fireGroup.isNewFireGroup) {
			ww2t.scenario.AddFireGroup(fireGroup);
		}

		fireAttack.ShowEvent(fireGroup, actor);

		//Handle Breaking Units from FPF, done after fireattack to display original MC die roll
		if (fireAttack.finalProtectiveFireUsed) {
			foreach (KeyValuePair<Location, List<Unit>> kvp in unitsUsingFPF) {
				MoraleCheck check = new MoraleCheck(fireAttack.diceRoll, kvp.Value, 0);
				
				ViewEvent ve = new ViewEvent(kvp.Key);
				ve.AddLine();
				ve.AddValue("MC due to Units using FPF", Color.black);
				ve.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
				ve.AddLine();
				ve.AddValue("Loc #" + kvp.Key.id);
				ve.AddLine();
				ve.AddValue("Units ");
				foreach (Unit unit in kvp.Value) { ve.AddValue("#" + unit.id + " "); }
				ve.AddLine();
				ve.AddValue("KIA " + check.unitsEliminated, Color.red);
				ve.AddValue("CR " + check.unitsReduced, Color.red);
				ve.AddValue("Broken " + check.unitsBroken, Color.red);
				ve.AddValue("Pinned " + check.unitsPinned, Color.red);

				ww2t.game.vM.Display("ShowEvent", new object[] { ve });
			}
		}

		hasBeenDisplayed = true;
	}

	void FinishThrowDC() {
		//Leave residual fp
		if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) {
			LeaveResidualFirepower();
		}

		// The thrower is attacked as well only when the flag is set and no support weapon broke
		// down. Otherwise the charge is used up normally.
		if (isThrowingDCAttackerAttackedAsWell && fireAttack.breakdownSupportWeapons.Count == 0) {
			//Throwing unit is attacked as well
			bool valid = true;
			string externalResult = string.Empty;
			FireAttack response = new FireAttack(ww2t, FireAttackType.ThrownDCResponse);
			// The response targets the moving stack in the charge's location. Its fire group holds
			// only that charge, with a fixed thrown-charge modifier.
			response.SetupAttackedUnitsInDCLocation(actor, movingStack, fireGroup.sws[0].location, ref valid, ref externalResult);
			FireGroup responseFireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
			responseFireGroup.AddSupportWeapon(fireGroup.sws[0], ref valid, ref externalResult, response);
			response.DetermineTEM(responseFireGroup);
			responseFireGroup.drm.SetModifier(DRModifier.THROWN_DC(3));
			// Queued first and non-blocking, so the response resolves before any other queued
			// event.
			ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, response, responseFireGroup, ww2t.scenario.phaseName));
		} else {
			//Normal consequence
			fireGroup.sws[0].isPossessedByInfantry?.UseSupportWeapon(fireGroup.sws[0]);
			fireGroup.sws[0].Destroy();
			foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower) {
				infantry.LoseInherentFirepower();
			}
		}
	}

	void FinishPlacedDC() {
		fireGroup.sws[0].Destroy();
	}

	void FinishPrepFire() {				
		foreach (Unit unit in fireGroup.mmcs) {
			unit.PrepFire();
			unit.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders) {
			leader.PrepFire();
			leader.Refresh();
		}
		foreach (SupportWeapon sw in fireGroup.sws) {						
			sw.isPossessedByInfantry.UseSupportWeapon(sw);

			//Support weapon malfunctions no matter what after any firing

			fireAttack.CheckForMalfunctionedSupportWeapon(sw);
			//Cowering overruns multi
			if (fireAttack.diceRoll.result[0] > sw.rateOfFire || fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry)) {
				sw.hasPrepFired = true;
				sw.Refresh();
            } else {
				vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
			}			
		}		
	}

	void FinishFinalFire() {
		foreach (Unit unit in fireGroup.mmcs) {
			unit.FinalFire();
			unit.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders) {
			leader.FinalFire();
			leader.Refresh();
		}
		foreach (SupportWeapon sw in fireGroup.sws) {
			sw.isPossessedByInfantry.UseSupportWeapon(sw);

			//Support weapon malfunctions no matter what after any firing
			fireAttack.CheckForMalfunctionedSupportWeapon(sw);

			// Unlike prep fire, a weapon that has already first fired is marked final fired even
			// when the die allows multiple rate of fire.
			if (fireAttack.diceRoll.result[0] > sw.rateOfFire || sw.hasFirstFired || fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry)) {
				sw.hasFinalFired = true;
				sw.Refresh();
			} else {
				vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
			}			
		}
	}

	void FinishAdvancingFire() {
		foreach (Unit unit in fireGroup.mmcs) {
			unit.AdvancingFire();
			unit.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders) {
			leader.AdvancingFire();
			leader.Refresh();
		}
		foreach (SupportWeapon sw in fireGroup.sws) {
			sw.isPossessedByInfantry.UseSupportWeapon(sw);

			//Support weapon malfunctions no matter what after any firing
			fireAttack.CheckForMalfunctionedSupportWeapon(sw);

			// Cowering is checked first and marks the weapon. Multiple rate of fire is kept only
			// when the possessor is bounding fire and the first die is at most the rate of fire.
			if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry)) {
				// Cowering overruns multiple rof
				sw.hasPrepFired = true;
				sw.Refresh();
			} else if (sw.isPossessedByInfantry.isBoundingFire && fireAttack.diceRoll.result[0] <= sw.rateOfFire) {
				vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
			} else {
				sw.hasPrepFired = true;
				sw.Refresh();
			}			
		}
	}

	void FinishFirstFire() {		
		
		//Leaders and units not aimed at using FP, only leave residual FP
		foreach (Unit unit in fireGroup.mmcs) {
			// Only MMC entries in the group are processed. Each one steps through first fire,
			// subsequent first fire, then final protective fire.
			if (unit.Is(typeof(MMC))) {
				MMC mmc = (MMC)unit;
				movingStack.FiredUponBy(unit);
				// A unit that has first fired but not final fired uses subsequent first fire and
				// is marked final fired. A unit that has already final fired is using final
				// protective fire and is collected by location for a morale check.
				if (mmc.hasFirstFired && !mmc.hasFinalFired) {
					fireAttack.subsequentFirstFireUsed = true;
					mmc.FinalFire();
				} else if (mmc.hasFinalFired) {
					fireAttack.finalProtectiveFireUsed = true;
					if (!unitsUsingFPF.ContainsKey(mmc.location)) {
						unitsUsingFPF.Add(mmc.location, new List<Unit>());
					}
					unitsUsingFPF[mmc.location].Add(unit);
				} else {
					mmc.FirstFire();
				}

				// Cowering marks the unit as final fired, whichever branch ran above.
				if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(mmc)) {
					// Cowering overruns and
					mmc.FinalFire();
				}

				mmc.Refresh();				
			}			
		}
		foreach (Leader leader in fireGroup.leaders) {
			leader.FirstFire();
			// Leaders join the final protective fire map only if an MMC above used it, because the
			// flag is set during that loop.
			if (fireAttack.finalProtectiveFireUsed) {
				if (!unitsUsingFPF.ContainsKey(leader.location)) {
					unitsUsingFPF.Add(leader.location, new List<Unit>());
				}
				unitsUsingFPF[leader.location].Add(leader);
			}
			leader.Refresh();
		}
				
		// The moving stack is synced to the resolution's resulting units before residual firepower
		// is left against it.
		movingStack.SyncUnits(fireAttack.resolution.resultingUnits);
		
		foreach (SupportWeapon sw in fireGroup.sws) {
			sw.isPossessedByInfantry.UseSupportWeapon(sw);

			bool isCowering = fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry);
			bool isMalfunctioning = fireAttack.CheckForMalfunctionedSupportWeapon(sw);
				
			//Cowering will trigger both sw FF and FF as final fire
			if (sw.hasFirstFired) {
				sw.hasFinalFired = true;
            } else if (sw.hasFinalFired) {
				// do nothing
			} else if (isCowering || isMalfunctioning) {
				//sw has already fired this turn. Mark as having pr. fired.
				sw.hasFirstFired = true;
				sw.hasFinalFired = true;
			} else if (sw.hasDeclaredFireLane) {
				sw.hasFirstFired = true;
				// After a bypass move, the lane starts from the hex's own location instead of the
				// stack's last location.
				Location sourceLOC = movingStack.HasBypassedDuringLastMove()? movingStack.GetLastLocation().hex.GetLocation() : movingStack.GetLastLocation();
				FireLaneResidualFirepower.Create(ww2t, sw, sourceLOC);
			} else {
				//multi rof
				if (fireAttack.diceRoll.result[0] > sw.rateOfFire) {
					sw.hasFirstFired = true;
                } else {
					vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
                }				
			}

			sw.Refresh();
		}

		LeaveResidualFirepower();
	}

	void LeaveResidualFirepower() {
		Location lastLocation = movingStack.GetLastLocation();
		Location bypassedLocation = null;

		// After a bypass, the stack's last location is a bypass position. For target locations in
		// that same hex, residual firepower is placed in the hex's own location instead.
		if (movingStack.HasBypassedDuringLastMove()) {
			bypassedLocation = lastLocation.hex.GetLocation();			
		}
		
		//Leave Residual FP
		foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in fireAttack.fireAttackTarget.fireAttackTargetLocations) {
			//Make sure residual fire is not left in the same hex where a move was started on
			if (movingStack.HasBypassedDuringLastMove()) {
				if (kvp.Key.hex == bypassedLocation.hex) {
					//Leave one residual FP in bypassed location
					fireAttack.LeaveResidualFirepower(bypassedLocation, kvp.Value);
				} else {
					fireAttack.LeaveResidualFirepower(kvp.Key, kvp.Value);
				}
			} else {
				fireAttack.LeaveResidualFirepower(kvp.Key, kvp.Value);
			}
		}
	}
}
