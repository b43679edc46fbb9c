/*
 * Full-size squad counter that is built either from national capability data or by merging two
 * half squads, and that splits into two half squads on casualty reduction or deployment. The merge
 * happens in two steps. The constructor copies state from the first half squad and stats from the
 * capability. IsInitialized later moves the movement history, support weapons and reported events
 * across, then drops its references to both halves. Splitting registers two new half squads with
 * the scenario, then deselects this squad and removes it from the scenario.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;





public class Squad : MMC {
    
    /// <summary>
    /// Set only by the merging constructor and cleared at the end of IsInitialized, so non-null
    /// means the merge is still pending. Private, so XmlSerializer does not save it.
    /// </summary>
    private HalfSquad copiedFromHalfSquad1;
    private HalfSquad copiedFromHalfSquad2;
    private bool copyWithSupportWeapons;
    
    
    public Squad() {}
    
    
    /// <summary>
    /// Builds a fresh squad. All combat stats come from cap, and movement and status fields keep
    /// their defaults.
    /// </summary>
    public Squad(string nationality_, string owner_, MMCCapability cap, int locationID_) {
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
    
    
    /// <summary>
    /// All movement, fire, morale and concealment state comes from halfSquad1 alone; halfSquad2
    /// contributes only its support weapons and reported events, in IsInitialized. Stats such as fp
    /// and morale come from cap rather than from either half.
    /// </summary>
    public Squad(HalfSquad halfSquad1, HalfSquad halfSquad2, MMCCapability cap, bool copyWithSupportWeapons_) {
        
        copiedFromHalfSquad1 = halfSquad1;
        copiedFromHalfSquad2 = halfSquad2;
        copyWithSupportWeapons = copyWithSupportWeapons_;
        nationality = halfSquad1.nationality;
        setupCondition = halfSquad1.setupCondition;
        owner = halfSquad1.owner;
        
        clazz = halfSquad1.clazz;
        
        
        
        locationID = halfSquad1.locationID;
        
        
        mfLeaderBonus = halfSquad1.mfLeaderBonus;
        mfLeaderBonusSpent = halfSquad1.mfLeaderBonusSpent;
        ppLeaderBonus = halfSquad1.ppLeaderBonus;
        ppLeaderBonusSpent = halfSquad1.ppLeaderBonusSpent;
		
        ppMalus = halfSquad1.ppMalus;
        
        mf = halfSquad1.mf;
        mfSpent = halfSquad1.mfSpent;
        mfRoadBonus = halfSquad1.mfRoadBonus;
        mfRoadBonusSpent = halfSquad1.mfRoadBonusSpent;
        
        
        
        
        isPinned = halfSquad1.isPinned;
        
        canSelfRally = halfSquad1.canSelfRally;
        isDesperationMorale = halfSquad1.isDesperationMorale;
        isBroken = halfSquad1.isBroken;
        
        hasMoveEnded = halfSquad1.hasMoveEnded;
        hasAdvanced = halfSquad1.hasAdvanced;
        
        hasPrepFired = halfSquad1.hasPrepFired;
        hasFirstFired = halfSquad1.hasFirstFired;
        hasFinalFired = halfSquad1.hasFinalFired;
        
        hasMoved = halfSquad1.hasMoved;
        
        isAssaulting = halfSquad1.isAssaulting;
        
        isExhausted = halfSquad1.isExhausted;
        wasExhausted = halfSquad1.wasExhausted;
        
        isBoundingFire = halfSquad1.isBoundingFire;
        
        isKIA = halfSquad1.isKIA;
        
        mustRout = halfSquad1.mustRout;
        canRout = halfSquad1.canRout;
        mustCC = halfSquad1.mustCC;
        
        isInMelee = halfSquad1.isInMelee;
        isWithdrawingFromMelee = halfSquad1.isWithdrawingFromMelee;
        withdrawToLocation = halfSquad1.withdrawToLocation;
        
        hasFired = halfSquad1.hasFired;
        
        isConcealed = halfSquad1.isConcealed;
        isConcealedDuringSetup = halfSquad1.isConcealedDuringSetup;
        isHidden = halfSquad1.isHidden;
        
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
    
    
    
    
    
    
    

    
	

    public override void IsInitialized() {
        base.IsInitialized();
        if(copiedFromHalfSquad1 != null) {
            // New lists are built, so later moves by this squad do not change the half squad's
            // lists.
            terrainsPassed = new List<int>(copiedFromHalfSquad1.terrainsPassed);
            locationsPassed = new List<int>(copiedFromHalfSquad1.locationsPassed);
            differentLocationsPassed = new List<int>(copiedFromHalfSquad1.differentLocationsPassed);
		
            if(copyWithSupportWeapons) {
                // ToArray makes the loop iterate a copy of the list rather than the list itself.
                foreach(SupportWeapon sw in copiedFromHalfSquad1.supportWeapons.ToArray()) {
                    sw.TransferFromInfantryToInfantry(this);
                }
                foreach(SupportWeapon sw in copiedFromHalfSquad2.supportWeapons.ToArray()) {
                    sw.TransferFromInfantryToInfantry(this);
                }
            }
		
		
            reportedEvents.AddRange(copiedFromHalfSquad1.reportedEvents);
            reportedEvents.AddRange(copiedFromHalfSquad2.reportedEvents);
            // The smaller of the two IDs is kept: halves at 12 and 15 give 12.
            lastReportedEventID = Mathf.Min(copiedFromHalfSquad1.lastReportedEventID, copiedFromHalfSquad2.lastReportedEventID);
		
		
            copiedFromHalfSquad1 = null; //garbage collecter
            copiedFromHalfSquad2 = null; //garbage collecter
        }
	}

    public override int GetSorting() {
        if(IsConcealed()) return base.GetSorting() - 2000;
        else return base.GetSorting();
    }

    public override int GetSizeNumber() {
        return 3;
    }




    public override float GetIPC() {
        return 3;
    }




    /// <summary>
    /// The half squad built without support weapons is killed at once. The one with support weapons
    /// becomes the replacement returned to the caller, and Unit.MoraleCheck then breaks it or gives
    /// it desperation morale as needed.
    /// </summary>
    public override Infantry CasualtyReduction(bool fromCasualtyMC) {
        Report(ReportEvent.CR_SQUAD_ID);
        Unconceal();
        MMCCapability halfSquadMMCCapability = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
        HalfSquad halfSquad1 = new HalfSquad(this, halfSquadMMCCapability, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);
        HalfSquad halfSquad2 = new HalfSquad(this, halfSquadMMCCapability, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
        ww2t.scenario.AddCounter(halfSquad1);
        ww2t.scenario.AddCounter(halfSquad2);
        // The half squad is added to the scenario first, so KillInAction records and removes a
        // counter that is in play.
        halfSquad1.KillInAction();
        
        
        
        
        

        // The squad is deselected before removal, the same order KillInAction uses.
        ww2t.selection.DeselectCounterOnRemove(this);
        ww2t.scenario.RemoveCounter(this);
        return halfSquad2;
    }


    /// <summary>
    /// Splits into two live half squads in this squad's location. The first one built uses
    /// COPY_WITH_SUPPORT_WEAPONS and the second COPY_WITHOUT_SUPPORT_WEAPONS, and both are returned
    /// in that order.
    /// </summary>
    public List<HalfSquad> Deploy() {
        List<HalfSquad> resultingHalfSquads = new List<HalfSquad>();
        
        

        MMCCapability halfSquadMMCCapability = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
        HalfSquad halfSquad1 = new HalfSquad(this, halfSquadMMCCapability, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
        HalfSquad halfSquad2 = new HalfSquad(this, halfSquadMMCCapability, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);
        ww2t.scenario.AddCounter(halfSquad1);
        ww2t.scenario.AddCounter(halfSquad2);
        resultingHalfSquads.Add(halfSquad1);
        resultingHalfSquads.Add(halfSquad2);
        
        
        
        
        
        
        
        
        

        ww2t.selection.DeselectCounterOnRemove(this);
        ww2t.scenario.RemoveCounter(this);
        return resultingHalfSquads;
    }




    
}
