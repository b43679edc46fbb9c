/*
 * Terrain lookup table stored as XML in the charts directory. Entries deserialize as a list, and
 * IsInitialized indexes them by name. Every query looks up a terrain runtime type name, so
 * IsInitialized must run first, and each queried name needs an entry or the indexer throws. GetMF
 * adds rules for buildings and smoke, and GetFFMO depends on terrain type and smoke grenades.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary> 
/// Chart of mf and mp costs for each terrain type 
/// </summary>
public class TerrainChart : AbstractFact {

    public static string NAME = "TerrainChart";

    public List<TerrainChartEntry> entries;
    private Dictionary<string, TerrainChartEntry> entriesByName;

    public TerrainChart () {}

    public override void IsInitialized () {
        SetEntriesByName ();
        vM.Log ("TerrainChart created");
    }

    public void UnloadChart () {
        vM.Log ("TerrainChart unloaded");
    }

    public void SetEntriesByName () {
        entriesByName = new Dictionary<string, TerrainChartEntry> ();
        foreach (TerrainChartEntry entry in entries) {
            // Dictionary.Add throws on a duplicate name, so duplicate entries stop initialization.
            entriesByName.Add (entry.name, entry);
        }
    }

    public float GetMF (Location from, Location to) {
        float mf = 0;
        // Entering a building costs 1 via either stairwell. Moving within the same factory
        // building uses the factory entry, and every other building move uses the stone building
        // entry.
        if (to.terrain.Is (typeof (Building))) {
            if (to.GetStairwellDownLocation () == from || to.GetStairwellUpLocation () == from) {
                mf = 1;
            } else if (to.terrain.Is (typeof (FactoryBuilding)) && from.terrain == to.terrain) {
                mf = entriesByName[typeof (FactoryBuilding).ToString ()].mfInfantry;
            } else {
                mf = entriesByName[typeof (StoneBuilding).ToString ()].mfInfantry;
            }
        } else {
            mf = entriesByName[to.terrain.GetType ().ToString ()].mfInfantry;
        }

        // Moving into a different location that has another hindrance and a smoke grenade costs
        // one more MF; for example, 2 becomes 3.
        if (from != to && to.HasOtherHindrance (false) && to.GetSmokeGrenade () != null) {
            mf++;
        }
        return mf;
    }

    public float GetTEM (Location l) {
        return entriesByName[l.terrain.GetType ().ToString ()].tem;
    }

    public float GetTEM (string terrainType) {
        return entriesByName[terrainType].tem;
    }

    public float GetObstacleHeight (Terrain2D terrain) {
        return entriesByName[terrain.GetType ().ToString ()].obstacleLevel;
    }

    public float GetObstacleHeight (string terrainType) {
        return entriesByName[terrainType].obstacleLevel;
    }

    public bool IsHindrance (Location location) {
        return entriesByName[location.terrain.GetType ().ToString ()].isHindrance;
    }

    public bool IsHindrance (Terrain2D terrain) {
        return entriesByName[terrain.GetType ().ToString ()].isHindrance;
    }

    public bool IsConcealment (Location location) {
        return entriesByName[location.terrain.GetType ().ToString ()].isConcealment;
    }

    public float GetFFMO (Location location) {
        float ffmo = 0;
        // The result is -1 only for open ground or road without a smoke grenade, and 0 otherwise;
        // callers test for a nonzero value.
        if (location.terrain.Is (typeof (OpenGround)) || location.terrain.Is (typeof (Road))) {
            if (location.GetSmokeGrenade () == null) {
                ffmo = -1;
            }
        }
        return ffmo;
    }

    public static void SaveChart (TerrainChart terrainChart, ViewManager vM) {
        vM.Log ("Saving TerrainChart...");
        string xml = Game.SerializeObject (terrainChart, new XmlSerializer (typeof (TerrainChart)));
        // The directory and NAME are concatenated with no separator added, and any existing file
        // is overwritten.
        using (StreamWriter writer = new StreamWriter (Game.CONFIG[Game.CONFIG_DIR_CHARTS] + NAME)) {
            writer.Write (xml);
        }
        vM.Log ("TerrainChart saved");
    }

    public static TerrainChart LoadChart (ViewManager vM) {
        vM.Log ("Loading TerrainChart...");
        string xml;
        using (StreamReader reader = new StreamReader (Game.CONFIG[Game.CONFIG_DIR_CHARTS] + NAME)) {
            xml = reader.ReadToEnd ();
        }
        // The dictionary stays null until IsInitialized runs on the returned chart.
        TerrainChart terrainChart = (TerrainChart)Game.DeserializeObject (xml, new XmlSerializer (typeof (TerrainChart)));
        vM.Log ("TerrainChart loaded");
        return terrainChart;
    }
}

/// <summary>
/// One row per terrain name, with movement costs per mover type, TEM, obstacle height, and
/// hindrance and concealment flags.
/// </summary>
public class TerrainChartEntry {

    public string name;
    public float mfInfantry;
    public float mfCavalry;
    public float mfHorseDrawn;
    public float mpMotorcycle;
    public float mpArmoredCar;
    public float mpFullyTracked;
    public float mpHalftrack;
    public float mpTruck;
    public float tem;
    public float obstacleLevel;
    public bool isHindrance;
    public bool isConcealment;

    public TerrainChartEntry () {}

    public TerrainChartEntry (
        string name_,
        float mfInfantry_,
        float mfCavalry_,
        float mfHorseDrawn_,
        float mpMotorcycle_,
        float mpArmoredCar_,
        float mpFullyTracked_,
        float mpHalftrack_,
        float mpTruck_,
        float tem_,
        float obstacleLevel_,
        bool isHindrance_
    ) {
        name = name_;
        mfInfantry = mfInfantry_;
        mfCavalry = mfCavalry_;
        mfHorseDrawn = mfHorseDrawn_;
        mpMotorcycle = mpMotorcycle_;
        mpArmoredCar = mpArmoredCar_;
        mpFullyTracked = mpFullyTracked_;
        mpHalftrack = mpHalftrack_;
        mpTruck = mpTruck_;
        tem = tem_;
        obstacleLevel = obstacleLevel_;
        // This constructor leaves isConcealment false.
        isHindrance = isHindrance_;
    }
}
