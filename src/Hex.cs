/*
 * Models one map hex: its stacked locations, its sides and vertices, and the counters on it, and
 * answers terrain, distance, hindrance and control queries from them. A new hex is built by the
 * parameterized constructor with a single center location. A hex loaded from XML goes through the
 * parameterless constructor and then IsInitialized, which rebuilds the XmlIgnore fields and lookup
 * dictionaries from the serialized locations and hexSides lists. Locations are held in the
 * locations list and in two indexes, one by type then level and one by ID, and the add, remove and
 * retype paths update them together. After each location change the obstacle height is
 * recalculated, side terrain is reassigned from the center terrain, and the view manager is asked
 * to redraw the hex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Hex : AbstractFact {

    public int id;
    public int x;
    public int y;
    /// <summary>
    /// Hex center in map units; IsInitialized multiplies it by Map.SCALE to get worldPos.
    /// </summary>
    public float xCenter;
    public float yCenter;
    /// <summary>
    /// Serialized list of locations; the two location dictionaries are derived from it and rebuilt
    /// in IsInitialized.
    /// </summary>
    public List<Location> locations;
    public List<HexSide> hexSides;

    [XmlIgnore]
    public bool isTarget;
    [XmlIgnore]
    public Vector2 worldPos;
    [XmlIgnore]
    public HexCubeCoord cubeCoord;
    [XmlIgnore]
    public float baseLevel;
    [XmlIgnore]
    public List<HexVertex> hexVertices;

    /// <summary>
    /// Side lookup by direction; the private RefreshHexSides and GetHexSideTowardsAdjacentHex index
    /// it directly, so it must hold every direction they pass.
    /// </summary>
    private Dictionary<Direction, HexSide> hexSidesByDirection;
    /// <summary>
    /// Counters on this hex in placement order, which GetCounterSorting turns into draw order;
    /// created in IsInitialized.
    /// </summary>
    private List<Counter> counters;
    /// <summary>
    /// Locations grouped by type, then by level. The SortedDictionary keeps levels ascending, so
    /// its first value is the lowest level, and Add throws on a duplicate key, so each (type,
    /// level) pair holds one location.
    /// </summary>
    private Dictionary<string, SortedDictionary<int, Location>> locationsByType;
    private Dictionary<int, Location> locationsByID;
    private Map map;
    /// <summary>
    /// Cached maximum obstacle height over all locations, refreshed whenever locations change.
    /// </summary>
    private float obstacleHeight;

    public static float TURN_0 = 0f;
    public static float TURN_60 = 60f;
    public static float TURN_120 = 120f;
    public static float TURN_180 = 180f;
    public static float TURN_240 = 240f;
    public static float TURN_300 = 300f;

    public Hex() {
    }

    /// <summary>
    /// Registers the terrain with the map and creates one side per entry of Map.ALL_DIRECTIONS, all
    /// carrying the given terrain, before adding the center location. The dictionaries and side
    /// lists are created first because AddLocation indexes the new location and then refreshes the
    /// sides.
    /// </summary>
    public Hex(int id_, int x_, int y_, int level_, float height_, float xCenter_, float yCenter_, WW2T ww2t_, Terrain2D terrain_) {
        ww2t = ww2t_;
        vM = ww2t.game.vM;
        id = id_;
        x = x_;
        y = y_;
        cubeCoord = new HexCubeCoord(x, y);
        xCenter = xCenter_;
        yCenter = yCenter_;
        locations = new List<Location>();
        locationsByType = new Dictionary<string, SortedDictionary<int, Location>>();
        locationsByID = new Dictionary<int, Location>();
        ww2t.map.RegisterTerrain(this, terrain_);
        hexSides = new List<HexSide>();
        hexSidesByDirection = new Dictionary<Direction, HexSide>();
        foreach (Direction direction in Map.ALL_DIRECTIONS) {
            HexSide hexSide = new HexSide(this, direction, terrain_);
            hexSides.Add(hexSide);
            hexSidesByDirection.Add(direction, hexSide);
        }
        AddLocation(Location.TYPE_CENTER, level_, height_, terrain_);
    }

    /// <summary>
    /// Rebuilds runtime state after XML deserialization, where only public fields without XmlIgnore
    /// are filled. Each location is re-indexed, linked back to this hex and added to ww2t. Each
    /// side is indexed by direction and gets its terrain object resolved from terrainID through
    /// map.terrainByID, which is why map is assigned before the side loop.
    /// </summary>
    public override void IsInitialized() {
        base.IsInitialized();
        locationsByType = new Dictionary<string, SortedDictionary<int, Location>>();
        locationsByID = new Dictionary<int, Location>();
        foreach (Location l in locations) {
            AddLocationType(l);
            locationsByID.Add(l.id, l);
            l.hex = this;
            ww2t.Add(l);
        }
        map = ww2t.map;
        worldPos = new Vector2(xCenter * Map.SCALE, yCenter * Map.SCALE);
        counters = new List<Counter>();
        cubeCoord = new HexCubeCoord(x, y);
        hexSidesByDirection = new Dictionary<Direction, HexSide>();
        foreach (HexSide hs in hexSides) {
            hexSidesByDirection.Add(hs.direction, hs);
            // Logs the terrain ID with the hex's x,y before the indexer below runs; that indexer
            // throws KeyNotFoundException for an ID the map does not know.
            if (!map.terrainByID.ContainsKey(hs.terrainID)) {
                Debug.Log(hs.terrainID + " " + x + "," + y);
            }
            hs.terrain = map.terrainByID[hs.terrainID];
            hs.hex = this;
        }
        hexVertices = new List<HexVertex>();
        AddVertices();
        // Runs last because it reads every location loaded above.
        RecalculateObstacleHeight();
    }

    /// <summary>
    /// Files l under its current type and level, creating the level map the first time a type
    /// appears. Throws ArgumentException if that type already has a location at that level, so a
    /// retype must remove the location from the index, change its type, and then re-add it.
    /// </summary>
    private void AddLocationType(Location l) {
        SortedDictionary<int, Location> byLevel;
        if (locationsByType.ContainsKey(l.type)) {
            byLevel = locationsByType[l.type];
        } else {
            byLevel = new SortedDictionary<int, Location>();
            locationsByType.Add(l.type, byLevel);
        }
        byLevel.Add(l.level, l);
    }

    /// <summary>
    /// Drops l's level entry and removes the type key once no level is left, so
    /// ContainsLocation(type) stays true only for types that still have a location. Must be called
    /// while l.type still holds the type it is indexed under.
    /// </summary>
    private void RemoveLocationType(Location l) {
        locationsByType[l.type].Remove(l.level);
        if (locationsByType[l.type].Count == 0) {
            locationsByType.Remove(l.type);
        }
    }

    /// <summary>
    /// Iterates a snapshot array, so the loop is unaffected if removal changes the locations list.
    /// </summary>
    public override void Remove() {
        foreach (Location l in locations.ToArray()) {
            ww2t.Remove(l);
        }
    }

    public void Deselect(string actor) {
        vM.Display("DeselectSourceHex", new object[] { this, actor });
    }

    public void Select(string actor) {
        vM.Display("SelectSourceHex", new object[] { this, actor });
    }

    private void AddVertices() {
        foreach (VertexDirection vd in Map.VERTEX_DIRECTIONS) {
            hexVertices.Add(new HexVertex(this, vd));
        }
    }

    /// <summary>
    /// Sort offset from the counter's position in counters, spaced by 5. The third counter (index
    /// 2) gets 10, and a counter not on this hex gets IndexOf's -1, so -5.
    /// </summary>
    public int GetCounterSorting(Counter c) {
        return counters.IndexOf(c) * 5;
    }

    public void SetCubeCoord() {
        cubeCoord = new HexCubeCoord(x, y);
    }

    /// <summary>
    /// Looks the other hex up through map, so it needs map to have been set by IsInitialized; the
    /// Hex overload skips that lookup.
    /// </summary>
    public float DistanceFrom(int x, int y) {
        HexCubeCoord other = map.GetHex(x, y).cubeCoord;
        return HexCubeCoord.DISTANCE(cubeCoord, other);
    }

    public float DistanceFrom(Hex otherHex) {
        return HexCubeCoord.DISTANCE(cubeCoord, otherHex.cubeCoord);
    }

    /// <summary>
    /// True only at a cube distance of exactly 1; a hex compared with itself is at distance 0 and
    /// is not adjacent.
    /// </summary>
    public bool IsAdjacent(Hex h) {
        bool adjacent = false;
        if (DistanceFrom(h.x, h.y) == 1f) {
            adjacent = true;
        }
        return adjacent;
    }

    /// <summary>
    /// Offsets worldPos by the table entry for the vertex, scaled by Map.SCALE in the same way as
    /// worldPos itself.
    /// </summary>
    public Vector2 GetWorldPositionOfVertex(VertexDirection vertexDirection) {
        return HexVertex.VERTEX_WORLD_POSITIONS[(int)vertexDirection] * Map.SCALE + worldPos;
    }

    /// <summary>
    /// Returns null instead of throwing for a direction with no side.
    /// </summary>
    public HexSide GetHexSideByDirection(Direction d) {
        HexSide hs = null;
        if (hexSidesByDirection.ContainsKey(d)) {
            hs = hexSidesByDirection[d];
        }
        return hs;
    }

    /// <summary>
    /// Returns null for an index outside 0..Count-1.
    /// </summary>
    public HexVertex GetHexVertexByIndex(int ix) {
        HexVertex vertex = null;
        if (ix >= 0 && ix <= hexVertices.Count - 1) {
            vertex = hexVertices[ix];
        }
        return vertex;
    }

    /// <summary>
    /// Side d runs from vertex d to vertex d+1, matching HexSide.GetVertexDirections. A direction
    /// of 1 picks the second vertex and any other value the first. Index 6 wraps to 0, so side 5
    /// with direction 1 gives vertex 0.
    /// </summary>
    public HexVertex GetHexVertexOfHexSideInDirection(Direction hSDirection, int direction) {
        int index = (int)hSDirection;
        if (direction == 1) {
            index++;
        }
        if (index < 0) {
            index = 5;
        } else if (index > 5) {
            index = 0;
        }
        return GetHexVertexByIndex(index);
    }

    public List<HexVertex> GetHexVertices() {
        return hexVertices;
    }

    /// <summary>
    /// Derives the side from the cube difference between the two hexes, looked up in
    /// HexCubeCoord.DIRECTIONS; this works because HexCubeCoord overrides Equals and GetHashCode. A
    /// difference of (1, 0, -1) maps to NorthEast. A non-adjacent hex gives a difference that is
    /// not in the table, and the indexer throws KeyNotFoundException.
    /// </summary>
    public HexSide GetHexSideTowardsAdjacentHex(Hex adjacentHex) {
        HexCubeCoord diff = HexCubeCoord.SUBTRACT(adjacentHex.cubeCoord, cubeCoord);
        Direction direction = HexCubeCoord.DIRECTIONS[diff];
        return hexSidesByDirection[direction];
    }

    /// <summary>
    /// Reads the lowest-level location of that type; a type the hex lacks yields a null location,
    /// so reading its terrain throws NullReferenceException.
    /// </summary>
    public Terrain2D GetTerrain(string locationType) {
        return GetLocationByType(locationType).terrain;
    }

    public Terrain2D GetTerrain() {
        return GetLocationByType(Location.TYPE_CENTER).terrain;
    }

    public bool ContainsLocation(string locationType) {
        return locationsByType.ContainsKey(locationType);
    }

    public bool ContainsLocation(int locationID) {
        return locationsByID.ContainsKey(locationID);
    }

    public Location GetLocation() {
        return GetLocation(Location.TYPE_CENTER);
    }

    public Location GetLocation(string locationType) {
        return GetLocationByType(locationType);
    }

    /// <summary>
    /// Returns the first value of the level map, which is the lowest level because SortedDictionary
    /// enumerates keys in ascending order. With center locations at levels 0 and 1 it returns the
    /// level-0 one; an absent type gives null.
    /// </summary>
    private Location GetLocationByType(string locationType) {
        Location l = null;
        if (locationsByType.ContainsKey(locationType) && locationsByType[locationType].Count > 0) {
            foreach (Location first in locationsByType[locationType].Values) { l = first; break; }
        }
        return l;
    }

    public Location GetLocationByTypeAndLevel(string locationType, int level) {
        Location l = null;
        if (locationsByType.ContainsKey(locationType) && locationsByType[locationType].ContainsKey(level)) {
            l = locationsByType[locationType][level];
        }
        return l;
    }

    /// <summary>
    /// A missing ID makes the indexer throw KeyNotFoundException, which is caught and passed to
    /// Game.DefNull, so null is returned.
    /// </summary>
    public Location GetLocation(int locationID) {
        Location l = null;
        try {
            l = locationsByID[locationID];
        } catch (Exception e) {
            Game.DefNull(e);
        }
        return l;
    }

    /// <summary>
    /// When an external location exists, the hex counts as open only if the external terrain is
    /// OpenGround and the center is a Road. Otherwise only an OpenGround center counts.
    /// </summary>
    public bool IsOpenGroundForMovement() {
        bool open = false;
        if (ContainsLocation(Location.TYPE_EXTERNAL)) {
            if (GetTerrain(Location.TYPE_EXTERNAL).Is(typeof(OpenGround)) && GetTerrain(Location.TYPE_CENTER).Is(typeof(Road))) {
                open = true;
            }
        } else if (GetTerrain(Location.TYPE_CENTER).Is(typeof(OpenGround))) {
            open = true;
        }
        return open;
    }

    /// <summary>
    /// These Is* checks all test the terrain of the lowest-level center location.
    /// </summary>
    public bool IsBuilding() {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Building));
    }

    public bool IsWood() {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Wood));
    }

    public bool IsOrchard() {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Orchard));
    }

    public bool IsGrain() {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Grain));
    }

    public bool IsOffboard() {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Offboard));
    }

    public bool IsRoad() {
        return GetLocation(Location.TYPE_CENTER).terrain.Is(typeof(Road));
    }

    /// <summary>
    /// Adding a center at a level where a center already exists pushes the layers outward. The
    /// current lowest external location, if any, becomes base, the lowest center becomes external,
    /// and the new location takes the center slot. For example, adding a Road center at level 0 to
    /// a Wood hex leaves Wood as external and Road as center. Each retype removes the location from
    /// the type index before changing its type and re-adds it after.
    /// </summary>
    public void AddLocation(string type, int level, float height, Terrain2D terrain_) {
        if (ContainsLocation(type) && GetLocationByTypeAndLevel(type, level) != null && type == Location.TYPE_CENTER) {
            if (ContainsLocation(Location.TYPE_EXTERNAL)) {
                Location external = GetLocationByType(Location.TYPE_EXTERNAL);
                RemoveLocationType(external);
                external.type = Location.TYPE_BASE;
                AddLocationType(external);
            }
            Location center = GetLocationByType(Location.TYPE_CENTER);
            RemoveLocationType(center);
            center.type = Location.TYPE_EXTERNAL;
            AddLocationType(center);
        }
        // The new location is fully indexed before the refresh calls below, because
        // RefreshHexSides reads it as the center terrain.
        Location l = new Location(ww2t.map.GetNextLocationID(), type, level, height, terrain_);
        ww2t.map.RegisterLocation(this, l);
        l.hex = this;
        locations.Add(l);
        AddLocationType(l);
        locationsByID.Add(l.id, l);
        ww2t.Add(l);
        RecalculateObstacleHeight();
        RefreshHexSides();
        Refresh();
    }

    /// <summary>
    /// Removing the center while an external location exists undoes AddLocation's shift: the
    /// external becomes center and a base location, if any, becomes external. An external location
    /// is simply removed. Any other request, such as a base location or a center with no external
    /// beneath it, only logs. The recalculation and refresh calls still run in every case.
    /// </summary>
    public void RemoveLocation(Location l) {
        if (l.type == Location.TYPE_CENTER && ContainsLocation(Location.TYPE_EXTERNAL)) {
            locations.Remove(l);
            RemoveLocationType(l);
            locationsByID.Remove(l.id);
            Location external = GetLocationByType(Location.TYPE_EXTERNAL);
            RemoveLocationType(external);
            external.type = Location.TYPE_CENTER;
            AddLocationType(external);
            if (ContainsLocation(Location.TYPE_BASE)) {
                Location baseLocation = GetLocationByType(Location.TYPE_BASE);
                RemoveLocationType(baseLocation);
                baseLocation.type = Location.TYPE_EXTERNAL;
                AddLocationType(baseLocation);
            }
        } else if (l.type == Location.TYPE_EXTERNAL && ContainsLocation(Location.TYPE_EXTERNAL)) {
            locations.Remove(l);
            RemoveLocationType(l);
            locationsByID.Remove(l.id);
        } else {
            vM.Log("Cannot remove Center location if there is no external location");
        }
        RecalculateObstacleHeight();
        RefreshHexSides();
        Refresh();
    }

    /// <summary>
    /// Reassigns side terrain from the center terrain. OpenGround and Offboard centers paint all
    /// sides. An Orchard center paints all sides with the external location's terrain, which must
    /// exist and be OpenGround for the cast to succeed. Wood, Grain, Building and Road update only
    /// the directions their terrain reports, and the other sides keep their previous terrain.
    /// </summary>
    public void RefreshHexSides() {
        if (GetTerrain().Is(typeof(OpenGround))) {
            OpenGround openGround = (OpenGround)GetTerrain();
            foreach (HexSide hs in hexSides) {
                hs.terrain = openGround;
                hs.terrainID = openGround.terrainID;
            }
        } else if (GetTerrain().Is(typeof(Offboard))) {
            Offboard offboard = (Offboard)GetTerrain();
            foreach (HexSide hs in hexSides) {
                hs.terrain = offboard;
                hs.terrainID = offboard.terrainID;
            }
        } else if (IsOrchard()) {
            OpenGround external = (OpenGround)GetTerrain(Location.TYPE_EXTERNAL);
            foreach (HexSide hs in hexSides) {
                hs.terrain = external;
                hs.terrainID = external.terrainID;
            }
        } else if (IsRoad()) {
            // With woods beneath the road, the wood directions are written first, so the road
            // directions written next win wherever both claim a side.
            if (ContainsLocation(Location.TYPE_EXTERNAL) && GetLocation(Location.TYPE_EXTERNAL).terrain.Is(typeof(Wood))) {
                Wood wood = (Wood)GetTerrain(Location.TYPE_EXTERNAL);
                List<Direction> woodDirections = wood.GetDirections();
                RefreshHexSides(woodDirections, wood);
            }
            Road road = (Road)GetTerrain();
            List<Direction> roadDirections = road.GetDirections();
            RefreshHexSides(roadDirections, road);
        } else if (IsWood()) {
            Wood wood = (Wood)GetTerrain();
            List<Direction> directions = wood.GetDirections();
            RefreshHexSides(directions, wood);
        } else if (IsGrain()) {
            Grain grain = (Grain)GetTerrain();
            List<Direction> directions = grain.GetDirections();
            RefreshHexSides(directions, grain);
        } else if (IsBuilding()) {
            Building building = (Building)GetTerrain();
            List<Direction> directions = building.GetDirections(this, ww2t);
            RefreshHexSides(directions, building);
        }
    }

    /// <summary>
    /// Writes both the terrain object and its ID, so the serialized terrainID matches. Every
    /// direction must be a key of hexSidesByDirection, or the indexer throws.
    /// </summary>
    private void RefreshHexSides(List<Direction> directions, Terrain2D t) {
        foreach (Direction d in directions) {
            HexSide hs = hexSidesByDirection[d];
            hs.terrain = t;
            hs.terrainID = t.terrainID;
        }
    }

    /// <summary>
    /// Also registers the counter with its location's stacking limit, so c.location must be set
    /// before this call.
    /// </summary>
    public void AddCounter(Counter c) {
        counters.Add(c);
        c.location.stackingLimit.AddCounter(c);
    }

    /// <summary>
    /// The Contains check keeps a counter that is not on this hex from being removed from a
    /// stacking limit.
    /// </summary>
    public void RemoveCounter(Counter c) {
        if (counters.Contains(c)) {
            counters.Remove(c);
            c.location.stackingLimit.RemoveCounter(c);
        }
    }

    public List<Counter> GetCounters() {
        return counters;
    }

    /// <summary>
    /// Matches on the counter's locationID field, whereas the (locationID, owner) overload compares
    /// c.location.id.
    /// </summary>
    public List<PlayerCounter> GetPlayerCounters(int locationID) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter)) && c.locationID == locationID) {
                result.Add((PlayerCounter)c);
            }
        }
        return result;
    }

    /// <summary>
    /// Compares Location references, not IDs.
    /// </summary>
    public List<PlayerCounter> GetPlayerCounters(Location location) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter)) && c.location == location) {
                result.Add((PlayerCounter)c);
            }
        }
        return result;
    }

    public List<PlayerCounter> GetPlayerCounters(int locationID, string owner) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter))) {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner && c.location.id == locationID) {
                    result.Add(pc);
                }
            }
        }
        return result;
    }

    public List<PlayerCounter> GetPlayerCounters(string owner) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter))) {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner) {
                    result.Add(pc);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps only Units and Snipers, cast to PlayerCounter, and filters them by owner.
    /// </summary>
    public List<PlayerCounter> GetUnitsOrSnipers(string owner) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit)) || c.Is(typeof(Sniper))) {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner) {
                    result.Add(pc);
                }
            }
        }
        return result;
    }

    public List<PlayerCounter> GetUnitsOrSnipers(string owner, Location l) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit)) || c.Is(typeof(Sniper))) {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner && pc.location == l) {
                    result.Add(pc);
                }
            }
        }
        return result;
    }

    public List<PlayerCounter> GetUnitsOrSnipers() {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit)) || c.Is(typeof(Sniper))) {
                PlayerCounter pc = (PlayerCounter)c;
                result.Add(pc);
            }
        }
        return result;
    }

    /// <summary>
    /// Matches any location of the given type, at any level.
    /// </summary>
    public List<PlayerCounter> GetPlayerCounters(string locationType, string owner) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter))) {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner && c.location.type == locationType) {
                    result.Add(pc);
                }
            }
        }
        return result;
    }

    public List<PlayerCounter> GetPlayerCounters() {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter))) {
                result.Add((PlayerCounter)c);
            }
        }
        return result;
    }

    /// <summary>
    /// All of the owner's player counters except Snipers.
    /// </summary>
    public List<PlayerCounter> GetPlayerCountersWithoutSniperOfOwner(string owner) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(PlayerCounter)) && !c.Is(typeof(Sniper))) {
                PlayerCounter pc = (PlayerCounter)c;
                if (pc.owner == owner) {
                    result.Add(pc);
                }
            }
        }
        return result;
    }

    public List<Unit> GetUnits(string owner, Location l) {
        List<Unit> result = new List<Unit>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit))) {
                Unit unit = (Unit)c;
                if (unit.owner == owner && unit.location == l) {
                    result.Add(unit);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same filter as GetUnits(owner, l), but the result list is typed as PlayerCounter.
    /// </summary>
    public List<PlayerCounter> GetUnitsAsPlayerCounters(string owner, Location l) {
        List<PlayerCounter> result = new List<PlayerCounter>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit))) {
                Unit unit = (Unit)c;
                if (unit.owner == owner && unit.location == l) {
                    result.Add(unit);
                }
            }
        }
        return result;
    }

    public List<Unit> GetUnits(string locationType, int level, string owner) {
        List<Unit> result = new List<Unit>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit))) {
                Unit unit = (Unit)c;
                if (unit.owner == owner && unit.location.type == locationType && unit.location.level == level) {
                    result.Add(unit);
                }
            }
        }
        return result;
    }

    public List<Unit> GetUnits() {
        List<Unit> result = new List<Unit>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit))) {
                Unit unit = (Unit)c;
                result.Add(unit);
            }
        }
        return result;
    }

    public List<Unit> GetUnits(string locationType, int level) {
        List<Unit> result = new List<Unit>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit))) {
                Unit unit = (Unit)c;
                if (unit.location.type == locationType && unit.location.level == level) {
                    result.Add(unit);
                }
            }
        }
        return result;
    }

    public List<Unit> GetUnits(string owner) {
        List<Unit> result = new List<Unit>();
        foreach (Counter c in counters) {
            if (c.Is(typeof(Unit))) {
                Unit unit = (Unit)c;
                if (unit.owner == owner) {
                    result.Add(unit);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Obstacle height is the maximum over all locations, starting from 0 so it is never negative;
    /// obstacle heights of 0 and 2.5 give 2.5. baseLevel is folded into the same loop with Min.
    /// </summary>
    private void RecalculateObstacleHeight() {
        obstacleHeight = 0f;
        foreach (Location l in locations) {
            obstacleHeight = Mathf.Max(l.GetObstacleHeight(), obstacleHeight);
            baseLevel = Mathf.Min(baseLevel, l.level);
        }
    }

    public float GetObstacleHeight() {
        return obstacleHeight;
    }

    /// <summary>
    /// True if the center location has inherent terrain hindrance; otherwise scans every location
    /// for other hindrance and stops at the first hit.
    /// </summary>
    public bool HasHindrance(bool doFactoryBuildingRulesApply) {
        bool hindrance = GetLocation().IsInherentTerrainHindrance(doFactoryBuildingRulesApply, false);
        if (!hindrance) {
            foreach (Location l in locations) {
                if (l.HasOtherHindrance(false)) {
                    hindrance = true;
                    break;
                }
            }
        }
        return hindrance;
    }

    public bool HasInherentTerrainHindrance(bool doFactoryBuildingRulesApply) {
        return GetLocation().IsInherentTerrainHindrance(doFactoryBuildingRulesApply, false);
    }

    /// <summary>
    /// Scans all locations and stops at the first one reporting other hindrance.
    /// </summary>
    public bool HasOtherTerrainHindrance(bool doFactoryBuildingRulesApply) {
        bool hindrance = false;
        foreach (Location l in locations) {
            if (l.HasOtherHindrance(false)) {
                hindrance = true;
                break;
            }
        }
        return hindrance;
    }

    /// <summary>
    /// Delegates to the lowest-level center location.
    /// </summary>
    public float GetInherentTerrainHindranceLevel(bool doFactoryBuildingRulesApply) {
        return GetLocation().GetInherentTerrainHindranceLevel(doFactoryBuildingRulesApply);
    }

    public float GetInherentTerrainHindranceStrength(bool doFactoryBuildingRulesApply, bool isOriginLocation, bool isTargetLocation) {
        return GetLocation().GetInherentTerrainHindranceStrength(doFactoryBuildingRulesApply, isOriginLocation, isTargetLocation);
    }

    /// <summary>
    /// Asks the view manager, by message name, to redraw this hex.
    /// </summary>
    public void Refresh() {
        vM.Display("RefreshHex", new object[] { this });
    }

    public void RefreshRoutTarget() {
        vM.Display("RefreshHexRoutTarget", new object[] { this });
    }

    public void RefreshTarget() {
        vM.Display("RefreshTarget", new object[] { this });
    }

    public WW2T GetWW2T() {
        return ww2t;
    }

    /// <summary>
    /// True as soon as any side's terrain is OpenGround.
    /// </summary>
    public bool HasOpenGroundHexSide() {
        bool found = false;
        foreach (HexSide hs in hexSides) {
            if (hs.terrain.Is(typeof(OpenGround))) {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Sets control on every location, passing false as the second argument.
    /// </summary>
    public void SetControl(string side) {
        foreach (Location l in locations) {
            l.SetControl(side, false);
        }
    }

    /// <summary>
    /// Walks center locations in ascending level order. A ground-level center controlled by side
    /// sets the result to true, and any center not controlled by side sets it to false and stops
    /// the walk. A controlled ground center with an uncontrolled upper center therefore gives
    /// false, and without a controlled ground-level center the result stays false. Throws
    /// KeyNotFoundException when the hex has no center location.
    /// </summary>
    public bool IsControlledBy(string side) {
        bool controlled = false;
        foreach (KeyValuePair<int, Location> entry in locationsByType[Location.TYPE_CENTER]) {
            if (entry.Value.IsOnGroundLevel() && entry.Value.IsControlledBy(side)) {
                controlled = true;
            } else if (!entry.Value.IsControlledBy(side)) {
                controlled = false;
                break;
            }
        }
        return controlled;
    }
}
