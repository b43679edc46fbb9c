using UnityEngine;
using Photon.Realtime;

/*
 * A fact that determines whether a unit can gain concealment
 */
public class ConcealmentLossGain : AbstractFact
{
    public ConcealmentLossGain() : base() { }

    public override void IsInitialized()
    {
    }

    //can this unit be concealed right now
    public bool GainsConcealment(Unit unit)
    {
        // Starts true and each branch below can only clear it, so a unit in good order that is out
        // of enemy LOS and in concealment terrain gains concealment with no roll.
        bool canGainConcealment = true;
        if (unit.IsInGoodOrder())
        {
            bool isInConcealmentTerrain = ww2t.terrainChart.IsConcealment(unit.location);
            if (ww2t.scenario.GetListOfUnitsInLOSOf(unit).Count > 0) //can't gain concealment if in LOS of an enemy
            {
                if (isInConcealmentTerrain)
                {
                    foreach (LOSUnit lU in ww2t.scenario.GetListOfUnitsInLOSOf(unit))
                    {
                        // If every enemy in LOS is broken or farther than 16 hexes, nothing here
                        // blocks and the roll below decides.
                        if (!lU.unit.isBroken && lU.unit.hex.DistanceFrom(unit.hex) <= 16)  //but enemy broken units can't stop the ability to conceal, or enemy units that are more than 16 hexes away
                        {
                            canGainConcealment = false;
                            break;
                        }
                    }
                    if (canGainConcealment && ConcealmentDr(unit) > 5) //there is a 1 in 6 chance of gaining concealment if all other conditions are met
                    {
                        canGainConcealment = false;
                    }
                }
                else //if not in concealment terrain, can't gain concealment period
                {
                    canGainConcealment = false;
                }
            }
            else if (!isInConcealmentTerrain)
            {
                bool isNearEnemyInEnemyMovementPhase = false;
                foreach (Unit enemyUnit in ww2t.scenario.GetUnits(ww2t.scenario.GetOtherSide(unit.owner)))
                {
                     //can't gain concealment if not in woods, but still within 16 hexes of an enemy
                    if (!enemyUnit.isBroken && enemyUnit.hex.DistanceFrom(unit.hex) <= 16)
                    {
                        isNearEnemyInEnemyMovementPhase = true;
                        break;
                    }
                }
                // The roll is needed only when an unbroken enemy is within 16 hexes; with none
                // that close the unit gains concealment outright.
                if (isNearEnemyInEnemyMovementPhase && ConcealmentDr(unit) > 5) //there is a 1 in 6 chance of gaining concealment if all other conditions are met
                {
                    canGainConcealment = false;
                }
            }
        }
        else
        {
            canGainConcealment = false;
        }
        return canGainConcealment;
    }

    /// <summary>
    /// One die plus modifiers; a final result above 5 denies concealment. E.g. roll 4, LDRM -1, TEM
    /// 1 entered as -1, hindrance -1, size number 2 gives 3, which passes.
    /// </summary>
    private int ConcealmentDr(Unit unit)
    {
        Leader led = null;
        // Only leaders of the unit's own side in its location count; with no unpinned leader the
        // leadership modifier is 0.
        foreach (Unit unitInHex in unit.location.GetUnits(unit.owner))
        {
            if (unitInHex.Is(typeof(Leader)))
            {
                Leader leader = (Leader)unitInHex;
                if (led == null ||  (leader.GetLeadershipDRM() < led.GetLeadershipDRM()))  //use the leader with the highest LDRM in the stack
                {
                    if (!leader.isPinned)  //pinned units can't be part of the stack for lowering the conceal DR
                        led = leader;
                }
            }
        }

        int result = 0;
        DiceRoll diceRoll = ww2t.dice.Roll(1);
        int sum = diceRoll.sum;
        DRM drm = new DRM(); //to aggregate the LDRM of the leader, the TEM, and the size, along with information for debugging
        drm.SetModifier(DRModifier.LEADERSHIP((led != null) ? led.GetLeadershipDRM() : 0));
        // TEM is negated so better cover lowers the roll; the hindrance -1 goes in with
        // AddModifier, not SetModifier, so it joins the TEM entry instead of replacing it.
        drm.SetModifier(DRModifier.TEM(-(ww2t.terrainChart.GetTEM(unit.location))));
        drm.AddModifier(DRModifier.TEM((ww2t.terrainChart.IsHindrance(unit.location)) ? -1f : 0f));
        drm.SetModifier(DRModifier.UNIT_SIZE_NUMBER(unit.GetSizeNumber()));
        // The cast truncates a fractional modifier total toward zero.
        result = sum + (int) drm.result;
        return result;

    }

}
