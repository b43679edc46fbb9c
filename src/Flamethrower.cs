/*
 * Flamethrower support weapon with stats copied from a capability entry. It always reports having
 * firepower. On malfunction it files a fuel report for the possessing unit and is then destroyed.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Flamethrower : SupportWeapon {

    public Flamethrower () : base () {}

    /// <summary>
    /// Creates a new SW
    /// </summary>
    public Flamethrower (
        string nationality_,
        string owner_,
        SWCapability cap,
        int locationID_
    ) : base () {
        // Nationality, owner and location come from the arguments, combat stats come from cap, and
        // the setup condition is the default.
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
    }

    public override bool HasFirepower () {
        return true;
    }

    public override void Malfunction () {
        // This stores the report id and the possessing unit's id as one comma-joined event, then
        // calls Destroy. isPossessedByInfantry must be non-null here, since its id is read.
        Report( new object[] { ReportEvent.FT_RAN_OUT_OF_FUEL_ID, isPossessedByInfantry.id });
        Destroy();
    }
}
