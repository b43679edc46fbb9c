/*
 * Defines the terrain kinds a location can hold and the hindrance and obstacle tests they share.
 * Each subclass constructor sets id from the ID constants. The hindrance and obstacle answers come
 * from the terrain chart of the WW2T instance passed in. Road, Wood and Grain add a direction list
 * that GetDirections returns as is.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer can read or write a subclass through a Terrain2D reference only when that subclass
/// is listed here.
/// </summary>
[XmlInclude(typeof(Offboard))]
[XmlInclude(typeof(OpenGround))]
[XmlInclude(typeof(Road))]
[XmlInclude(typeof(Wood))]
[XmlInclude(typeof(Grain))]
[XmlInclude(typeof(Orchard))]
[XmlInclude(typeof(StoneBuilding))]
[XmlInclude(typeof(WoodBuilding))]
[XmlInclude(typeof(FactoryBuilding))]
public abstract class Terrain2D : AbstractFact {

    public static int ID_OFFBOARD = 0;
    public static int ID_OPEN_GROUND = 1;
    public static int ID_ROAD = 2;
    public static int ID_WOOD = 3;
    public static int ID_GRAIN = 4;
    public static int ID_ORCHARD = 5;
    public static int ID_STONE_BUILDING = 6;
    public static int ID_FACTORY_BUILDING = 7;
    public static int ID_WOOD_BUILDING = 8;

    public int id;
    public int terrainID;

    public virtual void AddLocation(Location l) {
    }

    public virtual bool IsHindrance(WW2T ww2t_, bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply) {
        // While fire-lane hindrance rules apply, this base version reports no hindrance; otherwise
        // the chart decides.
        return !doFireLaneHindranceRulesApply && ww2t_.terrainChart.IsHindrance(this);
    }

    public virtual bool IsObstacle(WW2T ww2t_, bool isFactoryBuilding, bool isSameTerrainLevel) {
        // An obstacle needs both conditions: no chart hindrance and an obstacle height above 0, so
        // terrain with height 0 never blocks.
        return !ww2t_.terrainChart.IsHindrance(this) && ww2t_.terrainChart.GetObstacleHeight(this) > 0;
    }
}

public class Offboard : Terrain2D {

    public Offboard() {
        id = ID_OFFBOARD;
    }
}

public class OpenGround : Terrain2D {

    public OpenGround() {
        id = ID_OPEN_GROUND;
    }
}

public class Orchard : Terrain2D {

    public Orchard() {
        id = ID_ORCHARD;
    }
}

public class Road : Terrain2D {

    public List<Direction> directions;

    public Road() {
        id = ID_ROAD;
    }

    public List<Direction> GetDirections() {
        return directions;
    }
}

public class Wood : Terrain2D {

    public List<Direction> directions;

    public Wood() {
        id = ID_WOOD;
    }

    public List<Direction> GetDirections() {
        return directions;
    }
}

public class Grain : Terrain2D {

    public List<Direction> directions;

    public Grain() {
        id = ID_GRAIN;
    }

    public List<Direction> GetDirections() {
        return directions;
    }
}
