/*
 * Map editor commands that create, load, edit, save and close the map held in ww2t.map.
 * Command_NewMap fills a new map with open ground, and Command_LoadMap reads one from a file. Both
 * end in ShowMap, which adds the map to ww2t and builds the view; Command_CloseMap undoes this.
 * Edits act on the hexes in ww2t.selection, and the filename set on new or load is where
 * Command_SaveMap writes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class MapEditor : AbstractFact {

    /// <summary>
    /// Keys are the buildingType strings that Command_AddBuilding receives; any other key throws
    /// KeyNotFoundException there.
    /// </summary>
    public static Dictionary<string, Type> BUILDING_TYPES = new Dictionary<string, Type> {
        { "woodenbuilding", typeof(WoodBuilding) }, { "stonebuilding", typeof(StoneBuilding) }, { "factorybuilding", typeof(FactoryBuilding) }
    };

    private string filename;

    public MapEditor() {
        priority = 25;
    }

    public static Vector2 GetWorldPos(int x, int y) {
        // Columns step 0.75 apart, odd columns sit half a row lower, and y is negated so rows run
        // downwards: (1, 2) gives (0.75, -(2 + 0.5) * 0.8660254), which is (0.75, -2.165).
        return new Vector2(x * 0.75f, -(y + (Mathf.Abs(x) % 2) * 0.5f) * 0.8660254f);
    }

    public override void IsInitialized() {
        base.IsInitialized();
        ww2t.guiActor = WW2T.ACTOR_ENGINE;
        vM.Display("EnableMapEditorMenu", null);
        vM.Log("Map Editor opened");
    }

    public override void Remove() {
        Command_CloseMap(WW2T.ACTOR_ENGINE);
        vM.Log("Map Editor closed");
    }

    /// <summary>
    /// int.Parse throws FormatException on non-numeric sizes. The lookup dictionaries are created
    /// here because this map is not deserialized, and one OpenGround instance is shared by every
    /// hex.
    /// </summary>
    public void Command_NewMap(string actor, string dimX_, string dimY_) {
        Map map = new Map();
        map.dimX = int.Parse(dimX_);
        map.dimY = int.Parse(dimY_);
        map.hexagons = new List<Hex>();
        map.terrains = new List<Terrain2D>();
        map.terrainByID = new Dictionary<int, Terrain2D>();
        map.locationByID = new Dictionary<int, Location>();
        ww2t.map = map;
        OpenGround openGround = new OpenGround();
        for (int x = 0; x < map.dimX; x++) {
            for (int y = 0; y < map.dimY; y++) {
                Vector2 pos = GetWorldPos(x, y);
                // Hex ids follow the running count with x in the outer loop, so in a 2 by 3 map
                // hex (1, 0) gets id 3; the file name becomes, for example, "10x8".
                map.hexagons.Add(new Hex(map.hexagons.Count, x, y, 0, 0f, pos.x, pos.y, ww2t, openGround));
            }
        }
        filename = dimX_ + "x" + dimY_;
        ShowMap();
    }

    public void Command_SelectMap(string actor) {
        vM.ShowFileExplorer();
        vM.Display("EnableScenarioLoadMenu", new object[] { Game.CONFIG[Game.CONFIG_DIR_MAPS] });
    }

    public void Command_LoadMap(string actor, string filename_) {
        filename = filename_;
        // Remembering filename makes a later save overwrite the loaded file.
        ww2t.map = Map.LoadMap(filename, vM);
        vM.HideFileExplorer();
        ShowMap();
    }

    private void ShowMap() {
        ww2t.Add(ww2t.map);
        vM.CreateMapView();
        vM.Display("EnableMapEditorLoadedMenu", null);
    }

    public void Command_CloseMap(string actor) {
        // The selection is cleared before the map is removed. Setting map to null makes
        // Command_SaveMap report that no map is open.
        ww2t.selection.Clear();
        ww2t.Remove(ww2t.map);
        ww2t.map = null;
        vM.DestroyMapView();
        vM.Display("EnableMapEditorMenu", null);
    }

    public void Command_SaveMap(string actor) {
        if (ww2t.map == null) {
            vM.Log("Could not save map " + filename + ", no map open", Game.LOG_TYPE_ERROR);
            return;
        }
        // XmlIgnore fields such as the lookup dictionaries are not written, and an existing file
        // is overwritten.
        string xml = Game.SerializeObject(ww2t.map, new XmlSerializer(typeof(Map)));
        using (StreamWriter writer = new StreamWriter(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], filename))) {
            writer.Write(xml);
        }
        vM.Log("Map saved as " + filename);
    }

    public void Command_AddRoad(string actor, string roadType_, string rotation_) {
        if (ww2t.selection.IsAttackerHexSelected()) {
            foreach (Hex h in ww2t.selection.GetHexes(actor)) {
                Road road = new Road();
                float rotation = float.Parse(rotation_);
                // The two directions are the given rotation and its opposite, so the road crosses
                // the hex; each hex gets its own Road instance.
                road.directions = new List<Direction> { Map.GetDirectionOfRotation(rotation), Map.GetDirectionOfRotation(rotation + Hex.TURN_180) };
                AddTerrain(h, road, 0f);
            }
        } else {
            vM.Log("No Hex selected", Game.LOG_TYPE_ERROR);
        }
    }

    public void Command_AddBuilding(string actor, string buildingType_, string spriteName_, string height_, string rotation_) {
        if (ww2t.selection.IsAttackerHexSelected()) {
            // One building instance is shared by every selected hex, so it is registered as
            // terrain only once. Hex sides are refreshed in a second pass after all hexes have the
            // building.
            Building building = (Building)Activator.CreateInstance(BUILDING_TYPES[buildingType_]);
            foreach (Hex h in ww2t.selection.GetHexes(actor)) {
                AddTerrain(h, building, float.Parse(height_));
            }
            foreach (Hex h in ww2t.selection.GetHexes(actor)) {
                h.RefreshHexSides();
            }
        } else {
            vM.Log("No Hex selected", Game.LOG_TYPE_ERROR);
        }
    }

    private void AddTerrain(Hex h, Terrain2D terrain, float height) {
        ww2t.map.RegisterTerrain(h, terrain);
        h.AddLocation(Location.TYPE_CENTER, 0, height, terrain);
    }

    public void Command_RotateTerrainDefault(string actor) {
        foreach (Hex h in ww2t.selection.GetHexes(actor)) {
            // Road sides are first reset to the external terrain. Then every direction index moves
            // one step clockwise (0 and 3 become 1 and 4), and the hex is redrawn.
            if (h.IsRoad()) {
                Road road = (Road)h.GetTerrain();
                Terrain2D external = h.GetTerrain(Location.TYPE_EXTERNAL);
                foreach (Direction d in road.directions) {
                    h.GetHexSideByDirection(d).terrain = external;
                    h.GetHexSideByDirection(d).terrainID = external.terrainID;
                }
                road.directions = road.directions.ConvertAll(Map.TurnDirectionCW);
                h.RefreshHexSides();
                h.Refresh();
            }
        }
    }

    public void Command_RemoveLocation(string actor) {
        // Copied before deselecting so the locations are still known after the selection is
        // emptied.
        List<Location> locations = new List<Location>(ww2t.selection.GetLocations(actor));
        ww2t.selection.DeselectAllLocations(actor);
        foreach (Location l in locations) {
            l.RemoveFromHex();
        }
        vM.Display("EnableMapEditorLoadedMenu", null);
    }

    public void Command_RemoveTerrain(string actor) {
        List<Hex> hexes = new List<Hex>(ww2t.selection.GetHexes(actor));
        ww2t.selection.DeselectAllLocations(actor);
        foreach (Hex h in hexes) {
            // Repeatedly removes the location returned by GetLocation until the hex has no
            // location of type TYPE_EXTERNAL.
            while (h.ContainsLocation(Location.TYPE_EXTERNAL)) {
                h.GetLocation().RemoveFromHex();
            }
        }
        vM.Display("EnableMapEditorLoadedMenu", null);
    }

    /// <summary>
    /// Only chooses the menu: the hex menu while a hex is selected, the loaded-map menu otherwise.
    /// </summary>
    public void Command_SelectHex(string actor, string x_, string y_) {
        if (ww2t.selection.IsAttackerHexSelected()) {
            vM.Display("EnableMapEditorSelectionHexMenu", null);
        } else {
            vM.Display("EnableMapEditorLoadedMenu", null);
        }
    }

    public void Command_SelectHexAdd(string actor, string x_, string y_) {
        Command_SelectHex(actor, x_, y_);
    }

    public void Command_CloseMapEditor(string actor) {
        ww2t.Remove(ww2t.mapEditor);
        ww2t.mapEditor = null;
        ww2t.ShowMainMenu();
    }
}
