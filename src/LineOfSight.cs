/*
 * Computes whether one map Location can see another and how much hindrance lies between them. Each
 * constructor fixes the two end points in world space and then runs TestLOS. TestLOS casts a 2D
 * line across the terrain layer, walks the hit Locations, stops at the first blocking obstacle and
 * sums hindrance modifiers. IsLOSBlocked decides from levels and hex distance whether a given
 * obstacle or hindrance height cuts the line. Results are left in public fields: hasLOS,
 * hindranceDRM, the obstacle and hindrance points, and the lists of Locations and Hexes crossed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equality and hash use only the unit, so two entries for the same unit with different hindrance
/// flags count as duplicates in a set or dictionary.
/// </summary>
public class LOSUnit
{
    public Unit unit;
    public bool isLOSWithHindrance;

    public LOSUnit(Unit unit_, bool isLOSWithHindrance_)
    {
        unit = unit_;
        isLOSWithHindrance = isLOSWithHindrance_;
    }

    override public int GetHashCode()
    {
        return unit.GetHashCode();
    }

    override public bool Equals(object obj)
    {
        return unit.Equals(((LOSUnit)obj).unit);
    }
}

public class LineOfSight
{
    public Location from;
    public Location to;
    public float hindranceDRM;
    public bool hasLOS;
    public float distance;
    /// <summary>
    /// Set only when the line is blocked: the hit point and Location of the blocking obstacle, or
    /// the origin when no line could be formed.
    /// </summary>
    public Location obstacleLocation;
    public Vector2 obstaclePoint;
    /// <summary>
    /// World point of the first hit at which the accumulated hindrance modifier became positive;
    /// hasHindrancePointBeenSet keeps later hits from moving it.
    /// </summary>
    public Vector2 hindrancePoint;

    public Vector2 fromWorldPos;
    public Vector2 toWorldPos;

    /// <summary>
    /// Both lists start with the origin. Every hit adds its Location, while a Hex is added only
    /// when it differs from the previous hit's hex.
    /// </summary>
    public List<Location> locationsCrossed;
    public List<Hex> hexesCrossed;

    private bool hasHindrancePointBeenSet;
    private bool doFireLaneHindranceRulesApply;

    private WW2T ww2t;

    //0.0.43
    // For Fire Lane residual firepower is from a Location to another Location, ignoring Inherent Terrain hindrance
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, bool isToHexExcluded = true, bool doFireLaneHindranceRulesApply_ = false)
    {
        ww2t = ww2t_;

        from = from_;
        to = to_;

        // When isToHexExcluded is true, obstacles in the target hex do not block. The fire-lane
        // flag is passed on to the smoke and inherent-terrain hindrance checks.
        doFireLaneHindranceRulesApply = doFireLaneHindranceRulesApply_;

        distance = from.hex.DistanceFrom(to.hex);

        fromWorldPos = from.hex.worldPos;
        toWorldPos = to.hex.worldPos;

        hindranceDRM = 0.0f;
        hasHindrancePointBeenSet = false;

        locationsCrossed = new List<Location>();
        hexesCrossed = new List<Hex>();

        TestLOS(isToHexExcluded);
    }

    // To ground hex, used to test if the bypassed hex side hex is valid
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, Vector2 toWorldPos_, bool isToHexExcluded = true)
    {
        ww2t = ww2t_;

        from = from_;
        to = to_;

        distance = from.hex.DistanceFrom(to.hex);

        fromWorldPos = from.hex.worldPos;
        // The end point is the given world position rather than the target hex centre; distance is
        // still counted between the two hexes.
        toWorldPos = toWorldPos_;

        hindranceDRM = 0.0f;
        hasHindrancePointBeenSet = false;

        locationsCrossed = new List<Location>();
        hexesCrossed = new List<Hex>();

        TestLOS(isToHexExcluded);
    }

    // With bypassed hex side
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, VertexDirection hexVertexAimedAt, List<int> bypassedHexSides)
    {
        ww2t = ww2t_;

        from = from_;
        to = to_;

        distance = from.hex.DistanceFrom(to.hex);

        fromWorldPos = from.hex.worldPos;
        toWorldPos = to.hex.GetWorldPositionOfVertex(hexVertexAimedAt);

        hindranceDRM = 0.0f;
        hasHindrancePointBeenSet = false;

        // The aimed vertex must be an end of some bypassed hex side. Otherwise TestLOS never runs
        // and the fallback below marks the line blocked at the origin.
        bool hasLOS = false;
        foreach (int hexSideNumber in bypassedHexSides)
        {
            foreach(VertexDirection vD in HexSide.GetVertexDirections(hexSideNumber))
            {
                if (hexVertexAimedAt == vD)
                {
                    hasLOS = true;
                    break;
                }
            }

            if (hasLOS)
            {
                locationsCrossed = new List<Location>();
                hexesCrossed = new List<Hex>();

                // Passing false lets obstacles in the target hex itself block the line.
                TestLOS(false);
                break;
            }
        }

        if (!hasLOS)
        {
            this.hasLOS = false;
            this.obstaclePoint = fromWorldPos;
        }
    }

    // For Ground Hex
    public LineOfSight(WW2T ww2t_, Location from_, Location to_, List<int> bypassedHexSides)
    {
        ww2t = ww2t_;

        from = from_;
        to = to_;

        distance = from.hex.DistanceFrom(to.hex);

        fromWorldPos = from.hex.worldPos;
        toWorldPos = to.hex.worldPos;

        hindranceDRM = 0.0f;
        hasHindrancePointBeenSet = false;

        bool hasLOS = false;
        // The centre-to-centre segment is tested against the edge of each bypassed side in turn.
        // The first side it crosses replaces the end point with the crossing point, so the line
        // ends on that hex edge.
        for(int i=0;(!hasLOS && i<bypassedHexSides.Count); i++)
        {
            int hexSideNumber = bypassedHexSides[i];
            List<VertexDirection> vertices = HexSide.GetVertexDirections(hexSideNumber);
            HexVertex v1 = to.hex.GetHexVertexByIndex((int)vertices[0]);
            HexVertex v2 = to.hex.GetHexVertexByIndex((int)vertices[1]);

            Vector2 newToWorldPos = Vector2.zero;
            hasLOS = LineIntersection.DoIntersect(fromWorldPos, toWorldPos, v1.worldPos, v2.worldPos, ref newToWorldPos);
            if (hasLOS)
            {
                toWorldPos = newToWorldPos;
                locationsCrossed = new List<Location>();
                hexesCrossed = new List<Hex>();

                TestLOS(false);
                break;
            }
        }

        if (!hasLOS)
        {
            this.hasLOS = false;
            this.obstaclePoint = fromWorldPos;
        }
    }

    private void TestLOS(bool isToHexExcluded)
    {
        hasLOS = true;

        locationsCrossed.Add(from);
        hexesCrossed.Add(from.hex);

        // A hex distance of zero gives sight only when from.IsADJACENT(to) holds, such as a
        // stairwell link or another Location on the same level.
        if(distance == 0)
        {
            if(!from.IsADJACENT(to))
            {
                hasLOS = false;
                obstaclePoint = fromWorldPos;
                obstacleLocation = from;
            }
        }
        else
        {
            Location fromHigher = from;
            Location toLower = to;

            // IsLOSBlocked measures from the higher end, so when the origin is lower the ends swap
            // and isReversed records it.
            int levelDifference = from.level - to.level;
            bool isSameLevel = false;
            bool isReversed = false;
            bool isFactoryBuilding = false;

            if (levelDifference == 0)
            {
                isSameLevel = true;
            }
            else if (levelDifference < 0)
            {
                fromHigher = to;
                toLower = from;
                isReversed = true;
            }

            // Two Locations in the same building see each other only on the same level. When that
            // shared building is a FactoryBuilding, isFactoryBuilding is passed to every obstacle
            // and hindrance check below.
            if(from.terrain.Is(typeof(Building)) && from.terrain == to.terrain)
            {
                if (!isSameLevel)
                {
                    hasLOS = false;
                    obstaclePoint = fromWorldPos;
                    obstacleLocation = from;
                }

                if (from.terrain.Is(typeof(FactoryBuilding)))
                {
                    isFactoryBuilding = true;
                }
            }

            if (hasLOS)
            {
                // Only colliders on the map terrain layer are hit, and each carries a
                // TerrainLinecastIdentifier naming its Location.
                RaycastHit2D[] raycasthits = Physics2D.LinecastAll(fromWorldPos, toWorldPos, 1 << Game.LAYER_MASK_MAP_TERRAIN);
                float lengthTraveled = 0.0f;
                Hex previousHex = null; // used to test only once the hindrance in an hex
                Location previousLocation = null;
                foreach (RaycastHit2D ray in raycasthits)
                {
                    // we get the Location
                    Location l = ray.transform.GetComponent<TerrainLinecastIdentifier>().location;
                    if (l != previousLocation)
                    {
                        locationsCrossed.Add(l);
                    }

                    lengthTraveled = from.hex.DistanceFrom(l.hex);

                    // For a reversed line, the hindrance length computed next is counted from the
                    // higher end. With distance 6 and a hit 2 hexes from the origin, it becomes 4.
                    bool isSameTerrainLevel = (l.level == from.level && l.level == to.level);

                    //we compute the length where we can measure the level of the obstacle at that positon (fromHigher or toLower)
                    // for Reversed LOS, the obstacle level needs to be test with the distance from change of suite
                    float lengthTraveledWithHindrance = isReversed ? distance - lengthTraveled : lengthTraveled;

                    // We get the obstacle
                    bool isObstacle = l.terrain.IsObstacle(ww2t, isFactoryBuilding, isSameTerrainLevel);

                    // We bypassed certain obstacle
                    if (isObstacle)
                    {
                        // The origin hex never blocks; the target hex blocks only when
                        // isToHexExcluded is false.
                        if (
                            (isToHexExcluded && l.hex != from.hex && l.hex != to.hex) || 
                            (!isToHexExcluded && l.hex != from.hex)
                            )
                        {
                            // Obstacle height is floored to a whole level, so 2.5 is tested as 2.
                            float obstacleLevel = Mathf.Floor(l.hex.GetObstacleHeight());

                            //Now test obstruction on the length left
                            if (IsLOSBlocked(fromHigher, toLower, lengthTraveled, isReversed, lengthTraveledWithHindrance, obstacleLevel))
                            {
                                // Breaking here leaves this hit's Location in locationsCrossed but
                                // its hex out of hexesCrossed, and no hindrance is added for it.
                                obstaclePoint = ray.point;
                                obstacleLocation = l;

                                hasLOS = false;
                                break;
                            }
                        }
                    }

                    // Hindrance
                    if (hasLOS)
                    {
                        // Other hindrance are either smoke or rubble, the height of rubble or smoke is the level of the location it is in
                        float otherHindranceDRM = 0.0f;

                        // only one hindrance for the same hex in the list

                        // A - Others
                        if (previousHex != l.hex && l.hex.HasOtherTerrainHindrance(isFactoryBuilding))
                        {
                            // Smoke is gathered from every Location of the hex, but only when this
                            // hit starts a new hex, so consecutive hits in one hex add it once.
                            // Smoke in the origin Location costs one extra.
                            foreach (Location location in l.hex.locations)
                            {
                                if (location.HasOtherHindrance(doFireLaneHindranceRulesApply))
                                {
                                    float otherHindranceLevel = location.GetOtherTerrainHindranceLevel();

                                    if (IsLOSBlocked(fromHigher, toLower, lengthTraveled, isReversed, lengthTraveledWithHindrance, otherHindranceLevel))
                                    {
                                        otherHindranceDRM += location.GetOtherTerrainHindranceStrength((location == from));
                                    }
                                }
                            }
                        }

                        // B - INHERENT TERRAIN
                        float inherentHindranceDRM = 0.0f;
                        // Inherent hindrance takes its level from the hit Location but its
                        // strength from the hex, which is told whether the Location is an end of
                        // the line.
                        if (l.IsInherentTerrainHindrance(isFactoryBuilding, doFireLaneHindranceRulesApply))
                        {
                            float inherentHindranceLevel = l.GetInherentTerrainHindranceLevel(isFactoryBuilding);

                            if (IsLOSBlocked(fromHigher, toLower, lengthTraveled, isReversed, lengthTraveledWithHindrance, inherentHindranceLevel))
                            {
                                inherentHindranceDRM = l.hex.GetInherentTerrainHindranceStrength(isFactoryBuilding, l == from, l == to);
                            }
                        }

                        hindranceDRM += inherentHindranceDRM + otherHindranceDRM;

                        // set a point for the hindrance line
                        if (!hasHindrancePointBeenSet)
                        {
                            if (hindranceDRM > 0.0f)
                            {
                                hindrancePoint = ray.point;
                                hasHindrancePointBeenSet = true;
                            }
                        }
                    }

                    // Updated after the hindrance step, so the smoke check above compares against
                    // the hex of the previous hit.
                    if (l.hex != previousHex)
                    {
                        previousHex = l.hex;
                        hexesCrossed.Add(l.hex);
                    }
                }
            }
        }
    }

    // Check if an obstacleLevel is visible to LOS
    private bool IsLOSBlocked(Location fromHigher, Location toLower, float losLength, bool isReversed, float higherToLowerLOSLength, float obstacleLevel)
    {
        bool isBlocked = false;

        float fromHigherToObstacleHeight = fromHigher.level - obstacleLevel;
        float toLowerToObstacleHeight = toLower.level - obstacleLevel;

        // Both ends at or above the obstacle level see over it. Otherwise the obstacle blocks when
        // both ends are below it, or when it lies within tX hexes of the lower end.
        if (fromHigherToObstacleHeight >= 0 && toLowerToObstacleHeight >= 0)
        {

        }
        else if (fromHigherToObstacleHeight == -0.1f && toLowerToObstacleHeight == -0.1f)
        {
            isBlocked = true;

        }
        else
        {
            // tX is at least 1. Example: obstacle level 1, ends at levels 2 and 0, obstacle 6
            // hexes from the higher end gives 2 + 1 − 2 − 0 + 1 = 2.
            float tX = Mathf.Max((2.0f * obstacleLevel) + (Mathf.Floor(higherToLowerLOSLength / 5.0f)) - fromHigher.level - toLower.level + 1.0f, 1.0f);

            // losLength counts from the origin, which is the lower end when reversed, so both
            // forms ask whether the obstacle is within tX hexes of the lower end. In the example,
            // with distance 10 and no reversal, 6 + 2 < 10 does not block; at 8 hexes it would.
            bool testBlockX = isReversed ? tX >= losLength : losLength + tX >= distance;

            if ((fromHigherToObstacleHeight < 0 && toLowerToObstacleHeight < 0) || testBlockX)
            {
                isBlocked = true;
            }


        }
        return isBlocked;
    }
}
