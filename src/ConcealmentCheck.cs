/*
 * Decides which concealed units lose concealment to enemy observers. For units that keep it, it
 * records the concealed enemies that see them. CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit must
 * run first, because RequestRevealEvent only reads the map that method fills. RequestRevealEvent
 * then queues a blocking reveal event for each listed unit that is still concealed and has at
 * least one recorded observer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Realtime;

/*
 * Checks whether concealed units lose their concealment while in LOS of enemy units, and requests reveal events for them
 */
public class ConcealmentCheck
{
    private WW2T ww2t;
    /// <summary>
    /// Maps each checked concealed unit to the concealed observers that passed every filter. An
    /// empty list means no observer passed, or the unit lost concealment.
    /// </summary>
    private Dictionary<Unit, List<Unit>> unitsInLOSOfConcealedEnemyUnits;

    public ConcealmentCheck(WW2T ww2t_)
    {
        ww2t = ww2t_;
        unitsInLOSOfConcealedEnemyUnits = new Dictionary<Unit, List<Unit>>();
    }

	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(List<Unit> units, bool limitTo16Hexes, bool losMustBeUnobstructed = false)
    {
        foreach (Unit u in units)
        {
            if (u.IsConcealed())
            {
                // A non-assaulting unit is always checked; an assaulting one only when its hex is
                // open ground for movement.
                if (!u.isAssaulting || (u.isAssaulting && u.location.hex.IsOpenGroundForMovement()))
                {
                    // This is a per-unit copy, so forcing unobstructed LOS for an assaulting unit
                    // leaves the caller's flag unchanged for the next unit.
                    bool unitLosMustBeUnobstructed = losMustBeUnobstructed;
                    if (u.isAssaulting)
                    {
                        unitLosMustBeUnobstructed = true;
                    }
                    List<Unit> unitsInLosOfThis = new List<Unit>();
                    // Dictionary.Add throws if the unit is already a key, and no method here
                    // removes entries, so each unit can be checked only once per instance.
                    unitsInLOSOfConcealedEnemyUnits.Add(u, unitsInLosOfThis);
                    foreach (LOSUnit l in ww2t.scenario.GetListOfUnitsInLOSOf(u))
                    {
                        if (l.unit.IsOnboard())
                        {
                            if (l.unit.IsInGoodOrder() || l.unit.Is(typeof(Dummy))) //good order units, or dummies
                            {
                                if (!limitTo16Hexes || (limitTo16Hexes && u.hex.DistanceFrom(l.unit.hex) <= 16))
                                {
                                    if (!unitLosMustBeUnobstructed || (unitLosMustBeUnobstructed && !l.isLOSWithHindrance))
                                    {
                                        // Example: with concealed observer A and then unconcealed
                                        // observer B, A is recorded, then B reveals u. The list is
                                        // emptied and the loop stops, so RequestRevealEvent skips
                                        // u.
                                        if (l.unit.IsConcealed())
                                        {
                                            unitsInLosOfThis.Add(l.unit);
                                        }
                                        else
                                        {
                                            u.Unconceal();
                                            u.Refresh();
                                            unitsInLosOfThis.Clear();
                                            ww2t.game.vM.Log("Unit # " + u.id + " loses its concealment");
                                            break; //a single unit in LOS loses the concealment
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void RequestRevealEvent(List<Unit> units, string previousActor, string revealingActor)
    {
        foreach (KeyValuePair<Unit, List<Unit>> kvp in unitsInLOSOfConcealedEnemyUnits)
        {
            //the concealed unit needs to still be concealed and in the units list, and needs at least one unit in its units in LOS list
            if (kvp.Key.IsConcealed() && kvp.Value.Count > 0 && units.Contains(kvp.Key))
            {
                // The event carries the unit's location and its recorded observers and goes to the
                // front of the scenario's event queue.
                ww2t.scenario.QueueEventFirst(new WW2TRevealUnitEvent(WW2TEvent.BLOCKING, previousActor, revealingActor, kvp.Key.location, kvp.Key, kvp.Value));
            }
        }
    }

}
