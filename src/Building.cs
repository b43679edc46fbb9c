/*
 * Building terrain that gathers its locations and answers questions about the whole building:
 * which neighbouring hexes share it, whether a location has a stairwell inside it, and whether any
 * of its locations holds an enemy. It can also set control on every location. The stone and wood
 * subclasses only set their terrain id. The factory subclass also changes the hindrance and
 * obstacle tests.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public abstract class Building : Terrain2D {

    /// <summary>
    /// Not serialized; it is filled only through AddLocation, so it stays empty until locations are
    /// attached after loading.
    /// </summary>
    [XmlIgnore]
    public List<Location> locations = new List<Location>();

    public override void AddLocation(Location l) {
        locations.Add(l);
    }

    /// <summary>
    /// For each of the six directions, keeps the direction if the neighbouring hex exists and has
    /// this same building as its terrain. Off-map neighbours come back null and are skipped.
    /// </summary>
    public List<Direction> GetDirections(Hex hex, WW2T ww2t_) {
        List<Direction> directions = new List<Direction>();
        foreach (Direction d in Map.ALL_DIRECTIONS) {
            Hex other = ww2t_.map.GetHexInDirectionOfHex(hex, d);
            if (other != null && other.GetTerrain() == this) {
                directions.Add(d);
            }
        }
        return directions;
    }

    /// <summary>
    /// A stairwell counts only if the location above is part of this same building; a stairwell
    /// into another terrain returns false.
    /// </summary>
    public bool HasStairwellUp(Location l) {
        Location up = l.GetStairwellUpLocation();
        return up != null && up.terrain == this;
    }

    public bool HasStairwellDown(Location l) {
        Location down = l.GetStairwellDownLocation();
        return down != null && down.terrain == this;
    }

    /// <summary>
    /// Stops at the first location holding an enemy unit; returns false when the building has no
    /// locations.
    /// </summary>
    public bool ContainsEnemyUnit(string enemySide) {
        bool contains = false;
        foreach (Location l in locations) {
            if (l.ContainsEnemyUnit(enemySide)) {
                contains = true;
                break;
            }
        }
        return contains;
    }

    public void SetControl(string side) {
        foreach (Location l in locations) {
            l.SetControl(side, false);
        }
    }
}

public class StoneBuilding : Building {

    public StoneBuilding() {
        id = ID_STONE_BUILDING;
    }
}

public class WoodBuilding : Building {

    public WoodBuilding() {
        id = ID_WOOD_BUILDING;
    }
}

public class FactoryBuilding : Building {

    public FactoryBuilding() {
        id = ID_FACTORY_BUILDING;
    }

    /// <summary>
    /// Never a hindrance while fire-lane rules apply. Otherwise it is a hindrance when factory
    /// rules apply or when the terrain chart lists it. Example: both flags false, so the terrain
    /// chart decides.
    /// </summary>
    public override bool IsHindrance(WW2T ww2t_, bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply) {
        return !doFireLaneHindranceRulesApply && (doFactoryBuildingRulesApply || ww2t_.terrainChart.IsHindrance(this));
    }

    /// <summary>
    /// Not an obstacle when both flags are true (factory and same level). In every other case the
    /// base terrain test decides.
    /// </summary>
    public override bool IsObstacle(WW2T ww2t_, bool isFactoryBuilding, bool isSameTerrainLevel) {
        return !(isFactoryBuilding && isSameTerrainLevel) && base.IsObstacle(ww2t_, isFactoryBuilding, isSameTerrainLevel);
    }
}
