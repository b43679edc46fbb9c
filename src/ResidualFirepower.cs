/*
 * Residual firepower left in a location. On initialization it registers with that location and
 * redraws. Resolve attacks the last moving stack in its hex using this counter's fp and terrain
 * and unit modifiers, applies the resolution to the stack and shows the result. Remove clears it
 * from the location before the base flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class ResidualFirepower : MapCounter {

    /// <summary>
    /// fp is the streangth of the residual firepower counter
    /// </summary>
    public float fp;

    public ResidualFirepower () : base () {}

    /// <summary>
    /// Creates a new residual firepower
    /// </summary>
    public ResidualFirepower (float fp_, int locationID_) : base () {
        fp = fp_;
        locationID = locationID_;
    }

    public override void IsInitialized () {
        base.IsInitialized ();
        location.AddResidualFirepower (this);

        Refresh ();
    }

    public void SetNewFP (float fp_) {
        // Only the field changes; the counter is not redrawn.
        fp = fp_;
    }

    /// <summary>
    /// Resolve the residual firepower event, applying modifiers automatically
    /// </summary>
    public void Resolve () {
        // The stack's last location supplies the terrain modifiers.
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

        DiceRoll roll = ww2t.dice.Roll (2);
        int diceRollSum = roll.sum;
        float endDiceRoll = diceRollSum + drm.result;

        // The raw dice sum and the DRM are passed separately.
        InfantryFireTableResult result = ww2t.infantryFireTable.GetResult (fp, diceRollSum, drm.result, 0);
        
        ww2t.game.vM.Log ("DRM Debug " + drm.GetDebug());

        List<Unit> unitsToResolveTemp = new List<Unit> (movingStack.GetUnits ());
        FireAttackResolution resolution = new FireAttackResolution (ww2t, result, unitsToResolveTemp);
        // The stack is synced with the same list that was handed to the resolution, so it holds
        // whatever the resolution left in it.
        movingStack.SyncUnits (unitsToResolveTemp);

        //resolve event
        ViewEvent viewEvent = new ViewEvent ();
        viewEvent.AddLocation (location);

        // The index returned by AddLine is passed to each AddValue to place the value on that
        // line.
        int counter = viewEvent.AddLine ();
        viewEvent.AddValue (counter, "Residual FP", Color.red);
        viewEvent.AddValue (counter, result.result.ToUpper () + "/" + result.number.ToString (), Color.blue);

        counter = viewEvent.AddLine ();
        viewEvent.AddValue (counter, fp.ToString () + " FP", Color.red);
        viewEvent.AddValue (counter, "DR (" + roll.result[0] + "," + roll.result[1] + "), " + diceRollSum + (drm.result < 0 ? " -" : " +") + Mathf.Abs (drm.result) + " DRM = ", Color.black);
        viewEvent.AddValue (counter, endDiceRoll.ToString (), Color.black);

        counter = viewEvent.AddLine ();
        viewEvent.AddValue (counter, "KIA " + resolution.unitsEliminated.ToString (), Color.red);
        viewEvent.AddValue (counter, "CR " + resolution.unitsReduced.ToString (), Color.red);
        viewEvent.AddValue (counter, "Broken " + resolution.unitsBroken.ToString (), Color.red);
        viewEvent.AddValue (counter, "Pinned " + resolution.unitsPinned.ToString (), Color.red);


        ww2t.game.vM.Display ("ShowEvent", viewEvent);
    }

    public override void Remove () {
        // The location is cleared before the base method flags and redraws the counter.
        location.RemoveResidualFirepower ();
        base.Remove ();
    }
}
