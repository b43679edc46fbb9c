using UnityEngine;
using System.Xml.Serialization;

public class LightMachineGun : SupportWeapon {

    public LightMachineGun () : base () {}

    /// <summary>
    /// Creates a new SW
    /// </summary>
    public LightMachineGun (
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
        // sprayingFire is set on every initialization, so it does not depend on saved data.
        sprayingFire = true;
    }

    /// <summary>
    /// Returns TRUE if the FP of the SW is higher than 0, else returns FALSE
    /// </summary>
    public override bool HasFirepower () {
        // A dismantled LMG has no firepower whatever its nationality.
        if (isMalfunctioned || isDismantled) {
            return false;
        }

        return true;
    }
}
