/*
 * Heavy machine gun with stats copied from a capability entry and spraying fire enabled after
 * initialization. A malfunction always removes its firepower. When dismantled, a German gun keeps
 * firepower 3 and range 8, while any other nationality has no firepower.
 */
using UnityEngine;
using System.Xml.Serialization;

public class HeavyMachineGun : SupportWeapon {

    public HeavyMachineGun () : base () {}

    /// <summary>
    /// Creates a new SW
    /// </summary>
    public HeavyMachineGun (
        string nationality_,
        string owner_,
        SWCapability cap,
        int locationID_
    ) : base () {
        nationality = nationality_;
        setupCondition = SetupCondition.DEFAULT ();
        owner = owner_;
        variant = cap.variant;
        fp = cap.fp;
        range = cap.range;
        pp = cap.pp;
        rateOfFire = cap.rateOfFire;
        repairNumber = cap.repairNumber;
        breakdownNumber = cap.breakdownNumber;
        removalNumber = cap.removalNumber;
        locationID = locationID_;
    }

    public override void IsInitialized () {
        base.IsInitialized ();
        // This is set after base initialization on every load, so the flag is always true for this
        // weapon.
        sprayingFire = true;
    }

    public override bool HasCoveredArc () {
        return coveredArc != null;
    }

    /// <summary>
    /// Returns TRUE if the FP of the SW is higher than 0, else returns FALSE
    /// </summary>
    public override bool HasFirepower () {
        // The checks run in order: a malfunction always wins, German guns then return true even
        // when dismantled, and other nationalities return false when dismantled.
        if (isMalfunctioned) {
            return false;
        }

        if (nationality == Scenario.NATIONALITY_GERMAN) {
            return true;
        }

        // If dismantled, weapon does not have FP
        if (isDismantled) {
            return false;
        }

        return true;
    }

    public override float GetFP () {
        // A German gun that is dismantled reports 3 FP whatever cap.fp was. Other dismantled guns
        // still return the stored fp here; HasFirepower is what gates them.
        if (nationality == Scenario.NATIONALITY_GERMAN && isDismantled) {
            return 3;
        }

        return fp;
    }

    public override float GetRange () {
        // A German gun that is dismantled gets range 8; otherwise the stored range is returned.
        if (nationality == Scenario.NATIONALITY_GERMAN && isDismantled) {
            return 8;
        }

        return range;
    }
}
