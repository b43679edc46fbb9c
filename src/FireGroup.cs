/*
 * Assembles the counters firing in one fire attack and derives their combined modifiers. AddUnit
 * and AddSupportWeapon are called once per counter and share the caller's canDo and tooltip. Once
 * any step fails, later counters can still join the lists but get no FireGroupFP. TestValidity
 * then checks the assembled group. Each firing counter yields a FireGroupFP with its base FP and
 * per-target-location modifiers. Leadership, CX and thrown-DC modifiers go into the group-wide
 * drm, and the largest hindrance goes into hindranceDRM. Line of sight is computed once per
 * firing/target location pair, cached in locationsToLOS and summarized in hasLOS.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class FireGroup {

    public string phaseName;
    public bool isDirectedByLeader;
    /// <summary>
    /// TestValidity sets isFireGroup when more than one counter joins and no flamethrower or DC is
    /// present, and sets isMultiLocationFireGroup when those counters also occupy more than one
    /// location.
    /// </summary>
    public bool isFireGroup;
    public bool isMultiLocationFireGroup;
    /// <summary>
    /// Set by AddSupportWeapon for an accepted weapon; TestValidity rejects any group of more than
    /// one counter with either flag set.
    /// </summary>
    public bool containsFlamethrower;
    public bool containsDemolitionCharge;
    /// <summary>
    /// The three ID lists are the serialized form of the group: unitIDs holds only MMC IDs,
    /// leaderIDs holds leader IDs and swIDs holds weapon IDs. Each ID is appended as its counter is
    /// added, and SetupFromIDs rebuilds the object lists from them.
    /// </summary>
    public List<int> unitIDs;
    public List<int> swIDs;
    public List<int> leaderIDs;
    public string side;
    /// <summary>
    /// One entry per MMC or support weapon whose checks all passed; leaders add none.
    /// </summary>
    [XmlIgnoreAttribute]
    public List<FireGroupFP> fireGroupFPs;
    /// <summary>
    /// Group-wide DRM collecting LEADERSHIP, CX and the thrown-DC modifiers.
    /// </summary>
    public DRM drm;
    /// <summary>
    /// Holds a single HINDRANCE value: the largest hindrance of any computed LOS that has sight.
    /// </summary>
    public DRM hindranceDRM;
    [XmlIgnoreAttribute]
    public bool isNewFireGroup;
    [XmlIgnoreAttribute]
    public FPM fpm;

    [XmlIgnoreAttribute]
    public List<MMC> mmcs;
    [XmlIgnoreAttribute]
    public List<SupportWeapon> sws;
    [XmlIgnoreAttribute]
    public List<Leader> leaders;

    // not saved
    [XmlIgnoreAttribute]
    public List<Location> locations;
    [XmlIgnoreAttribute]
    public List<Infantry> infantryLosingInherentFirepower;
    /// <summary>
    /// Cache keyed by firing location and target location, so counters sharing a location reuse one
    /// LineOfSight and SetLOSFlag sees each pair only once.
    /// </summary>
    [XmlIgnoreAttribute]
    public Dictionary<LocKeyPair, LineOfSight> locationsToLOS;
    /// <summary>
    /// One of the LOS_ constants below, updated by SetLOSFlag. It is LOS_NONE until the first LOS
    /// is computed, LOS_ALL while every LOS had sight, LOS_NOBODY while none had, and LOS_PARTIAL
    /// once both kinds have occurred.
    /// </summary>
    [XmlIgnoreAttribute]
    public int hasLOS;
    public static int LOS_NONE = 0, LOS_ALL = 1, LOS_NOBODY = 2, LOS_PARTIAL = 3;
    /// <summary>
    /// Per possessor, keyed by isPossessedBy: how many weapons not already in its
    /// supportWeaponsUsed list this group has counted.
    /// </summary>
    private Dictionary<int, int> supportWeaponUsageCount;
    /// <summary>
    /// True until the first good-order, unpinned leader sets LEADERSHIP. Later leaders replace it
    /// with the Max of the stored and new values, so values 1 then 2 leave 2.
    /// </summary>
    private bool leadershipDRMIsDefault;
    private WW2T ww2t;

    /// <summary>
    /// XmlSerializer needs a parameterless constructor. This one creates only the three counter
    /// lists; ww2t, locations, the caches and fpm are not created here.
    /// </summary>
    public FireGroup() {
        mmcs = new List<MMC>();
        sws = new List<SupportWeapon>();
        leaders = new List<Leader>();
    }
	
	/// <summary>
	/// Creates every list, cache and modifier set empty. hasLOS starts at LOS_NONE so the first
	/// computed LOS decides between LOS_ALL and LOS_NOBODY.
	/// </summary>
	public FireGroup(WW2T ww2t_, string phaseName_) {
        ww2t = ww2t_;
        phaseName = phaseName_;
        drm = new DRM();
        hindranceDRM = new DRM();
        unitIDs = new List<int>();
        swIDs = new List<int>();
        leaderIDs = new List<int>();
        mmcs = new List<MMC>();
        sws = new List<SupportWeapon>();
        leaders = new List<Leader>();
        locations = new List<Location>();
        locationsToLOS = new Dictionary<LocKeyPair, LineOfSight>();
        infantryLosingInherentFirepower = new List<Infantry>();
        supportWeaponUsageCount = new Dictionary<int, int>();
        fpm = new FPM();
        fireGroupFPs = new List<FireGroupFP>();
        leadershipDRMIsDefault = true;
        containsFlamethrower = false;
        containsDemolitionCharge = false;
        hasLOS = LOS_NONE;
	}

    /// <summary>
    /// Rebuilds the group from its saved ID lists by calling AddUnit for MMC IDs, then for leader
    /// IDs, then AddSupportWeapon for weapon IDs. Units are looked up whether KIA or not, and the
    /// local canDo and tooltip results are discarded.
    /// </summary>
    public void SetupFromIDs(FireAttack fireAttack){
        bool canDo = true;
        string tooltip = string.Empty;
        int[] savedUnitIDs = unitIDs.ToArray(), savedLeaderIDs = leaderIDs.ToArray(), savedSWIDs = swIDs.ToArray();
        // The add methods append IDs again, so the lists are copied and cleared first; otherwise
        // every ID would appear twice.
        unitIDs.Clear(); leaderIDs.Clear(); swIDs.Clear();
        foreach(int mmcID in savedUnitIDs) {
            AddUnit(ww2t.scenario.GetUnitKIAOrNotByID(mmcID), ref canDo, ref tooltip, fireAttack);
        }
        foreach(int leaderID in savedLeaderIDs) {
            AddUnit(ww2t.scenario.GetUnitKIAOrNotByID(leaderID), ref canDo, ref tooltip, fireAttack);
        }
        foreach(int swID in savedSWIDs) {
            AddSupportWeapon((SupportWeapon)ww2t.scenario.GetCounterByID(swID), ref canDo, ref tooltip, fireAttack);
        }
    }

    /// <summary>
    /// Checks the group after all counters are added. It only ever clears canDo, never sets it back
    /// to true, and the fire group checks run only when more than one counter is present.
    /// </summary>
    public void TestValidity(ref bool canDo, ref string tooltip, FireAttack fireAttack) {
        if(mmcs.Count + leaders.Count + sws.Count > 1) {
            if(containsFlamethrower || containsDemolitionCharge) {
                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_FLAMETHROWER_OR_DC;
                canDo = false;
            }else {
                isFireGroup = true;
                // For each group location, counts how many of the other group locations are
                // adjacent to it.
                if(locations.Count > 1) {
                    isMultiLocationFireGroup = true;
                    Dictionary<Location, int> locationsCount = new Dictionary<Location, int>();
                    foreach(Location l1 in locations) {
                        int count = 0;
                        foreach(Location l2 in locations) {
                            if(l1 != l2) {
                                if(l1.IsADJACENT(l2))count++;
                            }
                        }
                        locationsCount.Add(l1, count);
                    }
                    // twoAdjacents counts locations with exactly one adjacent neighbour. A
                    // location with none fails at once, and more than two such ends fails too. A
                    // chain A-B-C gives 1,2,1 and passes; two separate pairs A-B and C-D give
                    // 1,1,1,1, which is four ends and fails.
                    int twoAdjacents = 0;
                    foreach(KeyValuePair<Location, int> pair in locationsCount) {
                        if(pair.Value == 0) {
                            tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LOCATIONS_ADJACENT;
                            canDo = false;
                            break;
                        }else if(pair.Value == 1) {
                            twoAdjacents++;
                            continue;
                        }else {
                            continue;
                        }
                    }
                    if(twoAdjacents > 2) {
                        tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LOCATIONS_ADJACENT;
                        canDo = false;
                    }
                }
                if(leaders.Count > 0) {
                    isDirectedByLeader = true;
                    if(isMultiLocationFireGroup) {
                        // Runs even if the adjacency check failed; only the check against other
                        // fire groups below is skipped then.
                        foreach(Location location in locations) { // Leader must be in every location
                            bool isLeaderThere = false;
                            foreach(Leader leader in leaders) {
                                if(leader.location == location) {
                                    isLeaderThere = true;
                                    break;
                                }
                            }
                            if(!isLeaderThere) {
                                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LEADER_IN_EVERY_LOCATION;
                                canDo = false;
                                break;
                            }
                        }
                    }
                    // Fails unless the scenario's IsLeaderDirectingSameOrNewFireGroup accepts this
                    // group.
                    if(canDo && !ww2t.scenario.IsLeaderDirectingSameOrNewFireGroup(this)) {
                        tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LEADER_DIRECTING_DIFFERENT_FG;
                        canDo = false;
                    }
                }
            }
        }

        // Spraying rules apply to any attack aimed at more than one location, whether from one
        // counter or a group. There must be exactly two target locations, no declared fire lane,
        // the two must be adjacent, and every MMC must be within 3 hexes of both. Three or more
        // targets always fail.
        if(canDo && fireAttack.fireAttackTarget.fireAttackTargetLocations.Count > 1) {
            if(fireAttack.fireAttackTarget.fireAttackTargetLocations.Count == 2) {
                if(fireAttack.isFireLaneDeclared) {
                    tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_LANE;
                    canDo = false;
                }
                else {
                    // This local list holds the target locations and hides the group's own
                    // locations field.
                    List<Location> locations = new List<Location>(fireAttack.fireAttackTarget.fireAttackTargetLocations.Keys);
                    if(locations[0].IsADJACENT(locations[1])) {
                        // SPRAYING_FIRE goes on the group-wide fpm, not on each FireGroupFP.
                        fpm.SetModifier(FPModifier.SPRAYING_FIRE());
                        foreach(MMC mmc in mmcs) {
                            // Only MMCs are distance-checked here; support weapons are not.
                            if(mmc.hex.DistanceFrom(locations[0].hex) > 3f || mmc.hex.DistanceFrom(locations[1].hex) > 3f){
                                tooltip = Tooltip.TOOLTIP_SPRAYING_DISTANCE_MMC;
                                canDo = false;
                                break;
                            }
                        }
                    }
                    else {
                        tooltip = Tooltip.TOOLTIP_SPRAYING_LOCATIONS_ADJACENT;
                        canDo = false;
                    }
                }
            }
            else {
                tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_TOO_MANY_LOCATIONS;
                canDo = false;
            }
        }
    }
	
	/// <summary>
	/// Leaders add leadership DRM, a location and hindrance, but no FireGroupFP. MMCs get a
	/// FireGroupFP built per target location. Units of any kind can add CX, and each call
	/// overwrites side with the unit's owner, so the last counter added sets it.
	/// </summary>
	public void AddUnit(Unit u, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
        if(u.Is(typeof(Leader))) {
            Leader leader = (Leader)u;
            leaders.Add(leader);
            leaderIDs.Add(leader.id);
            // Broken or pinned leaders are still listed and still count for locations and
            // hindrance, but add no leadership DRM.
            if(leader.IsInGoodOrder() && !leader.isPinned) {
                if(leadershipDRMIsDefault) {
                    leadershipDRMIsDefault = false;
                    drm.SetModifier(DRModifier.LEADERSHIP(leader.GetLeadershipDRM()));
                }
                else {
                    drm.SetModifier(DRModifier.LEADERSHIP(Mathf.Max(drm.GetModifier(DRModifier.LEADERSHIP_NAME), leader.GetLeadershipDRM())));
                }
            }
            if(!locations.Contains(u.location)) {
                locations.Add(u.location);
            }
            // Leader LOS is computed and cached like any firer's, so it can raise hindranceDRM and
            // change hasLOS even though the leader adds no firepower.
            foreach (KeyValuePair<Location, FireAttackTargetLocation> attack in fireAttack.fireAttackTarget.fireAttackTargetLocations) {
                LocKeyPair tempKeyPair = new LocKeyPair(u.location, attack.Key);
                LineOfSight tempLOS;
                if(locationsToLOS.ContainsKey(tempKeyPair)) {
                    tempLOS = locationsToLOS[tempKeyPair];
                }
                else {
                    tempLOS = DetermineLOS(u, fireAttack, attack.Key);
                    locationsToLOS.Add(tempKeyPair, tempLOS);
                    SetLOSFlag(tempLOS);
                }
				
                if(tempLOS.hasLOS) {
                    hindranceDRM.SetModifier(DRModifier.HINDRANCE(Mathf.Max(hindranceDRM.GetModifier(DRModifier.HINDRANCE_NAME), tempLOS.hindranceDRM)));
                }
            }
        }else if(u.Is(typeof(MMC))) {
            MMC mmc = (MMC)u;
            // With more than one target location, an MMC that cannot spray is rejected and not
            // added to any list.
            if(fireAttack.fireAttackTarget.fireAttackTargetLocations.Count > 1 && !mmc.sprayingFire){
                tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE;
                canDo = false;
            }
            else {
                mmcs.Add(mmc);
                unitIDs.Add(mmc.id);

                if(!locations.Contains(u.location)) {
                    locations.Add(u.location);
                }
                // canDo may already be false from an earlier counter; the MMC is then listed but
                // gets no firepower entry.
                if(canDo) {
                    FireGroupFP tempFireGroupFP = new FireGroupFP(mmc.id);
                    // infantryLosingInherentFirepower is filled by CheckSupportWeaponUsageLimits,
                    // so it affects only MMCs added after the weapon that used up their capacity.
                    // Such MMCs keep a zero base and skip all per-target checks.
                    if(infantryLosingInherentFirepower.Contains(mmc) || mmc.hasLostInherentFirepower) {
                        tempFireGroupFP.SetBaseValue(0f);
                    }else { // don't bother doing this if has no Inherent Firepower
                        tempFireGroupFP.SetBaseValue(mmc.fp);
                        foreach (KeyValuePair<Location, FireAttackTargetLocation> attack in fireAttack.fireAttackTarget.fireAttackTargetLocations) {
                            LocKeyPair tempKeyPair = new LocKeyPair(u.location, attack.Key);
                            LineOfSight tempLOS;
                            if(locationsToLOS.ContainsKey(tempKeyPair)) {
                                tempLOS = locationsToLOS[tempKeyPair];
                            }
                            else {
                                tempLOS = DetermineLOS(u, fireAttack, attack.Key);
                                locationsToLOS.Add(tempKeyPair, tempLOS);
                                SetLOSFlag(tempLOS);
                            }
							
                            if(tempLOS.hasLOS) {
                                hindranceDRM.SetModifier(DRModifier.HINDRANCE(Mathf.Max(hindranceDRM.GetModifier(DRModifier.HINDRANCE_NAME), tempLOS.hindranceDRM)));
								
								// FFMO requires clear sight, zero hindrance on that LOS, a
								// non-zero FFMO value for the target location, and the Movement
								// phase.
								float ffmo = ww2t.terrainChart.GetFFMO(attack.Key);
								if(tempLOS.hindranceDRM == 0 && ffmo != 0f && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) {
									tempFireGroupFP.SetDRModifier(attack.Value, DRModifier.FFMO());
								}
                            }else {
                                // Without LOS the target location still gets its firepower checks,
                                // marked with NO_LOS.
                                tempFireGroupFP.SetFPModifier(attack.Value, FPModifier.NO_LOS());
                            }
                            SetMMCFirepower(tempFireGroupFP, ref canDo, ref tooltip, mmc, ref infantryLosingInherentFirepower, attack.Value, fireAttack);
                        }
                        // Assault fire applies in the Advancing Fire phase to an assault-fire MMC
                        // that is not bounding fire and has no LONG_RANGE_FIRE modifier from any
                        // target.
                        if(ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE && mmc.assaultFire && !mmc.isBoundingFire && !tempFireGroupFP.HasFPModifier(FPModifier.LONG_RANGE_FIRE_NAME)) {
                            tempFireGroupFP.SetToAssaultFire();
                        }
                    }
                    if(canDo) {
                        fireGroupFPs.Add(tempFireGroupFP);
                    }
                }
            }
        }
        // CX is group-wide: one exhausted counter of any kind sets it.
        if(u.isExhausted) {
            drm.SetModifier(DRModifier.CX());
        }
        side = u.owner;
	}
	
	/// <summary>
	/// Adds a support weapon after checking its spraying capability, its usage limits (skipped for
	/// a placed DC) and its covered arc. It then applies LOS and firepower modifiers per target
	/// location, plus the DC, flamethrower and CX effects on the group. A weapon that fails its
	/// checks stays in sws and swIDs.
	/// </summary>
	public void AddSupportWeapon(SupportWeapon sw, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
        if(fireAttack.fireAttackTarget.fireAttackTargetLocations.Count > 1 && !sw.sprayingFire){
				tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_SW;
				canDo = false;
        }
        else {
            sws.Add(sw);
            swIDs.Add(sw.id);
            if(fireAttack.fireAttackType != FireAttackType.PlacedDC) {
                CheckSupportWeaponUsageLimits(ref canDo, ref tooltip, sw);
            }
            if(canDo) {
                FireGroupFP tempFireGroupFP = new FireGroupFP(sw);
                tempFireGroupFP.SetBaseValue(sw.GetFP());
                if(!locations.Contains(sw.location)) {
                    locations.Add(sw.location);
                }
                foreach (KeyValuePair<Location, FireAttackTargetLocation> attack in fireAttack.fireAttackTarget.fireAttackTargetLocations) {
                    // A covered arc that excludes any target location fails the whole weapon, and
                    // the loop stops there.
                    if(sw.HasCoveredArc() && !sw.coveredArc.IsValid(attack.Key)) {
                        tooltip = Tooltip.TOOLTIP_FIRE_GROUP_CA;
                        canDo = false;
                        break;
                    }
                    LocKeyPair tempKeyPair = new LocKeyPair(sw.location, attack.Key);
                    LineOfSight tempLOS;
                    if(locationsToLOS.ContainsKey(tempKeyPair)) {
                        tempLOS = locationsToLOS[tempKeyPair];
                    }
                    else {
                        tempLOS = DetermineLOS(sw, fireAttack, attack.Key);
                        locationsToLOS.Add(tempKeyPair, tempLOS);
                        SetLOSFlag(tempLOS);
                    }
					
					if(tempLOS.hasLOS) {
                        hindranceDRM.SetModifier(DRModifier.HINDRANCE(Mathf.Max(hindranceDRM.GetModifier(DRModifier.HINDRANCE_NAME), tempLOS.hindranceDRM)));

                        float ffmo = ww2t.terrainChart.GetFFMO(attack.Key);
                        if(tempLOS.hindranceDRM == 0 && ffmo != 0f && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) {
                            tempFireGroupFP.SetDRModifier(attack.Value, DRModifier.FFMO());
                        }
                    }else {
                        // always has firepower in these cases
                        if(fireAttack.fireAttackType == FireAttackType.PlacedDC
                        || fireAttack.fireAttackType == FireAttackType.ThrownDCResponse) {}
                        else {
                            tempFireGroupFP.SetFPModifier(attack.Value, FPModifier.NO_LOS());
                        }
                    }
                    // Runs for every target location, whether or not it is in sight.
                    SetSupportWeaponFirepower(tempFireGroupFP, ref canDo, ref tooltip, sw, attack.Value, fireAttack);
                }
                if(canDo) {
                    fireGroupFPs.Add(tempFireGroupFP);
                }
            }
            // Flags and DC modifiers are set only for an accepted weapon; TestValidity then
            // refuses a multi-counter group containing one.
            if(canDo) {
                if(sw.Is(typeof(Flamethrower))) {
                    containsFlamethrower = true;
                }
                else if(sw.Is(typeof(DemolitionCharge))) {
                    DemolitionCharge dc = (DemolitionCharge)sw;
                    containsDemolitionCharge = true;
                    if(dc.ownerWasCX) {
                        drm.SetModifier(DRModifier.CX());
                    }
                    // A thrown DC adds THROWN_DC(2). It also adds THROWN_DC_AFPH when the current
                    // phase is the Advancing Fire phase and the possessing infantry is not
                    // bounding fire.
                    if(fireAttack.fireAttackType == FireAttackType.ThrownDC || fireAttack.fireAttackType == FireAttackType.ThrownDCResponse) {
                        drm.SetModifier(DRModifier.THROWN_DC(2));
                        if(!dc.isPossessedByInfantry.isBoundingFire && (ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.advancingFirePhase)) {
                            drm.SetModifier(DRModifier.THROWN_DC_AFPH());
                        }
                    }
                }
                // isPossessed is tested first, so an unpossessed weapon never reads
                // isPossessedByInfantry here.
                if(sw.isPossessed && sw.isPossessedByInfantry.isExhausted) {
                    drm.SetModifier(DRModifier.CX());
                }
            }
            side = sw.owner;
        }
	}
	
	/// <summary>
	/// Counts the weapons the possessing infantry would be using: those in its supportWeaponsUsed
	/// list, those newly counted for it in this group, and this one if new. A squad already using
	/// one weapon that adds another gives 0 + 1 + 1 = 2, so it loses inherent firepower. A third
	/// weapon gives 1 + 1 + 1 = 3 and fails.
	/// </summary>
	private void CheckSupportWeaponUsageLimits(ref bool canDo, ref string tooltip, SupportWeapon sw){
		if(!supportWeaponUsageCount.ContainsKey(sw.isPossessedBy)) {
			supportWeaponUsageCount.Add(sw.isPossessedBy, 0);
		}
        int count = supportWeaponUsageCount[sw.isPossessedBy] + sw.isPossessedByInfantry.supportWeaponsUsed.Count;
        if(!sw.isPossessedByInfantry.supportWeaponsUsed.Contains(sw.id)) {
            count++;
            supportWeaponUsageCount[sw.isPossessedBy]++;
        }
        // An SMC may use one weapon, a half squad one at the cost of its inherent firepower, and a
        // squad two, with the second costing it. Any other possessor type is not limited here.
        if(sw.isPossessedByInfantry.Is(typeof(SMC)) && count > 1) {
            tooltip = Tooltip.TOOLTIP_SMC_SW_USAGE_COUNT;
            canDo = false;
        }else if(sw.isPossessedByInfantry.Is(typeof(HalfSquad))){
            if(count > 1) {
                tooltip = Tooltip.TOOLTIP_HALFSQUAD_SW_USAGE_COUNT;
                canDo = false;
            }else if(count == 1) {
                infantryLosingInherentFirepower.Add(sw.isPossessedByInfantry);
            }
        }else if(sw.isPossessedByInfantry.Is(typeof(Squad))){
            if(count > 2) {
                tooltip = Tooltip.TOOLTIP_SQUAD_SW_USAGE_COUNT;
                canDo = false;
            }else if(count == 2) {
                infantryLosingInherentFirepower.Add(sw.isPossessedByInfantry);
            }
        }
    }
	
	/// <summary>
	/// A first LOS with sight gives LOS_ALL, and one without gives LOS_NOBODY. The opposite kind
	/// later turns either into LOS_PARTIAL, which is final. For example, sight, sight, blocked
	/// gives ALL, ALL, PARTIAL.
	/// </summary>
	private void SetLOSFlag(LineOfSight los) {
		if(los.hasLOS) {
			if(hasLOS == LOS_NONE) {
				hasLOS = LOS_ALL;
			}
			else if(hasLOS == LOS_NOBODY) {
				hasLOS = LOS_PARTIAL;
			}
		}else {
			if(hasLOS == LOS_ALL) {
				hasLOS = LOS_PARTIAL;
			}
			else if(hasLOS == LOS_NONE) {
				hasLOS = LOS_NOBODY;
			}
		}
	}
	
	/// <summary>
	/// Adds firepower modifiers for one weapon against one target location. Beyond twice the
	/// weapon's range it adds nothing and leaves canDo unchanged. Up to twice the range, it checks
	/// the fire-type rules first, then adds range, dash, possessor and flamethrower modifiers if
	/// canDo still holds. With range 4, a target at 6 gets LONG_RANGE_FIRE and one at 9 gets
	/// nothing.
	/// </summary>
	private void SetSupportWeaponFirepower (FireGroupFP fireGroupFP, ref bool canDo, ref string tooltip, SupportWeapon sw, FireAttackTargetLocation fALocation, FireAttack fireAttack){
        float range = fALocation.location.hex.DistanceFrom(sw.hex);
        if (range <= sw.GetRange() * 2) {
            // Final Fire by a weapon that has first fired is allowed only at an adjacent hex
            // within normal range. It gets FP_FIRE on the whole FireGroupFP rather than on this
            // location.
            if(fireAttack.fireAttackType == FireAttackType.FinalFire && sw.hasFirstFired) {
                if(!fALocation.location.hex.IsAdjacent(sw.location.hex) || range > sw.GetRange()) {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_RANGE;
                    canDo = false;
                }
                else {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            }else if(fireAttack.fireAttackType == FireAttackType.AdvancingFire || fireAttack.fireAttackType == FireAttackType.PlacedDC) {
                if(!sw.isPossessed || !sw.isPossessedByInfantry.isBoundingFire) {
                    if(!sw.Is(typeof(DemolitionCharge)) && !sw.Is(typeof(Flamethrower))) {
                        fireGroupFP.SetFPModifier(FPModifier.ADVANCING_FIRE());
                    }
                }
            }else if(fireAttack.fireAttackType == FireAttackType.FirstFire && sw.hasFinalFired) {
                if(!fALocation.location.IsADJACENT(sw.location) || range > sw.GetRange()) {
                    tooltip = Tooltip.TOOLTIP_FINAL_PROTECTIVE_FIRE_RANGE;
                    canDo = false;
                }
                else {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            }else if(fireAttack.fireAttackType == FireAttackType.FirstFire && sw.hasFirstFired) {
                if(range > sw.GetRange()) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_RANGE;
                    canDo = false;
                }
                else if(DistanceToClosestKnownEnemyUnit(sw.isPossessedByInfantry, (int)range, ww2t.scenario.GetOtherSide(sw.owner)) < range) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_KNOWN_ENEMY;
                    canDo = false;
                }
                else {
                    fireGroupFP.SetFPModifier(FPModifier.SUBSEQUENT_FIRST_FIRE());
                }
            }
            if(canDo) {
                // Flamethrowers and DCs never get TPB or PB, but can still get LONG_RANGE_FIRE.
                if(range <= sw.GetRange()) {
                    if(!sw.Is(typeof(Flamethrower)) && !sw.Is(typeof(DemolitionCharge))) {
                        if(fALocation.location == sw.location) {
                            fireGroupFP.SetFPModifier(fALocation, FPModifier.TPB_FIRE());
                        }else if((fALocation.location.IsADJACENT(sw.location)) || ((fALocation.location.hex.IsAdjacent(sw.location.hex)) && ((sw.location.level > fALocation.location.level) || (Mathf.Abs(sw.location.level - fALocation.location.level) == 1)))) {
                            fireGroupFP.SetFPModifier(fALocation, FPModifier.PB_FIRE());
                        }
                    }
                }else {
                    fireGroupFP.SetFPModifier(fALocation, FPModifier.LONG_RANGE_FIRE());
                }
                
                // Reads entries 0 and 2 of dashLocations, so a dashed stack must have at least
                // three. DASH applies when neither of those locations is both open ground and in
                // LOS of the weapon.
                if(fireAttack.fireAttackType == FireAttackType.FirstFire && fireAttack.fireAttackTarget.movingStack.HasDashedDuringLastMove()) {
                    Location loc1 = ww2t.map.GetLocationByID(fireAttack.fireAttackTarget.movingStack.dashLocations[0]);
                    Location loc3 = ww2t.map.GetLocationByID(fireAttack.fireAttackTarget.movingStack.dashLocations[2]);
                    LineOfSight los1 = new LineOfSight(ww2t, sw.location, loc1, true, false);
                    LineOfSight los3 = new LineOfSight(ww2t, sw.location, loc3, true, false);
                    if(!loc1.hex.IsOpenGroundForMovement() || !los1.hasLOS) {
                        if(!loc3.hex.IsOpenGroundForMovement() || !los3.hasLOS) {
                            fireGroupFP.SetFPModifier(fALocation, FPModifier.DASH());
                        }
                    }
                }
                // exceptions for Support Weapons possessed by units that are outside normal fire group rules
                if(sw.isPossessed) {
                    if(sw.isPossessedByInfantry.Is(typeof(SMC))) {
                        fireGroupFP.SetFPModifier(FPModifier.SMC_FIRE());
                    }
                    if(sw.isPossessedByInfantry.isPinned) {
                        fireGroupFP.SetFPModifier(FPModifier.PINNED_FIRE());
                    }
                }
                // A flamethrower fires at most two levels up or down; exactly two levels adds
                // FT_HEIGHT for this location.
                if(sw.Is(typeof(Flamethrower))) {
                    float levelDifference = Mathf.Abs(sw.location.level - fALocation.location.level);
                    if(levelDifference > 2) {
                        tooltip = Tooltip.TOOLTIP_FLAMETHROWER_LEVELS;
                        canDo = false;
                    }else if(levelDifference == 2) {
                        fireGroupFP.SetFPModifier(fALocation, FPModifier.FT_HEIGHT());
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Follows the same flow as SetSupportWeaponFirepower, using mmc.range: nothing beyond twice
	/// range, then fire-type checks, then TPB, PB or LONG_RANGE_FIRE, PINNED_FIRE and DASH. Only
	/// AdvancingFire gives ADVANCING_FIRE, and First Fire after Final Fire reports the Final Fire
	/// range tooltip.
	/// </summary>
	private void SetMMCFirepower(FireGroupFP fireGroupFP, ref bool canDo, ref string tooltip, MMC mmc, ref List<Infantry> infantryLosingInherentFirepower, FireAttackTargetLocation fALocation, FireAttack fireAttack) {
		float range = fALocation.location.hex.DistanceFrom(mmc.hex);
        if(range <= mmc.range * 2) {
            if(fireAttack.fireAttackType == FireAttackType.FinalFire && mmc.hasFirstFired) {
                if(!fALocation.location.hex.IsAdjacent(mmc.location.hex) || range > mmc.range) {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_RANGE;
                    canDo = false;
                }
                else {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            }else if(fireAttack.fireAttackType == FireAttackType.AdvancingFire) {
                if(!mmc.isBoundingFire) {
                    fireGroupFP.SetFPModifier(FPModifier.ADVANCING_FIRE());
                }
            }else if(fireAttack.fireAttackType == FireAttackType.FirstFire && mmc.hasFinalFired) {
                if(!fALocation.location.IsADJACENT(mmc.location) || range > mmc.range) {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_RANGE;
                    canDo = false;
                }
                else {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            }else if(fireAttack.fireAttackType == FireAttackType.FirstFire && mmc.hasFirstFired) {
                if(range > mmc.range) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_RANGE;
                    canDo = false;
                }
                else if(DistanceToClosestKnownEnemyUnit(mmc, (int)range, ww2t.scenario.GetOtherSide(mmc.owner)) < range) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_KNOWN_ENEMY;
                    canDo = false;
                }
                else {
                    fireGroupFP.SetFPModifier(FPModifier.SUBSEQUENT_FIRST_FIRE());
                }
            }
            if(canDo) {
                if(range <= mmc.range) {
                    if(fALocation.location == mmc.location) {
                        fireGroupFP.SetFPModifier(fALocation, FPModifier.TPB_FIRE());
                    }else if((fALocation.location.IsADJACENT(mmc.location)) || (fALocation.location.hex.IsAdjacent(mmc.location.hex) && ((mmc.location.level > fALocation.location.level) ||  (Mathf.Abs(mmc.location.level - fALocation.location.level) == 1)))) {
                        fireGroupFP.SetFPModifier(fALocation, FPModifier.PB_FIRE());
                    }
                }
                else {
                    fireGroupFP.SetFPModifier(fALocation, FPModifier.LONG_RANGE_FIRE());
                }
                
                if(mmc.isPinned) {
                    fireGroupFP.SetFPModifier(FPModifier.PINNED_FIRE());
                }
                if(fireAttack.fireAttackType == FireAttackType.FirstFire && fireAttack.fireAttackTarget.movingStack.HasDashedDuringLastMove()) {
                    Location loc1 = ww2t.map.GetLocationByID(fireAttack.fireAttackTarget.movingStack.dashLocations[0]);
                    Location loc3 = ww2t.map.GetLocationByID(fireAttack.fireAttackTarget.movingStack.dashLocations[2]);
                    LineOfSight los1 = new LineOfSight(ww2t, mmc.location, loc1, true, false);
                    LineOfSight los3 = new LineOfSight(ww2t, mmc.location, loc3, true, false);
                    if(!loc1.hex.IsOpenGroundForMovement() || !los1.hasLOS) {
                        if(!loc3.hex.IsOpenGroundForMovement() || !los3.hasLOS) {
                            fireGroupFP.SetFPModifier(fALocation, FPModifier.DASH());
                        }
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Builds the LOS from the firer's location. When the attacked units are bypassing, it goes
	/// through the target's bypassed hexsides and, if aimed at a hex vertex, through that vertex.
	/// Otherwise it uses the same arguments as the dash checks.
	/// </summary>
	private LineOfSight DetermineLOS(PlayerCounter pC, FireAttack fireAttack, Location targetLocation) {
		LineOfSight los;
		
		if (fireAttack.fireAttackTarget.attackedUnitsBypassing) {
            if (fireAttack.fireAttackTarget.isAimedAtHexVertex) {
                los = new LineOfSight(ww2t, pC.location, targetLocation, fireAttack.fireAttackTarget.hexVertexAimedAt, fireAttack.fireAttackTarget.bypassedHexSides);
            } else {
                los = new LineOfSight(ww2t, pC.location, targetLocation, fireAttack.fireAttackTarget.bypassedHexSides);
            }
		}else {
            los = new LineOfSight(ww2t, pC.location, targetLocation, true, false);
        }
        return(los);
    }

    /// <summary>
    /// Searches hex rings of radius 1 up to maxRadius around u. It returns the first radius with an
    /// onboard hex holding a unit of side enemy that IsKnownEnemy(u) accepts, or maxRadius if none
    /// is found; u's own hex is not searched. With maxRadius 4, a known enemy two hexes away
    /// returns 2, which is below a range of 4, so subsequent First Fire fails.
    /// </summary>
    private float DistanceToClosestKnownEnemyUnit(Unit u, int maxRadius, string enemy) {
        int rangeToNearestKnownEnemy = maxRadius;
        bool doBreak = false;

        for(int radius = 1; radius <= maxRadius; radius++) {
            List<HexCubeCoord> ring = HexCubeCoord.RING(u.hex.cubeCoord, radius);
            foreach(HexCubeCoord candidate in ring) {
                Hex nextHex = ww2t.map.GetHexByCubeCoord(candidate);
                if(nextHex != null && !nextHex.IsOffboard() && nextHex.GetUnits(enemy).Count > 0) {
                    foreach(Unit enemyUnit in nextHex.GetUnits(enemy)) {
                        if(enemyUnit.IsKnownEnemy(u)) {
                            rangeToNearestKnownEnemy = radius;
                            doBreak = true;
                            break;
                        }
                    }
                    if(doBreak) {
                        // The break leaves only the foreach, so pushing radius past maxRadius ends
                        // the for loop as well.
                        radius = maxRadius + 1; //terminate the OUTER loop
                        break;
                    }
                }
            }
        }
        return(rangeToNearestKnownEnemy);
    }
}
