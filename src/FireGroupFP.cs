using System.Collections.Generic;
using UnityEngine;
using Photon.Realtime;

/*
 * A FPM is a fire modifier class that allows a fireGroup to carry back "stateful" FP / DR modifiers into itself, which it can aggregate at the end in order to calculate the final DR / FP.
 */
public class FireGroupFP
{
    /// <summary>
    /// Holds one firer's FP with a modifier set for all targets, plus per-location FPMs and DRMs.
    /// </summary>
    public int playerCounterID;
    public FPM fpm;
    public float finalFP;
    public SupportWeapon sw;
    /// <summary>
    /// Stays 0 until SetBaseValue is called, so GetFP then yields 0, or 1 with assault fire.
    /// </summary>
    float fp;

    private Dictionary<FireAttackTargetLocation, FPM> locationFPMs;
    private Dictionary<FireAttackTargetLocation, DRM> locationDRMs;

    /// <summary>
    /// Defaults to false and nothing in this class clears it once set.
    /// </summary>
    private bool isUsingAssaultFire; //at this point, whether or not a fireGroup has Assault Fire by definition applies to all locations in a location fire attack

    public FireGroupFP(int playerCounterID_)
    {
        playerCounterID = playerCounterID_;
        fpm = new FPM();

        locationFPMs = new Dictionary<FireAttackTargetLocation, FPM>();
        locationDRMs = new Dictionary<FireAttackTargetLocation, DRM>();
    }

    public FireGroupFP(SupportWeapon sw_)
    {
        sw = sw_;
        // The weapon's id serves as the counter id, so a null weapon throws here.
        playerCounterID = sw.id;
        fpm = new FPM();

        locationFPMs = new Dictionary<FireAttackTargetLocation, FPM>();
        locationDRMs = new Dictionary<FireAttackTargetLocation, DRM>();
    }

    public void SetBaseValue(float fp_)
    {
        fp = fp_;
    }

    public void SetFPModifier(FPModifier fpModifier)
    {
        fpm.SetModifier(fpModifier);
    }

    public void AddFPModifier(FPModifier fpModifier) //adds the modifier to the existing FPM, multiplying existing modifiers to the base FP; operates under the assumption that there is only one incidence of this type of modifier
    {
        fpm.AddModifier(fpModifier);
    }

    //equivalent set of functions for different levels of fpm, allowing to vary by location
    public void SetFPModifier(FireAttackTargetLocation l, FPModifier fpModifier)
    {
        // Per-location entries are created on first use, so a location never given a modifier has
        // no FPM or DRM at all.
        if (!locationFPMs.ContainsKey(l))
        {
            locationFPMs.Add(l, new FPM());
        }
        locationFPMs[l].SetModifier(fpModifier);
    }

    public void AddFPModifier(FireAttackTargetLocation l, FPModifier fpModifier) //adds the modifier to the existing FPM, multiplying existing modifiers to the base FP; operates under the assumption that there is only one incidence of this type of modifier
    {
        if (!locationFPMs.ContainsKey(l))
        {
            locationFPMs.Add(l, new FPM());
        }
        locationFPMs[l].AddModifier(fpModifier);
    }

    public void SetDRModifier(FireAttackTargetLocation l, DRModifier drModifier)
    {
        if (!locationDRMs.ContainsKey(l))
        {
            locationDRMs.Add(l, new DRM());
        }
        locationDRMs[l].SetModifier(drModifier);
    }

    public void AddDRModifier(FireAttackTargetLocation l, DRModifier drModifier)
    {
        if (!locationDRMs.ContainsKey(l))
        {
            locationDRMs.Add(l, new DRM());
        }
        locationDRMs[l].AddModifier(drModifier);
    }

    public bool HasFPModifier(string name)
    {
        return fpm.HasModifier(name);
    }

    //sets the assault fire property, which at this point applies to all locations in a location fire attack, only to be called on fire groups that are not assaulting a location via assault missile fire, which will call FPM.SetAssaultFire(FireAttackTargetLocation) directly, only adding an assault fire modifier to that one location
    public void SetToAssaultFire()
    {
        isUsingAssaultFire = true;
    }

    //methods to return final FPM and DRM results for a specified location
    public float GetFPMResult(FireAttackTargetLocation l)
    {
        // Returns only the product of the multipliers, without the base FP or the group
        // multipliers that GetFP also applies.
        float result = fpm.result;
        if (locationFPMs.ContainsKey(l))
        {
            result *= locationFPMs[l].result;
        }
        return result;
    }

    public float GetDRMResult(FireAttackTargetLocation l)
    {
        // There is no location-independent DRM, so a location without entries yields 0.
        float result = 0;
        if (locationDRMs.ContainsKey(l))
        {
            result += locationDRMs[l].result;
        }
        return result;
    }

    public FPM GetLocationFPM(FireAttackTargetLocation l)
    {
        // Returns null, not an empty FPM, when the location has no modifiers.
        FPM result = null;
        if (locationFPMs.ContainsKey(l))
        {
            result = locationFPMs[l];
        }
        return result;
    }

    public DRM GetLocationDRM(FireAttackTargetLocation l)
    {
        DRM result = null;
        if (locationDRMs.ContainsKey(l))
        {
            result = locationDRMs[l];
        }
        return result;
    }

    public float GetFP(float fireGroupFPM, float targetGroupFPM, FireAttackTargetLocation l)
    {
        float result = 0;
        // All multipliers apply before assault fire adds 1 and rounds up. E.g. base 4 x 0.5 x 0.75
        // = 1.5, then +1 = 2.5, ceiling 3. Without assault fire the fraction is kept.
        result = fp;
        result *= fpm.result;
        if (locationFPMs.ContainsKey(l))
        {
            result *= locationFPMs[l].result;
        }
        result *= fireGroupFPM;
        result *= targetGroupFPM;
        if (isUsingAssaultFire)
        {
            result++;
            result = Mathf.Ceil(result);
        }
        // Holds only the most recent call, so after several locations it reflects the last one
        // computed.
        finalFP = result;
        return result;
    }
}
