/*
 * Builds and resolves fire lanes, which are residual-firepower counters laid along a line from a
 * support weapon toward a target. Create traces the line, splits firepower per hex and adds
 * counters to the scenario. IsInitialized registers each counter with its location and relinks it
 * to the weapon through supportWeaponID. Resolve attacks the last moving stack in the hex, but
 * checks for a weapon malfunction first, which removes the lane. Remove unregisters the counter
 * from its location before the base flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class FireLaneResidualFirepower : MapCounter {

    public float fp;

    /// <summary>
    /// The weapon is persisted as an id; the reference is reassigned in IsInitialized.
    /// </summary>
    public int supportWeaponID;
    [XmlIgnore]
    private SupportWeapon supportWeapon;

    public FireLaneResidualFirepower () : base () {}

    /// <summary>
    /// Creates a new FireLaneResidualFirepower
    /// </summary>
    public FireLaneResidualFirepower (
        float fp_,
        int locationID_,
        SupportWeapon supportWeapon_
    ) : base () {
        fp = fp_;
        locationID = locationID_;

        // Both the id and the reference are set, so a counter made by Create is linked even before
        // initialization.
        supportWeaponID = supportWeapon_.id;
        supportWeapon = supportWeapon_;
    }

    public override void IsInitialized () {
        base.IsInitialized ();
        // base.IsInitialized must run first because it assigns location.
        location.AddFireLaneResidualFirepower (this);

        // This is a direct cast, so an id that resolves to a non-SupportWeapon throws.
        supportWeapon = (SupportWeapon)ww2t.GetCounterByID (supportWeaponID);
        supportWeapon.AddFireLane (this);

        Refresh ();
    }

    public static void Create (
        WW2T ww2t,
        SupportWeapon supportWeapon_,
        Location targetLocation_
    ) {
        float distance = supportWeapon_.hex.DistanceFrom (targetLocation_.hex);
        HexCubeCoord cubeCoord = targetLocation_.hex.cubeCoord;

        // If target is closer than the range of the sw, extend the line towards it until it's beyond the range
        while (distance < supportWeapon_.GetRange ()) {
            // Each pass adds the weapon-to-point offset, which doubles the distance while keeping
            // the direction; for a range of 6, a target 2 hexes away moves to 4 and then 8.
            HexCubeCoord diff = HexCubeCoord.SUBTRACT (cubeCoord, supportWeapon_.hex.cubeCoord);
            cubeCoord = HexCubeCoord.ADD (cubeCoord, diff);
            distance = HexCubeCoord.DISTANCE (supportWeapon_.hex.cubeCoord, cubeCoord);
        }

        // The extended cube coordinate is converted to map coordinates and then to a scaled world
        // position for the LOS trace.
        KeyPair targetCoords = HexCubeCoord.GetXYCoords (cubeCoord);
        Vector2 targetPos = MapEditor.GetWorldPos (targetCoords.x, targetCoords.y) * Map.SCALE;

        // Checks uncapped distance for obstacles and cancels LOS if so
        LineOfSight los = new LineOfSight(ww2t, supportWeapon_.location, targetLocation_, targetPos, false);

        // If LOS found an obstacle, set a new target location
        if (los.obstacleLocation != null) {
            targetLocation_ = los.obstacleLocation;
        }

        // Count the number of hexes in total at each range (from 1 to cappedDist)
        int[] hexesInRangeTotal = new int[(int)supportWeapon_.GetRange () + 1];
        List<Hex> hexesWithLOSInformation = new List<Hex>();
        // First pass: each crossed hex the weapon can see is counted at its distance. The array
        // has range+1 slots, and the loop stops at the first crossed hex farther than the range,
        // which keeps indices in bounds.
        foreach (Hex hex in los.hexesCrossed) {
            int rangeIndex = (int)hex.DistanceFrom (supportWeapon_.hex);

            if (rangeIndex > supportWeapon_.GetRange ())
                break;

            LineOfSight losToHex = new LineOfSight (ww2t, supportWeapon_.location, hex.GetLocation(), true, false);

            if (losToHex.hasLOS) {
                hexesInRangeTotal[rangeIndex]++;
                hexesWithLOSInformation.Add (hex);
            }
        }

        // Second pass: the firepower comes from the infantry fire table for the weapon's FP. It is
        // doubled when adjacent and then divided among the visible hexes at the same distance. For
        // example, a table value of 4 over two hexes at range 3 gives 2 each.
        foreach (Hex h in hexesWithLOSInformation) {
            Location location = h.GetLocation ();
            int range = (int)h.DistanceFrom (supportWeapon_.hex);

            float fp = ww2t.infantryFireTable.GetFirepower (supportWeapon_.GetFP (), -1);

            if (location.IsADJACENT (supportWeapon_.location)) {
                fp *= 2;
            }

            if (hexesInRangeTotal [range] > 1) {
                fp /= hexesInRangeTotal [range];
            }

            // Exclude the hex on which the suppowrt weapon lies
            if (h != supportWeapon_.hex) {
                if (range <= supportWeapon_.GetRange()) {
                    if (fp >= 1) {
                        FireLaneResidualFirepower firelane = new FireLaneResidualFirepower(fp, location.id, supportWeapon_);
                        ww2t.scenario.AddCounter (firelane);
                    }
                } else {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Resolve the fire lane residual firepower, applying modifiers automatically
    /// </summary>
    public void Resolve () {

        // The target is the last moving stack in this hex; its last location supplies terrain,
        // FFMO and TEM.
        MovingStack movingStack = ww2t.scenario.GetLastMovingStackAtHex (this.location.hex);
        Location location = movingStack.GetLastLocation ();
        float fp = this.fp;

        DRM drm = new DRM ();

        float ffmo = ww2t.terrainChart.GetFFMO (location);
        if (ffmo != 0) {
            drm.SetModifier (DRModifier.FFMO ());
        }

        drm.SetModifier (DRModifier.TEM (ww2t.terrainChart.GetTEM (location)));

        // FT vulnerability is added for each unit with flamethrower counters, and FFNAM applies if
        // any unit is not assaulting.
        foreach (Unit u in movingStack.GetUnits ()) {

            int ftCounters = FireAttack.IsFTOperatorAttacked (u);

            if (ftCounters != 0) {
                drm.AddModifier (DRModifier.FT_VULNERABILITY (-ftCounters));
            }

            if (!u.isAssaulting) {
                drm.SetModifier (DRModifier.FFNAM ());
            }
        }

        // Hindrance is measured from the weapon's location to the stack's location.
        LineOfSight los = new LineOfSight (ww2t, this.supportWeapon.location, location, true, true);
        drm.SetModifier (DRModifier.HINDRANCE (los.hindranceDRM));

        DiceRoll roll = ww2t.dice.Roll (2);
        int diceRollSum = roll.sum;
        float endDiceRoll = diceRollSum + drm.result;


        //resolve event
        ViewEvent viewEvent = new ViewEvent ();
        viewEvent.AddLocation (location);
        viewEvent.AddLine ();
        viewEvent.AddValue ("Fire Lane Residual FP", Color.red);


        // The malfunction test uses the raw dice sum, not the modified roll. On a malfunction
        // there is no attack, and the weapon malfunctions and loses its fire lane.
        if (SWMalfunctions (diceRollSum)) {
            supportWeapon.Malfunction ();
            viewEvent.AddLine ();
            viewEvent.AddValue ("0 FP", Color.red);
            viewEvent.AddValue ("DR (" + roll.result[0] + "," + roll.result[1] + "), " + diceRollSum + (drm.result < 0 ? " -" : " +") + Mathf.Abs (drm.result) + " DRM = ", Color.black);
            viewEvent.AddValue (endDiceRoll.ToString (), Color.black);
            viewEvent.AddLine ();
            viewEvent.AddValue ("MG malfunctions - Fire Lane removed");
            supportWeapon.RemoveFireLane ();
            supportWeapon.Refresh ();
        } else {
            InfantryFireTableResult result = ww2t.infantryFireTable.GetResult (fp, diceRollSum, drm.result, 0);

            List<Unit> unitsToResolveTemp = new List<Unit> (movingStack.GetUnits ());
            FireAttackResolution resolution = new FireAttackResolution (ww2t, result, unitsToResolveTemp);
            // The stack is replaced with the resolution's resulting units, so eliminated or
            // reduced units are reflected.
            movingStack.SyncUnits (resolution.resultingUnits);

            viewEvent.AddValue (result.result.ToUpper () + "/" + result.number.ToString (), Color.blue);
            viewEvent.AddLine ();
            viewEvent.AddValue (fp.ToString () + " FP", Color.red);
            viewEvent.AddValue ("DR (" + roll.result[0] + "," + roll.result[1] + "), " + diceRollSum + (drm.result < 0 ? " -" : " +") + Mathf.Abs (drm.result) + " DRM = ", Color.black);
            viewEvent.AddValue (endDiceRoll.ToString (), Color.black);
            viewEvent.AddLine ();
            viewEvent.AddValue ("KIA " + resolution.unitsEliminated.ToString (), Color.red);
            viewEvent.AddValue ("CR " + resolution.unitsReduced.ToString (), Color.red);
            viewEvent.AddValue ("Broken " + resolution.unitsBroken.ToString (), Color.red);
            viewEvent.AddValue ("Pinned " + resolution.unitsPinned.ToString (), Color.red);
        }

        // The event is shown in both branches.
        ww2t.game.vM.Display ("ShowEvent", viewEvent);
    }

    public override void Remove () {
        // The counter unregisters from its location before the base method flags and redraws it.
        location.RemoveFireLaneResidualFirepower (this);
        base.Remove ();
    }



    /// <summary>
    /// Malfunction occurs when the raw roll reaches breakdownNumber, lowered by 2 when the
    /// possessing infantry has a different nationality. For breakdownNumber 12, the threshold is 12
    /// normally and 10 when captured.
    /// </summary>
    private bool SWMalfunctions (int originalDR) {
        bool malfunctions = false;

        // adjusted down to account for infantry possession DRMs
        int possessionDRM = 0;

        if (supportWeapon.isPossessed && supportWeapon.isPossessedByInfantry.nationality != supportWeapon.nationality) {
            possessionDRM = -2;
        }

        if (originalDR >= supportWeapon.breakdownNumber + possessionDRM) {
            malfunctions = true;
        }

        return malfunctions;
    }
}
