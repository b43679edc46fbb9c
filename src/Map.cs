/*
 * Holds the hex map loaded from XML and the lookup tables built from it. Only dimX, dimY, hexagons
 * and terrains are serialized. IsInitialized rebuilds the terrain, location and cube coordinate
 * dictionaries, registers every hex with ww2t and places one terrain collider per location, so it
 * has to run before any lookup. Remove unregisters the hexes and destroys the colliders, and the
 * static helpers turn hex positions and rotations into Direction values.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Map : AbstractFact {

    public static float SCALE = 100f;

    /// <summary>
    /// Listed clockwise starting at north.
    /// </summary>
    public static Direction[] ALL_DIRECTIONS = new Direction[] {
        Direction.North, Direction.NorthEast, Direction.SouthEast, Direction.South, Direction.SouthWest, Direction.NorthWest
    };

    public static VertexDirection[] VERTEX_DIRECTIONS = new VertexDirection[] {
        VertexDirection.NorthWest, VertexDirection.NorthEast, VertexDirection.East, VertexDirection.SouthEast, VertexDirection.SouthWest, VertexDirection.West
    };

    public int dimX;
    public int dimY;
    public List<Hex> hexagons;
    public List<Terrain2D> terrains;

    [XmlIgnore]
    public Dictionary<int, Terrain2D> terrainByID;
    [XmlIgnore]
    public Dictionary<int, Location> locationByID;

    private Dictionary<HexCubeCoord, Hex> hexesByCubeCoord;
    private List<GameObject> terrainColliders;

    public Map() {
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated terrain id, cube coordinate or location id, so a map
    /// file with duplicates fails here.
    /// </summary>
    public override void IsInitialized() {
        base.IsInitialized();
        terrainByID = new Dictionary<int, Terrain2D>();
        foreach (Terrain2D t in terrains) {
            terrainByID.Add(t.terrainID, t);
        }
        locationByID = new Dictionary<int, Location>();
        hexesByCubeCoord = new Dictionary<HexCubeCoord, Hex>();
        terrainColliders = new List<GameObject>();
        foreach (Hex h in hexagons) {
            ww2t.Add(h);
            hexesByCubeCoord.Add(h.cubeCoord, h);
            foreach (Location l in h.locations) {
                RegisterLocation(h, l);
                AddTerrainCollider(h, l);
            }
        }
        vM.Log("Map created");
    }

    public override void Remove() {
        foreach (Hex h in hexagons) {
            ww2t.Remove(h);
        }
        foreach (GameObject terrainCollider in terrainColliders) {
            GameObject.Destroy(terrainCollider);
        }
        vM.Log("Map unloaded");
    }

    private void AddTerrainCollider(Hex h, Location l) {
        GameObject[] prefabs = ww2t.game.terrainColliderSpriteTerrainPrefabs;
        // WoodBuilding is tested before the general Building test, so a wooden building gets its
        // own prefab set; terrain that matches none of the tests keeps the plain terrain prefabs.
        if (l.terrain.Is(typeof(WoodBuilding))) {
            prefabs = ww2t.game.terrainColliderSpriteBuildingWoodPrefabs;
        } else if (l.terrain.Is(typeof(Building))) {
            prefabs = ww2t.game.terrainColliderSpriteBuildingStonePrefabs;
        } else if (l.terrain.Is(typeof(Grain))) {
            prefabs = ww2t.game.terrainColliderSpriteGrainPrefabs;
        } else if (l.terrain.Is(typeof(Wood))) {
            prefabs = ww2t.game.terrainColliderSpriteWoodPrefabs;
        }
        // Only the first prefab of the chosen set is used. The identifier lets a linecast that
        // hits this collider be traced back to its location.
        GameObject terrainCollider = (GameObject)GameObject.Instantiate(prefabs[0], h.worldPos, Quaternion.identity);
        TerrainLinecastIdentifier identifier = terrainCollider.GetComponent<TerrainLinecastIdentifier>();
        identifier.type = TerrainLinecastIdentifierType.Location;
        identifier.location = l;
        terrainColliders.Add(terrainCollider);
    }

    public static Map LoadMap(string filename, ViewManager vM) {
        vM.Log("Loading map...");
        string xml;
        using (StreamReader reader = new StreamReader(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], filename))) {
            xml = reader.ReadToEnd();
        }
        // The returned map has no lookup tables yet; they are filled when IsInitialized runs.
        Map map = (Map)Game.DeserializeObject(xml, new XmlSerializer(typeof(Map)));
        vM.Log("Map loaded");
        return map;
    }

    public List<Hex> GetHexagons() {
        return hexagons;
    }

    public Hex GetHex(int x, int y) {
        // Returns null when no hex has that coordinate, as does the direction lookup below at the
        // map edge.
        return GetHexByCubeCoord(new HexCubeCoord(x, y));
    }

    public Hex GetHexByCubeCoord(HexCubeCoord cubeCoord) {
        Hex h = null;
        hexesByCubeCoord.TryGetValue(cubeCoord, out h);
        return h;
    }

    public Hex GetHexByCubeCoord(int x, int y, int z) {
        return GetHexByCubeCoord(new HexCubeCoord(x, y, z));
    }

    public Hex GetHexInDirectionOfHex(Hex h, Direction d) {
        return GetHexByCubeCoord(HexCubeCoord.ADD(h.cubeCoord, HexCubeCoord.CUBE_DIRECTIONS[(int)d]));
    }

    public Hex GetHexByLocationID(int locationID) {
        // Throws KeyNotFoundException on an unknown id, whereas GetLocationByID returns null.
        return locationByID[locationID].hex;
    }

    public Location GetLocationByID(int locationID) {
        Location l = null;
        locationByID.TryGetValue(locationID, out l);
        return l;
    }

    public int GetNextLocationID() {
        // Returns one past the highest id, or 0 when there are none: ids 0, 3 and 7 give 8, and
        // gaps are not reused.
        int next = 0;
        foreach (int id in locationByID.Keys) {
            next = Mathf.Max(next, id + 1);
        }
        return next;
    }

    public void RegisterLocation(Hex h, Location l) {
        locationByID.Add(l.id, l);
    }

    public void RegisterTerrain(Hex h, Terrain2D t) {
        // A terrain already in the list keeps its id; a new one gets the highest existing id plus
        // one, so ids 0 and 2 give it 3.
        if (!terrains.Contains(t)) {
            int next = 0;
            foreach (int id in terrainByID.Keys) {
                next = Mathf.Max(next, id + 1);
            }
            t.terrainID = next;
            terrains.Add(t);
            terrainByID.Add(t.terrainID, t);
        }
    }

    public static Direction GetDirectionFromHexToHex(int fromX, int fromY, int toX, int toY) {
        Vector2 from = MapEditor.GetWorldPos(fromX, fromY);
        Vector2 to = MapEditor.GetWorldPos(toX, toY);
        // Atan2 takes the x difference first, so the angle is measured from the +y axis towards
        // +x. World y grows negative downwards, so going from (0,0) to (0,1) gives Atan2(0,
        // -0.866), which is 180 degrees.
        return GetDirectionOfRotation(Mathf.Atan2(to.x - from.x, to.y - from.y) * 180f / Mathf.PI);
    }

    public static Direction GetDirectionOfRotation(float rotation) {
        // C# % keeps the sign of the dividend, so a negative rotation gives a negative index that
        // the next step moves into 0 to 5; for example, -1 becomes 5.
        int ix = Mathf.RoundToInt(rotation / Hex.TURN_60) % 6;
        if (ix < 0) {
            ix += 6;
        }
        return (Direction)ix;
    }

    public static Direction TurnDirectionCW(Direction d) {
        return (Direction)(((int)d + 1) % 6);
    }

    public static Direction TurnDirectionCCW(Direction d) {
        // Adding 5 instead of subtracting 1 keeps the operand non-negative: index 0 turns to 5.
        return (Direction)(((int)d + 5) % 6);
    }
}
