using System;
using System.Collections.Generic;
using System.Xml.Serialization;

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
    public string sideWithAmbushStatus = string.Empty;

    [XmlIgnore]
    public Location location;
    [XmlIgnore]
    public List<Unit> attackerUnits = new List<Unit>();
    [XmlIgnore]
    public List<Unit> defenderUnits = new List<Unit>();
    [XmlIgnore]
    public List<Unit> brokenUnitsAssignedForWithdrawel = new List<Unit>();
    [XmlIgnore]
    public List<CloseCombatAttackGroup> attackerGroupsOfAttacker = new List<CloseCombatAttackGroup>();
    [XmlIgnore]
    public List<CloseCombatAttackGroup> defenderGroupsOfAttacker = new List<CloseCombatAttackGroup>();
    [XmlIgnore]
    public List<CloseCombatAttackGroup> attackerGroupsOfDefender = new List<CloseCombatAttackGroup>();
    [XmlIgnore]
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
    [XmlIgnore]
    public Dictionary<SMC, MMC> smcToMMC = new Dictionary<SMC, MMC>();
    [XmlIgnore]
    public Dictionary<MMC, List<SMC>> mmcToSMC = new Dictionary<MMC, List<SMC>>();
    [XmlIgnore]
    public Dictionary<SMC, KeyPair> smcToKeyPair = new Dictionary<SMC, KeyPair>();

    public CloseCombatAttack()
    {
    }

    public CloseCombatAttack(Location location_)
    {
        location = location_;
        locationID = location_.id;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        location = ww2t.map.GetLocationByID(locationID);
    }

    public List<Unit> GetUnits(string actor)
    {
        return actor == ww2t.scenario.attacker ? attackerUnits : defenderUnits;
    }

    public void AddUnit(Unit unit)
    {
        throw new NotImplementedException("issue 11");
    }

    public void AddUnitWithoutGroupAssignment(Unit unit)
    {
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
    }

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

    public int AssignToGroup(int rowIx, Unit unit, List<Unit> units, List<CloseCombatAttackGroup> groups, Dictionary<int, int> unitsToRows)
    {
        throw new NotImplementedException("issue 11");
    }

    public void UpdateSMCAssignments(int rowIx, Unit unit, List<Unit> units, List<CloseCombatAttackGroup> groups, Dictionary<int, int> unitsToRows, bool smcLocked)
    {
        throw new NotImplementedException("issue 11");
    }

    public void UpdateAttackStatus(int rowIx, List<CloseCombatAttackGroup> groupsOfSide, List<CloseCombatAttackGroup> groupsOfOtherSide)
    {
        throw new NotImplementedException("issue 11");
    }

    public void CalculateOdds()
    {
        throw new NotImplementedException("issue 11");
    }
}
