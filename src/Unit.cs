/*
 * Base for movable player counters. It holds the movement allowance and the per-movement record of
 * terrains and locations crossed, plus fire, morale, concealment and removal flags. A movement
 * runs ResetMovement, then Move, Rout or LowCrawl calls that spend MF and end in SetLocation,
 * which refreshes line of sight. Morale and pin checks roll dice and compare against GetMorale or
 * brokenMorale. They then apply Break, Pin or CasualtyReduction and report each step. Subclasses
 * override GetMorale, CasualtyReduction, GetSizeNumber and GetMFWithWouldBeBonuses to change these
 * results.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;





[XmlInclude(typeof(Infantry))]
[XmlInclude(typeof(Dummy))]
public class Unit : PlayerCounter {
    
	
	
	public float mf;
	
	public float mfSpent;
	
	public float mfRoadBonus;
	
	public float mfRoadBonusSpent;
	
	public bool hasMoveEnded;
	public bool hasAdvanced;
	public bool hasPrepFired;
	public bool hasFirstFired;
	public bool hasFinalFired;
	public bool hasMoved;
	public bool hasLowCrawled;
	public bool isAssaulting;
	public bool isPinned;
	public bool isExhausted;
	public bool wasExhausted;
	public bool isBoundingFire;
	public bool isKIA;
	public bool mustRout;
	public bool canRout;
	public bool canReveal;
	public bool mustCC;
	public bool isInMelee;
	public bool isWithdrawingFromMelee;
	public int withdrawToLocation;
	public bool hasFired;
	public bool isConcealed;
	public bool isConcealedDuringSetup;
	public bool isHidden;
	public bool isHiddenDuringSetup;
	public int morale; // morale rating
	public int brokenMorale; // broken morale rating
	public bool canSelfRally;
	public bool isDesperationMorale;
	public bool isBroken;
    /// <summary>
    /// Ids of the locations the unit leaves during the current movement, in order; index 0 is the
    /// starting location.
    /// </summary>
    public List<int> locationsPassed;
    /// <summary>
    /// Locations entered during this movement, each listed once, excluding the starting location.
    /// </summary>
    public List<int> differentLocationsPassed;
	/// <summary>
	/// One terrain id per Move call: the crossed hexside's terrain, or the location's own terrain
	/// for moves within the same hex.
	/// </summary>
	public List<int> terrainsPassed;
    public bool isTemporarilyImmobilized;
	
	//other
    [XmlIgnore]
	public float mfRoadBonusWouldBe; // this determines the maximum if we want to spend bonusMF during movt phase

    
    
    
    public Unit() {}
    

    public override void IsInitialized() {
        base.IsInitialized();
	}
    
    
    
    
    
    /// <summary>
    /// Starts a new movement by clearing flags, spent totals and the three path lists;
    /// MovementPhase then sets the unit's MF. Move relies on these lists existing, so this must run
    /// before the first Move.
    /// </summary>
    public virtual void ResetMovement() {
		hasMoveEnded = false;
		hasAdvanced = false;
		isAssaulting = false;
		
		hasLowCrawled = false;
		
		mfSpent = 0;
		mfRoadBonusSpent = 0;
		
		terrainsPassed = new List<int>();
		locationsPassed = new List<int>();
        differentLocationsPassed = new List<int>();

        MovementPhase.ResetUnitMF(this);
    }
	
	
	
	
	
    
    
    public virtual void Move(float mfCost, Location targetLocation) {
		mfSpent += mfCost;
		LocationDirection locationDirection = location.GetLocationDirectionTo(targetLocation);
		// Same-hex moves, including up and down, cross no hexside, so the current location's
		// terrain is recorded instead.
		if(locationDirection == LocationDirection.Same || locationDirection == LocationDirection.Up || locationDirection == LocationDirection.Down) {
			terrainsPassed.Add(location.terrainID);
		} else {
			// The LocationDirection value is cast directly to Direction, so the two enums must
			// share values for the horizontal directions.
			HexSide hexSide = hex.GetHexSideByDirection((Direction)locationDirection);
			terrainsPassed.Add(hexSide.terrainID);
		}

        locationsPassed.Add(location.id);
        // Example: moving A to B and then back to A gives locationsPassed [A, B] and
        // differentLocationsPassed [B]; the return to A is skipped because A was the start.
        if(!differentLocationsPassed.Contains(targetLocation.id) && targetLocation.id != locationsPassed[0]) {
            differentLocationsPassed.Add(targetLocation.id);
        }

        hasMoved = true;
		
		
		SetLocation(targetLocation);
    }
	
    
    
    /// <summary>
    /// Rout and LowCrawl pay MF directly, with no bonus pools and no path record.
    /// </summary>
    public virtual void Rout(float mfCost, Location location_) {
        mf -= mfCost;
		mfSpent += mfCost;
		SetLocation(location_);
    }
    
	
	public virtual void LowCrawl(float mfCost, Location location_) {
        mf -= mfCost;
		mfSpent += mfCost;
		hasLowCrawled = true;
		SetLocation(location_);
    }
    
    
    /// <summary>
    /// Zeroes the remaining MF so no further move can be paid for.
    /// </summary>
    public virtual void EndMove() {
        mf = 0;
        hasMoveEnded = true;
    }
    
    
    
    
    




    
	
	public override void SetLocation(Location location_) {
        base.SetLocation(location_);
		// LOS is updated after the location changes, so it uses the new position.
		ww2t.scenario.UpdateLOSUnit(this);
	}








    
    public int HexSidesPassed() {
        return terrainsPassed.Count;
    }
    
    /// <summary>
    /// Counts the entries of terrainsPassed whose terrain is road or offboard; HexSidesPassed
    /// counts all entries.
    /// </summary>
    public int HexSidesPassedOnRoadOrOffboard() {
        int counter = 0;
        for(int i = 0; i < terrainsPassed.Count; i++) {
            if(ww2t.map.terrainByID[terrainsPassed[i]].id == Terrain2D.ID_ROAD || ww2t.map.terrainByID[terrainsPassed[i]].id == Terrain2D.ID_OFFBOARD) counter++;
        }
        return counter;
    }
	
	
	
	
	
	
	
	
	
	
    
    
	
	
    public virtual bool IsInGoodOrder() {
		bool inGoodOrder = true;
		if(isInMelee || isBroken) inGoodOrder = false;
        return inGoodOrder;
    }
	
	
	
	
	
	
	
	
	
	
	
	public virtual bool IsConcealed() {
        // Counts as concealed when either flag is set, so setup concealment applies even while
        // isConcealed is false.
        return isConcealed | isConcealedDuringSetup;
    }
    
    public bool IsHidden() {
        return isHidden | isHiddenDuringSetup;
    }
    
    
	
	
    public virtual void Pin() {
        // A broken unit is never pinned; it only gets a different report.
        if(isBroken) Report(ReportEvent.NOT_PINNED_ID);
        else {
            Report(ReportEvent.PINNED_ID);
            isPinned = true;
        }
    }
	
	
	
	
	
	
	
	
	
    
	

    public void Exhaust() {
        isExhausted = true;
		isAssaulting = false;
    }
    
    
	
	
	
	
	
    
	
	
	
	
	
	
	
	









    public void TI() {
        isTemporarilyImmobilized = true;
    }



    public bool IsKnownEnemy() {
        return !IsConcealed();
    }

    /// <summary>
    /// Known to toUnit only when this unit is not concealed and the scenario reports LOS from this
    /// unit to toUnit.
    /// </summary>
    public virtual bool IsKnownEnemy(Unit toUnit) {
        bool isKnownEnemy = true;
        if(IsConcealed()) {
            isKnownEnemy = false;
        } else {
            if(!ww2t.scenario.HasUnitLOSToUnit(this, toUnit)) {
                isKnownEnemy = false;
            }
        }
        return isKnownEnemy;
    }




    public void Conceal() {
        isConcealed = true;
        Report(ReportEvent.GAINS_CONCEALMENT_ID);
    }

	public virtual void Unconceal() {
		if(isConcealed) {
			Report(ReportEvent.UNCONCEALED_ID);
        	isConcealed = false;
		}
    }












    public override void Hide() {
        isHidden = true;
    }
    
    public void HideDuringSetup() {
        isHiddenDuringSetup = true;
    }
    
    public void Unhide() {
        isHidden = false;
        isHiddenDuringSetup = false;
    }
	

	
	
	
	
	
	

    public virtual int GetSizeNumber() {
        return 3;
    }
	
	
	
	public virtual float GetMFWithWouldBeBonuses() {
		return mf + mfRoadBonusWouldBe;
	}

	
	
	
	
	
	
	
	
	
	
	
	
	





    public PinTaskCheckResult PinTaskCheck(int number) {

        DiceRoll dr = ww2t.dice.Roll(2);
        PinTaskCheckResult result = new PinTaskCheckResult(ww2t, this, dr, number);
        
        Report(ReportEvent.PTC_ID, result.originalDR, result.finalDR);
        
        // Example: morale 7 fails on a final roll of 8 and passes on 7. When a broken unit fails,
        // result.result keeps whatever the PinTaskCheckResult constructor set.
        if(result.finalDR > GetMorale()) {
            Pin();
            if(!isBroken) result.result = PinTaskCheckResult.PINNED;
        } else {
            Report(ReportEvent.PTC_PASSED_ID);
            result.result = PinTaskCheckResult.PASSED;
        }
        // The sniper probe uses the raw dice sum, not the modified roll.
        WW2TSniperEvent.Probe(ww2t, owner, dr.sum, location);
        Refresh();
        return result;
    }
	
	
    public MoraleCheckResult MoraleCheck(int number) {
        DiceRoll dr = ww2t.dice.Roll(2);

        MoraleCheckResult result = MoraleCheck(dr, number);
        WW2TSniperEvent.Probe(ww2t, owner, dr.sum, location);
        return result;
		
	}
	

    
    /// <summary>
    /// Takes its dice from the caller; unlike the other overload, it does not probe for snipers.
    /// </summary>
    public MoraleCheckResult MoraleCheck(DiceRoll diceRoll, int number) {

        MoraleCheckResult result = new MoraleCheckResult(ww2t, this, diceRoll, number);
        Report(ReportEvent.MC_ID, number, result.originalDR, result.finalDR);

        // A raw 12 forces casualty reduction whatever the modifiers, and any surviving replacement
        // is broken.
        if(diceRoll.sum == 12) {
			Report(ReportEvent.CASUALTY_MC_ID);
			result.result = MoraleCheckResult.CR;
			Infantry replacementInfantry = CasualtyReduction(true);
			if(replacementInfantry != null) {
				result.result = MoraleCheckResult.CR_BROKEN;
				replacementInfantry.Break();
				result.resultingUnitOfCR = replacementInfantry;
			}
		} else {
			if(isBroken) {
				// Broken units check against brokenMorale. Above it, the unit is reduced and the
				// survivor gets desperation morale; equal to it, the unit is pinned; below it, the
				// check is passed.
				if(result.finalDR > brokenMorale) {
					Report(ReportEvent.BROKEN_FAILED_MC_ID);
					Infantry replacementInfantry = CasualtyReduction(true);
					result.result = MoraleCheckResult.CR;
					if(replacementInfantry != null) {
						result.result = MoraleCheckResult.CR_BROKEN;
						replacementInfantry.isDesperationMorale = true;
						replacementInfantry.Refresh();
						result.resultingUnitOfCR = replacementInfantry;
					}
				} else {
					if(result.finalDR == brokenMorale) {
						Pin();
						result.result = MoraleCheckResult.PINNED;
					} else {
						result.result = MoraleCheckResult.PASSED;
						Report(ReportEvent.MC_PASSED_ID);
					}
				}
			} else {
				// Good-order example with GetMorale 7: a final roll of 8 breaks, 7 pins, and 6 or
				// less passes.
				if(result.finalDR > GetMorale()) {
					Break();
					result.result = MoraleCheckResult.BROKEN;
				} else {
					if(result.finalDR == GetMorale()) {
						Pin();
						result.result = MoraleCheckResult.PINNED;
					}else {
						result.result = MoraleCheckResult.PASSED;
						Report(ReportEvent.MC_PASSED_ID);
					}
				}
			}
		}
        Refresh();
        return result;
    }
    
    
    
    
    
    
    /// <summary>
    /// Breaking also ends pin, exhaustion and assault, and removes concealment.
    /// </summary>
    public virtual void Break() {
        Report(ReportEvent.BROKEN_ID);
        isBroken = true;
		isDesperationMorale = true;
		isPinned = false;
		isExhausted = false;
        isAssaulting = false;
        Unconceal();
        Refresh();
    }

    
    
    
    public void DM() {
        Report(ReportEvent.DM_ID);
		isDesperationMorale = true;
        Refresh();
    }
    
	
	
	
	
    
    
    public void Rally() {
        Report(ReportEvent.RALLIED_ID);
		isBroken = false;
		isDesperationMorale = false;
        Refresh();
    }
    
    
    public virtual int GetMorale() {
		return morale;
	}




    
    public virtual void KillInAction() {
        // The isKIA guard makes repeat calls do nothing, so the unit is reported, recorded as KIA
        // and removed only once.
        if(!isKIA) {
            isKIA = true;
            Report(ReportEvent.KIA_ID);
            ww2t.scenario.AddUnitToKIA(this);
            ww2t.selection.DeselectCounterOnRemove(this);
            ww2t.scenario.RemoveCounter(this);
			string stats = string.Empty;
			// The log suffix is fp-range-morale for MMCs, morale-leadership DRM for leaders, and
			// empty for any other unit.
			if(Is(typeof(MMC))) {
                MMC unit = (MMC)this;
				stats = " " + unit.fp + "-" + unit.range + "-" + unit.morale;
			} else if(Is(typeof(Leader))) {
                Leader unit = (Leader)this;
				stats = " " + unit.morale + "-" + unit.GetLeadershipDRM();
			}
			vM.Log("Unit #" + id + "(" + GetType().ToString() + stats + ") killed in action");
        }
    }
    
	public virtual void RemoveFromPlay() {
        // Unlike KillInAction, this sets no flag itself and records no KIA.
        if(!isRemoved) {
            ww2t.selection.DeselectCounterOnRemove(this);
            ww2t.scenario.RemoveCounter(this);
			string stats = string.Empty;
			if(Is(typeof(MMC))) {
                MMC unit = (MMC)this;
				stats = " " + unit.fp + "-" + unit.range + "-" + unit.morale;
			} else if(Is(typeof(Leader))) {
                Leader unit = (Leader)this;
				stats = " " + unit.morale + "-" + unit.GetLeadershipDRM();
			}
			vM.Log("Unit #" + id + "(" + GetType().ToString() + stats + ") removed from play");
        }
    }
    
    
    
    
    
    
    
	
	
	
	
    public void PrepFire() { // reaction fire in opa
        hasPrepFired = true;
        hasFired = true;
        isExhausted = false; // we do not need extra exhaust during OP
    }
    
    
    
    public void AdvancingFire() {
        hasPrepFired = true;
        hasFired = true;
    }
    
    public void FinalFire() {
        hasFinalFired = true;
        hasFired = true;
    }
	
	
	
	
    public void FirstFire() {
        hasFirstFired = true;
        hasFired = true;
    }

	
	
	
	
	
	
	
	
    public bool IsInPlay() {
        return (!isKIA && !isRemoved);
    }




	
    /// <summary>
    /// Base units have no reduced form. Null means the unit is gone, and MoraleCheck then skips the
    /// replacement steps.
    /// </summary>
    public virtual Infantry CasualtyReduction(bool fromCasualtyMC) {
        return null;
    }










	

    /// <summary>
    /// Returns a new list of the units still in play and leaves the input list unchanged.
    /// </summary>
    public static List<Unit> CleanUnits(List<Unit> units) {
        List<Unit> cleanedUnits = new List<Unit>();
        foreach(Unit unit in units) {
			if(unit.IsInPlay()) cleanedUnits.Add(unit);
		}
        return cleanedUnits;
    }














	
    
    
}
