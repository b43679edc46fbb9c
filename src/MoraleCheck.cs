using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Defines a fact for morale checks (MCs) on a set of units
 */
public class MoraleCheck
{
    public int unitsPinned; //number of units pinned in the MC, for producing log messages
    public int unitsBroken; //number of units broken in the MC, for producing log messages
    public int unitsReduced; //number of units reduced in the MC, for producing log messages
    public int unitsEliminated; //number of units eliminated in the MC, for producing log messages
    public List<Unit> resultingUnits; //the new units after a MC roll

    private List<Unit> units; //input list of units in the MC
    private List<Leader> leaders; //sort of units that are leaders
    private List<Unit> otherUnits; //units that are not leaders
    private int number; //dr number
    private bool leadershipDRMApplies; //to handle case 12.85, where only one leader applies
    private DiceRoll diceRoll;

    public MoraleCheck(List<Unit> units_, int number_, bool leadershipDRMApplies_ = true)
    {
        units = units_;
        number = number_;
        leadershipDRMApplies = leadershipDRMApplies_;
        Init();
    }

        public MoraleCheck(DiceRoll diceRoll_, List<Unit> units_, int number_)
    {
        units = units_;
        number = number_;
        diceRoll = diceRoll_;
        leadershipDRMApplies = true;
        Init();
    }


    //separated from constructors to DRY
    private void Init()
    {
        unitsPinned = 0;
        unitsBroken = 0;
        unitsReduced = 0;
        unitsEliminated = 0;
        resultingUnits = new List<Unit>();

        leaders = new List<Leader>();
        otherUnits = new List<Unit>();
        PerformMoraleCheck();
    }

    //make a special list of Leaders, which are sorted with the highest leadership bonus first
    private void PerformMoraleCheck()
    {
        List<Leader> sortedLeaders = new List<Leader>(); //sort the leaders so the leader with the lowest LDRM DR is performed last
        foreach (Unit u in units)
        {
            if (u.IsInPlay()) //necessary due to CR halving in melee resolution
            {
                if (u.Is(typeof(Leader)))
                {
                    Leader led = (Leader)u;
                    if (led.isBroken) //broken leaders are not subject to MCs
                    {
                        otherUnits.Add(led);
                    }
                    else
                    {
                        AddLeaderSorted(led, sortedLeaders);
                    }
                }
                else
                {
                    otherUnits.Add(u);
                }
            }
        }
        leaders = sortedLeaders;

        foreach (Leader led in leaders.ToArray())
        {
            GetMoraleCheckResult(led);
            if (led.isBroken || led.isWounded || (!led.IsInPlay())) //any of these conditions on a leader means it can no longer apply LDRM, so that the lowest LDRM applied is conditional on the sort
            {
                sortedLeaders = new List<Leader>();
                foreach (Leader otherLeader in leaders.ToArray()) //re-sort the list of leaders that can apply LDRMs, excluding the one that is broken or wounded or N/A
                {
                    if (otherLeader != led)
                    {
                        AddLeaderSorted(otherLeader, sortedLeaders);
                    }
                }
                leaders = sortedLeaders;
            }
        }
        foreach (Unit otherUnit in otherUnits)
        {
            GetMoraleCheckResult(otherUnit);
        }
    }

    //performs the MC on a unit and tallies its result
    private MoraleCheckResult GetMoraleCheckResult(Unit u) 
    {
        bool wasBroken = u.isBroken;
        bool wasPinned = u.isPinned;
        MoraleCheckResult mCR = (diceRoll == null)? u.MoraleCheck(number + GetLeadershipDRM(u)): u.MoraleCheck(diceRoll, number + GetLeadershipDRM(u));
        if (!u.IsInPlay() && (mCR.resultingUnitOfCR == null))
        {
            unitsEliminated++;
        }
        else if (u.isBroken && !wasBroken)
        {
            unitsBroken++;
        }
        else if (u.isPinned && !wasPinned)
        {
            unitsPinned++;
        }
        if (mCR.resultingUnitOfCR != null)
        {
            unitsReduced++;
            resultingUnits.Add(mCR.unit); //log the reduced unit, not the other unit
        }
        return mCR;
    }

    //gets most advantageous LDRM for a unit in the MC; asserts in terms of units required to all have the same TEM
    private int GetLeadershipDRM(Unit u)
    {
        int result = 0;
        if (leadershipDRMApplies && (leaders.Count > 0) && (leaders[0] != u)) //leaders can't apply LDRM to themselves; the first one in the sorted list will be the one with the lowest LDRM
        {
            result = leaders[0].GetLeadershipDRM();
            if (leaders[0].IsConcealed())
            {
                leaders[0].Unconceal();
            }
        }
        return result;
    }

    //adds leader units to the list of leaders thatll will parse through units in the resutling sequential order, doing the lowest LDRM last
    private void AddLeaderSorted(Leader l, List<Leader> leaders_)
    {
        if (leaders_.Count == 0)
        {
            leaders_.Add(l);
            return;
        }
        int index = 0;
        foreach (Leader cl in leaders_.ToArray())
        {
            if (l.GetLeadershipDRM() < cl.GetLeadershipDRM())
            {
                leaders_.Insert(index, l);
                break;
            }
            index++;
        }
        if (index == leaders_.Count) { leaders_.Add(l); }
    }
}

public class MoraleCheckResult
{
    public Unit unit;
    public int number;
    public DiceRoll diceRoll;
    public int originalDR;
    public int finalDR;
    public string result;
    public Unit resultingUnitOfCR;

    public MoraleCheckResult(WW2T ww2t, Unit unit_, DiceRoll diceRoll_, int number_)
    {
        unit = unit_;
        diceRoll = diceRoll_;
        originalDR = diceRoll.sum;
        number = number_;
        finalDR = originalDR + number;
        }
    public static string CR = "CR";
    public static string CR_BROKEN = "CR and Broken";
    public static string PINNED = "Pinned";
    public static string PASSED = "Passed";
    public static string BROKEN = "Broken";
}
