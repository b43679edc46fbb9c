/*
 * Holds one close combat at a location, where each side makes its own attack. Units are placed
 * into paired rows of attacking and target groups, one set of rows for each side's attack. Every
 * change to the groups recomputes each row's odds column and DRM, and each unit's individual DRM.
 * Runtime references are not serialized. Instead, id-based properties are written to XML, and
 * IsInitialized rebuilds the lists, rows and SMC-to-MMC links from them after loading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class CloseCombatAttack : AbstractFact
{
    public int locationID;
    public bool isResolved;
    public bool isSubmittedByAttacker;
    public bool isSubmittedByDefender;
    public bool attackerSMCLocked;
    public bool defenderSMCLocked;
    public bool qualifiesForAmbush;
    public bool withdrawFromAmbushDeclared;
    /// <summary>
    /// Empty means neither side has ambush status; otherwise it holds the side with ambush, and the
    /// odds calculation uses it.
    /// </summary>
    public string sideWithAmbushStatus = string.Empty;

    [XmlIgnore]
    public Location location;
    [XmlIgnore]
    public List<Unit> attackerUnits = new List<Unit>();
    [XmlIgnore]
    public List<Unit> defenderUnits = new List<Unit>();
    [XmlIgnore]
    public List<Unit> brokenUnitsAssignedForWithdrawel = new List<Unit>();
    /// <summary>
    /// Rows for the attacker's attack are attackerGroupsOfAttacker, the attacking units, paired by
    /// index with defenderGroupsOfAttacker, the targets. The defender's attack mirrors this with
    /// defenderGroupsOfDefender and attackerGroupsOfDefender.
    /// </summary>
    public List<CloseCombatAttackGroup> attackerGroupsOfAttacker = new List<CloseCombatAttackGroup>();
    public List<CloseCombatAttackGroup> defenderGroupsOfAttacker = new List<CloseCombatAttackGroup>();
    public List<CloseCombatAttackGroup> attackerGroupsOfDefender = new List<CloseCombatAttackGroup>();
    public List<CloseCombatAttackGroup> defenderGroupsOfDefender = new List<CloseCombatAttackGroup>();
    [XmlIgnore]
    public Dictionary<int, int> attackerUnitsToRows = new Dictionary<int, int>();
    [XmlIgnore]
    public Dictionary<int, int> defenderUnitsToRows = new Dictionary<int, int>();
    [XmlIgnore]
    public List<int> attackerCCTColumns = new List<int>();
    [XmlIgnore]
    public List<int> defenderCCTColumns = new List<int>();
    [XmlIgnore]
    public List<DRM> attackerDRMs = new List<DRM>();
    [XmlIgnore]
    public List<DRM> defenderDRMs = new List<DRM>();
    [XmlIgnore]
    public Dictionary<int, DRM> unitDRMs = new Dictionary<int, DRM>();
    /// <summary>
    /// smcToMMC and mmcToSMC are two views of one assignment and must be changed together;
    /// smcToKeyPair mirrors it as (SMC id, MMC id or Counter.NONE) for saving.
    /// </summary>
    [XmlIgnore]
    public Dictionary<SMC, MMC> smcToMMC = new Dictionary<SMC, MMC>();
    [XmlIgnore]
    public Dictionary<MMC, List<SMC>> mmcToSMC = new Dictionary<MMC, List<SMC>>();
    [XmlIgnore]
    public Dictionary<SMC, KeyPair> smcToKeyPair = new Dictionary<SMC, KeyPair>();

    /// <summary>
    /// Filled by the XML property setters on load and read once in IsInitialized. While the object
    /// is live, the getters compute fresh values from the current collections.
    /// </summary>
    private int[] savedUnitIDs;
    private int[] savedWithdrawingUnitIDs;
    private KeyPair[] savedAttackerRows;
    private KeyPair[] savedDefenderRows;
    private KeyPair[] savedSMCAssignments;

    public int[] unitIDs
    {
        get { return attackerUnits.Concat(defenderUnits).Select(u => u.id).ToArray(); }
        set { savedUnitIDs = value; }
    }

    public int[] withdrawingUnitIDs
    {
        get { return brokenUnitsAssignedForWithdrawel.Select(u => u.id).ToArray(); }
        set { savedWithdrawingUnitIDs = value; }
    }

    public KeyPair[] attackerRows
    {
        get { return attackerUnitsToRows.Select(e => new KeyPair(e.Key, e.Value)).ToArray(); }
        set { savedAttackerRows = value; }
    }

    public KeyPair[] defenderRows
    {
        get { return defenderUnitsToRows.Select(e => new KeyPair(e.Key, e.Value)).ToArray(); }
        set { savedDefenderRows = value; }
    }

    public KeyPair[] smcAssignments
    {
        get { return smcToKeyPair.Values.ToArray(); }
        set { savedSMCAssignments = value; }
    }

    public CloseCombatAttack()
    {
    }

    public CloseCombatAttack(Location location_)
    {
        location = location_;
        locationID = location_.id;
    }

    /// <summary>
    /// Rebuild order matters. Units are added first so the per-unit dictionary entries exist. Rows
    /// are assigned next, then SMC links, which index smcToKeyPair and mmcToSMC entries created
    /// when units were added.
    /// </summary>
    public override void IsInitialized()
    {
        base.IsInitialized();
        // The live location is always looked up from the saved id, even for an attack that has no
        // saved units.
        location = ww2t.map.GetLocationByID(locationID);
        if (savedUnitIDs != null)
        {
            foreach (int id in savedUnitIDs)
            {
                AddUnitWithoutGroupAssignment(ww2t.scenario.GetUnitKIAOrNotByID(id));
            }
            foreach (KeyPair kP in savedAttackerRows)
            {
                Unit u = ww2t.scenario.GetUnitKIAOrNotByID(kP.x);
                // A unit's own side picks the group list within the attacker's attack; the saved
                // value kP.y is its row.
                AssignToGroup(kP.y, u, GetUnits(u.owner), u.owner == ww2t.scenario.attacker ? attackerGroupsOfAttacker : defenderGroupsOfAttacker, attackerUnitsToRows);
            }
            foreach (KeyPair kP in savedDefenderRows)
            {
                Unit u = ww2t.scenario.GetUnitKIAOrNotByID(kP.x);
                AssignToGroup(kP.y, u, GetUnits(u.owner), u.owner == ww2t.scenario.attacker ? attackerGroupsOfDefender : defenderGroupsOfDefender, defenderUnitsToRows);
            }
            foreach (KeyPair kP in savedSMCAssignments)
            {
                // SMCs saved with Counter.NONE were unassigned and keep the null link set when
                // they were added.
                if (kP.y != Counter.NONE)
                {
                    SMC smc = (SMC)ww2t.scenario.GetUnitKIAOrNotByID(kP.x);
                    MMC mmc = (MMC)ww2t.scenario.GetUnitKIAOrNotByID(kP.y);
                    smcToMMC[smc] = mmc;
                    smcToKeyPair[smc].y = mmc.id;
                    mmcToSMC[mmc].Add(smc);
                }
            }
            foreach (int id in savedWithdrawingUnitIDs)
            {
                brokenUnitsAssignedForWithdrawel.Add(ww2t.scenario.GetUnitKIAOrNotByID(id));
            }
        }
    }

    public List<Unit> GetUnits(string actor)
    {
        return actor == ww2t.scenario.attacker ? attackerUnits : defenderUnits;
    }

    /// <summary>
    /// Ignores a unit already in the attack. A new unit goes into row 0 of both attacks, then row
    /// 0's attacking flag is recomputed for each side.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        if (attackerUnits.Contains(unit) || defenderUnits.Contains(unit))
        {
            return;
        }
        AddUnitWithoutGroupAssignment(unit);
        bool isAttacker = unit.owner == ww2t.scenario.attacker;
        AssignToGroup(0, unit, GetUnits(unit.owner), isAttacker ? attackerGroupsOfAttacker : defenderGroupsOfAttacker, attackerUnitsToRows);
        AssignToGroup(0, unit, GetUnits(unit.owner), isAttacker ? attackerGroupsOfDefender : defenderGroupsOfDefender, defenderUnitsToRows);
        UpdateAttackStatus(0, attackerGroupsOfAttacker, defenderGroupsOfAttacker);
        UpdateAttackStatus(0, defenderGroupsOfDefender, attackerGroupsOfDefender);
    }

    public void AddUnitWithoutGroupAssignment(Unit unit)
    {
        // Starts each unit with an empty DRM. Each SMC starts with no MMC, and each MMC starts
        // with an empty SMC list.
        GetUnits(unit.owner).Add(unit);
        unitDRMs[unit.id] = new DRM();
        if (unit.Is(typeof(SMC)))
        {
            SMC smc = (SMC)unit;
            smcToMMC[smc] = null;
            smcToKeyPair[smc] = new KeyPair(smc.id, Counter.NONE);
        }
        else if (unit.Is(typeof(MMC)))
        {
            mmcToSMC[(MMC)unit] = new List<SMC>();
        }
    }

    /// <summary>
    /// Removes the unit from every list, group, row map and DRM map. An SMC is also unlinked from
    /// its MMC. When an MMC is removed, each SMC linked to it is unassigned. Odds are recalculated
    /// at the end.
    /// </summary>
    public void RemoveUnit(Unit unit)
    {
        attackerUnits.Remove(unit);
        defenderUnits.Remove(unit);
        brokenUnitsAssignedForWithdrawel.Remove(unit);
        foreach (List<CloseCombatAttackGroup> groups in new List<CloseCombatAttackGroup>[] { attackerGroupsOfAttacker, defenderGroupsOfAttacker, attackerGroupsOfDefender, defenderGroupsOfDefender })
        {
            foreach (CloseCombatAttackGroup group in groups)
            {
                group.units.Remove(unit);
                group.concealedUnits.Remove(unit);
            }
        }
        attackerUnitsToRows.Remove(unit.id);
        defenderUnitsToRows.Remove(unit.id);
        unitDRMs.Remove(unit.id);
        if (unit.Is(typeof(SMC)))
        {
            SMC smc = (SMC)unit;
            if (smcToMMC.ContainsKey(smc) && smcToMMC[smc] != null)
            {
                mmcToSMC[smcToMMC[smc]].Remove(smc);
            }
            smcToMMC.Remove(smc);
            smcToKeyPair.Remove(smc);
        }
        else if (unit.Is(typeof(MMC)))
        {
            MMC mmc = (MMC)unit;
            if (mmcToSMC.ContainsKey(mmc))
            {
                foreach (SMC smc in mmcToSMC[mmc])
                {
                    smcToMMC[smc] = null;
                    smcToKeyPair[smc].y = Counter.NONE;
                }
                mmcToSMC.Remove(mmc);
            }
        }
        CalculateOdds();
    }

    /// <summary>
    /// For an MMC, returns its SMCs; for an SMC, returns its MMC, if any. Otherwise the list is
    /// empty.
    /// </summary>
    public List<Unit> GetUnitsIsAssignedTo(Unit unit)
    {
        List<Unit> units = new List<Unit>();
        if (unit.Is(typeof(MMC)) && mmcToSMC.ContainsKey((MMC)unit))
        {
            units.AddRange(mmcToSMC[(MMC)unit]);
        }
        else if (unit.Is(typeof(SMC)) && smcToMMC.ContainsKey((SMC)unit) && smcToMMC[(SMC)unit] != null)
        {
            units.Add(smcToMMC[(SMC)unit]);
        }
        return units;
    }

    public void AddBrokenUnitsToWithdrawingList(Unit unit)
    {
        if (!brokenUnitsAssignedForWithdrawel.Contains(unit))
        {
            brokenUnitsAssignedForWithdrawel.Add(unit);
        }
    }

    /// <summary>
    /// Moves the unit into a row and returns the row actually used. Any old row is emptied of the
    /// unit, and an old row left with no units stops attacking. Example: 2 groups, unit in row 1,
    /// rowIx 4. The unit leaves group 1, a new group is appended at index 2, its row becomes 2, and
    /// 2 is returned.
    /// </summary>
    public int AssignToGroup(int rowIx, Unit unit, List<Unit> units, List<CloseCombatAttackGroup> groups, Dictionary<int, int> unitsToRows)
    {
        if (unitsToRows.ContainsKey(unit.id))
        {
            CloseCombatAttackGroup previous = groups[unitsToRows[unit.id]];
            previous.units.Remove(unit);
            previous.concealedUnits.Remove(unit);
            if (previous.units.Count == 0)
            {
                previous.isAttacking = false;
            }
        }
        if (rowIx >= groups.Count)
        {
            groups.Add(new CloseCombatAttackGroup());
            rowIx = groups.Count - 1;
        }
        groups[rowIx].units.Add(unit);
        // Concealed units are also tracked in the group's concealedUnits list.
        if (unit.IsConcealed())
        {
            groups[rowIx].concealedUnits.Add(unit);
        }
        unitsToRows[unit.id] = rowIx;
        CalculateOdds();
        return rowIx;
    }

    /// <summary>
    /// Keeps SMCs in line with MMCs after a move. A moved MMC pulls all its SMCs into the same row.
    /// An SMC that ends up in a different row from its MMC is moved back if the SMC is locked, and
    /// is unassigned from the MMC if it is not.
    /// </summary>
    public void UpdateSMCAssignments(int rowIx, Unit unit, List<Unit> units, List<CloseCombatAttackGroup> groups, Dictionary<int, int> unitsToRows, bool smcLocked)
    {
        if (unit.Is(typeof(MMC)))
        {
            foreach (SMC smc in mmcToSMC[(MMC)unit])
            {
                AssignToGroup(rowIx, smc, units, groups, unitsToRows);
            }
        }
        else if (unit.Is(typeof(SMC)) && smcToMMC[(SMC)unit] != null && unitsToRows[smcToMMC[(SMC)unit].id] != rowIx)
        {
            SMC smc = (SMC)unit;
            if (smcLocked)
            {
                AssignToGroup(unitsToRows[smcToMMC[smc].id], smc, units, groups, unitsToRows);
            }
            else
            {
                mmcToSMC[smcToMMC[smc]].Remove(smc);
                smcToMMC[smc] = null;
                smcToKeyPair[smc].y = Counter.NONE;
            }
        }
    }

    /// <summary>
    /// A row attacks only when it has units on both its own side and the target side.
    /// </summary>
    public void UpdateAttackStatus(int rowIx, List<CloseCombatAttackGroup> groupsOfSide, List<CloseCombatAttackGroup> groupsOfOtherSide)
    {
        groupsOfSide[rowIx].isAttacking = groupsOfSide[rowIx].units.Count > 0 && groupsOfOtherSide[rowIx].units.Count > 0;
    }

    /// <summary>
    /// Recomputes both sides' per-row odds and DRMs, then rebuilds every unit's own DRM: +1 for a
    /// concealed unit, plus the exhausted and broken-unit modifiers.
    /// </summary>
    public void CalculateOdds()
    {
        CalculateOdds(attackerGroupsOfAttacker, defenderGroupsOfAttacker, attackerCCTColumns, attackerDRMs, ww2t.scenario.attacker);
        CalculateOdds(defenderGroupsOfDefender, attackerGroupsOfDefender, defenderCCTColumns, defenderDRMs, ww2t.scenario.defender);
        foreach (Unit u in attackerUnits.Concat(defenderUnits))
        {
            DRM drm = new DRM();
            if (u.IsConcealed())
            {
                drm.SetModifier(new DRModifier(1f, "vs Concealed"));
            }
            if (u.isExhausted)
            {
                drm.SetModifier(DRModifier.VS_CX());
            }
            if (u.isBroken)
            {
                drm.SetModifier(DRModifier.CC_VS_BROKEN());
            }
            unitDRMs[u.id] = drm;
        }
    }

    /// <summary>
    /// Pads the shorter list with empty groups, so both lists have the same length and rowIx
    /// indexes both. Example: 3 attacking rows against 1 target row gets 2 empty target rows.
    /// </summary>
    private void CalculateOdds(List<CloseCombatAttackGroup> groups, List<CloseCombatAttackGroup> targetGroups, List<int> cctColumns, List<DRM> drms, string side)
    {
        while (groups.Count < targetGroups.Count)
        {
            groups.Add(new CloseCombatAttackGroup());
        }
        while (targetGroups.Count < groups.Count)
        {
            targetGroups.Add(new CloseCombatAttackGroup());
        }
        cctColumns.Clear();
        drms.Clear();
        for (int rowIx = 0; rowIx < groups.Count; rowIx++)
        {
            float fp = 0;
            DRM drm = new DRM();
            foreach (Unit u in groups[rowIx].units)
            {
                // Broken or withdrawing units add no firepower but can still bring the exhausted
                // modifier. Target firepower below counts every unit, broken or not.
                if (!u.isBroken && !u.isWithdrawingFromMelee)
                {
                    fp += GetFP(u);
                }
                if (u.isExhausted)
                {
                    drm.SetModifier(DRModifier.CX());
                }
                if (u.Is(typeof(Leader)) && !u.isBroken)
                {
                    // Keeps the lower of the current leadership modifier and this leader's, so
                    // only one leadership value is applied.
                    drm.SetModifier(DRModifier.LEADERSHIP(Mathf.Min(drm.GetModifier(DRModifier.LEADERSHIP_NAME), ((Leader)u).GetLeadershipDRM())));
                }
            }
            // The side with ambush gets the by-ambush modifier, and the other side gets the
            // vs-ambush one.
            if (sideWithAmbushStatus == side)
            {
                drm.SetModifier(DRModifier.BY_AMBUSH());
            }
            else if (sideWithAmbushStatus != string.Empty)
            {
                drm.SetModifier(DRModifier.VS_AMBUSH());
            }
            float targetFP = 0;
            foreach (Unit u in targetGroups[rowIx].units)
            {
                targetFP += GetFP(u);
            }
            int column = 0;
            // Picks the highest column whose ODDS ratio times the target firepower is still no
            // more than fp. With no target units, targetFP is 0, every test passes, and the last
            // column is chosen.
            while (column < CloseCombatRule.ODDS.Length - 1 && fp >= CloseCombatRule.ODDS[column + 1] * targetFP)
            {
                column++;
            }
            cctColumns.Add(column);
            drms.Add(drm);
        }
    }

    /// <summary>
    /// An MMC counts its fp, or 0 if it has lost inherent firepower; an SMC counts 1, and any other
    /// unit counts 0. Example: two MMCs with fp 4 plus one SMC give 9.
    /// </summary>
    private float GetFP(Unit u)
    {
        if (u.Is(typeof(MMC)))
        {
            return ((MMC)u).hasLostInherentFirepower ? 0 : ((MMC)u).fp;
        }
        return u.Is(typeof(SMC)) ? 1 : 0;
    }
}
