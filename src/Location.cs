/*
 * Represents one Location inside a hex: a level with a terrain, plus per-Location game state such
 * as smoke, residual firepower, fire-lane residual firepower, control and setup areas. After XML
 * deserialization only terrainID is filled, so IsInitialized must run before anything else; it
 * builds the collections and resolves the terrain. Unit and counter queries go to the owning hex.
 * Adjacency follows level, stairwell and building rules, and the hindrance getters supply levels
 * and strengths to line-of-sight checks.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Location : AbstractFact
{
    public int id;
    public string type;   // type can be "center", "external", "base" or "sewage" location in an hex
    public int level;

    // DATA
    public float height;
    /// <summary>
    /// Serialized in place of terrain, which is ignored by the serializer and looked up again from
    /// this ID in IsInitialized.
    /// </summary>
    public int terrainID;
    // Hex.Terrain is a pointer to the terrain --> TerrainID is deserialized, and then converted into Terrain
    // XML Serialization
    [XmlIgnore]
    public StackingLimit stackingLimit;

    // DATA
    [XmlIgnore]
    public Hex hex;
    [XmlIgnore]
    public Terrain2D terrain;

    // DATA for Residual Firepower 0.0.31
    private SmokeGrenade smokeGrenade;

    // DATA For Residual Firepower
    private ResidualFirepower residualFirepower;

    //DATA For fireLane FirePower 0.0.43, as the Residual Firepower stays for multiple game turns, there can be more than one
    private List<FireLaneResidualFirepower> fireLaneResidualFirepowers;

    // DATA FOR 0.0.62 Control and Refund
    private string controlledBy;

    // DATA FOR The Sewers 0.0.74 //
    private Dictionary<int, SetupArea> setupAreasByID;
    /// <summary>
    /// Kept alongside setupAreasByID; the dictionary stops an area with an ID already present from
    /// being added twice.
    /// </summary>
    private List<SetupArea> setupAreas;

    public Location() { }

    public Location(int id_, string type_, int level_, float height_, Terrain2D terrain_)
    {
        id = id_;
        type = type_;
        level = level_;
        height = height_;

        terrain = terrain_;
        terrainID = terrain_.terrainID;
    }

    public static string TYPE_CENTER = "center";
    public static string TYPE_EXTERNAL = "external";
    public static string TYPE_BASE = "base";
    public static string TYPE_SEWAGE = "sewage";

    override public void IsInitialized()
    {
        base.IsInitialized();

        stackingLimit = new StackingLimit(vM);

        // Resets all per-Location state: residual firepower and smoke are cleared and fresh
        // collections are built, so calling it again discards what was stored.
        residualFirepower = null;
        fireLaneResidualFirepowers = new List<FireLaneResidualFirepower>();
        smokeGrenade = null;

        setupAreasByID = new Dictionary<int, SetupArea>();
        setupAreas = new List<SetupArea>();

        // Replaces any terrain passed to the constructor with the map's instance for terrainID.
        terrain = ww2t.map.terrainByID[terrainID];
        terrain.AddLocation(this); // Add Terrain/Location to Building So He can get the location later

        // Orchard heights are overridden to 1, whatever value was deserialized.
        if (terrain.Is(typeof(Orchard))) {
            this.height = 1;
        }
    }

    // a Location is always inside an Hex, so return units in the Hex.
    public List<Unit> GetUnits()
    {
        // Units are selected by this Location's type and level within the hex.
        return hex.GetUnits(type, level);
    }

    public List<Unit> GetUnits(string owner)
    {
        return hex.GetUnits(type, level, owner);
    }

    public List<PlayerCounter> GetPlayerCounters()
    {
        return hex.GetPlayerCounters(this);
    }

    public List<PlayerCounter> GetPlayerCounters(string owner)
    {
        return hex.GetPlayerCounters(this.id, owner);
    }

    public void Select(string actor)
    {
        vM.Display("SelectLocation", new object[] { this, actor });
    }

    public void Deselect(string actor)
    {
        vM.Display("DeselectLocation", new object[] { this, actor });
    }

    public void Refresh()
    {
        vM.Display("RefreshHexLocation", new object[] { this });
    }

    public void RemoveFromHex()
    {
        // Removes the model link first, then tells the view to drop its display.
        hex.RemoveLocation(this);
        vM.Display("RemoveLocation", new object[] { this });
    }

    public bool IsOnContinuousSlope(Location otherLocation)
    {
        // Only the levels are compared; the hexes are not checked.
        return (this.level == otherLocation.level);
    }

    // Used for regular movement
    public bool IsADJACENT(Location otherLocation)
    {
        // Example: level 2 to level 1 in one hex needs a stairwell down here, and level 1 to 1 in
        // one hex needs a different Location. Across adjacent hexes, both must be at their hex's
        // ground level, or on one level of the same building. A level difference above 1 never
        // qualifies.
        bool isADJACENT = false;

        int levelDifference = this.level - otherLocation.level;
        if (Mathf.Abs(levelDifference) <=1)
        {
            // test Stairwell
            if(this.hex == otherLocation.hex)
            {
                if (
                    (levelDifference == 1 && this.HasStairwellDown()) || 
                    (levelDifference == -1 && this.HasStairwellUp()) ||
                    (levelDifference == 0 && this != otherLocation)
                   )
                { 
                    isADJACENT = true;
                }
            }
            // no stairwell, hex are adjacent
            else if (hex.IsAdjacent(otherLocation.hex))
            {
                if (IsOnGroundLevel() && otherLocation.IsOnGroundLevel())
                {
                    isADJACENT = true;
                }
                // Various level in the same building
                else if(levelDifference == 0 && this.terrain.Is(typeof(Building)) && this.terrain == otherLocation.terrain)
                {
                    isADJACENT = true;
                }
            }
        }

        return isADJACENT;
    }

    public List<Location> GetADJACENTLocations()
    {
        // Neighbour hexes off the map are skipped, and their Locations are tested from their side
        // with l.IsADJACENT(this). Inside its own hex, only the stairwell Locations above and
        // below are added, not other Locations on the same level.
        List<Location> ADJACENTLocations = new List<Location>();
        
        // test adjacent hex locations
        foreach (HexCubeCoord cubeCoord in HexCubeCoord.NEIGHBOURS(hex.cubeCoord))
        {
            Hex h = ww2t.map.GetHexByCubeCoord(cubeCoord);
            if (h != null)
            {
                foreach (Location l in h.locations)
                {
                    if (l.IsADJACENT(this))
                    {
                        ADJACENTLocations.Add(l);
                    }
                }
            }
        }

        //test above stairwell locations
        if (HasStairwellUp())
        {
            ADJACENTLocations.Add(GetStairwellUpLocation());
        }

        //test below stairwell locations
        if (HasStairwellDown())
        {
            ADJACENTLocations.Add(GetStairwellDownLocation());
        }

        return ADJACENTLocations;
    }

    // used for health display value 0.0.62
    public LocationDirection GetLocationDirectionTo(Location l)
    {
        // Same is also returned for Locations in one hex whose levels are equal or differ by two
        // or more.
        LocationDirection d = LocationDirection.Same;
        if (l.hex == this.hex)
        {
            if (this.level - l.level == 1)
            {
                d = LocationDirection.Down;
            }
            else if (this.level - l.level == -1)
            {
                d = LocationDirection.Up;
            }
        }
        else
        {
            Direction cd = Map.GetDirectionFromHexToHex(this.hex.x, this.hex.y, l.hex.x, l.hex.y);
            // Relies on LocationDirection sharing the integer values of Direction.
            d = (LocationDirection)cd;
        }

        return d;
    }

    public Location GetStairwellUpLocation()
    {
        // Looks up the same type one level up; whether a stairwell exists is decided by
        // HasStairwellUp through the building.
        return hex.GetLocationByTypeAndLevel(this.type, this.level + 1);
    }

    public Location GetStairwellDownLocation()
    {
        return hex.GetLocationByTypeAndLevel(this.type, this.level - 1);
    }

    // test if a location is on the ground level of its hex
    public bool IsOnGroundLevel()
    {
        // Ground level is the level of the Location that hex.GetLocation returns for this type.
        return (((hex.GetLocation(this.type)).level == this.level)? true : false);
    }

    public int GetLevelAboveGround()
    {
        // Example: level 3 over a ground Location at level 1 gives 2.
        return this.level - hex.GetLocation(this.type).level;
    }

    public float GetObstacleHeight()
    {
        // Buildings use their stored height and other terrain uses the chart value, each added to
        // the level; level 1 with height 0.5 gives 1.5.
        if(terrain.Is(typeof(Building)))
        {
            return level + height;
        }         

        return level + ww2t.terrainChart.GetObstacleHeight(terrain);
    }

    public bool HasStairwellUp()
    {
        bool hasStairwellUp = false;

        if (terrain.Is(typeof(Building)))
        {
            Building building = (Building)terrain;
            hasStairwellUp = building.HasStairwellUp(this);
        }

        return hasStairwellUp;
    }

    public bool HasStairwellDown()
    {
        bool hasStairwellDown = false;

        if (terrain.Is(typeof(Building)))
        {
            Building building = (Building)terrain;
            hasStairwellDown = building.HasStairwellDown(this);
        }

        return hasStairwellDown;
    }

    // 0.0.62 - Location Control Rules & Automatic Refund Rules Book
    public void SetControl(string side, bool byDummyUnit)
    {
        // This overload also reports the change and the dummy-unit flag to the scenario; the
        // one-argument overload below only updates the local field.
        controlledBy = side;

        ww2t.scenario.SetLocationControl(id, side, byDummyUnit);
    }

    // convenience internal method, not for scenario
    public void SetControl(string side) {
        controlledBy = side;
    }

    public string GetControllingNation()
    {
        // Uncontrolled Locations return a dash instead of a nationality.
        if(controlledBy != null)
        {
            return ww2t.scenario.GetNationalityBySide(controlledBy);
        }

        return "-";
    }

    public bool IsControlledBy(string side)
    {
        return controlledBy == side;
    }

    public bool ContainsEnemyUnit(string enemySide)
    {
        // enemySide is passed as the owner to the hex's unit query.
        return GetUnits(enemySide).Count > 0;
    }

    // 0.0.61 - Residual Firepower Refund
    public void AddResidualFirepower(ResidualFirepower residualFirepower_)
    {
        // A single slot: adding overwrites any residual firepower already here.
        residualFirepower = residualFirepower_;
    }

    public void RemoveResidualFirepower()
    {
        residualFirepower = null;
    }

    public bool HasResidualFirepower()
    {
        return (residualFirepower != null);
    }

    public ResidualFirepower GetResidualFirepower()
    {
        return residualFirepower;
    }
 
    // 0.0.43 Fire Lane
    public void AddFireLaneResidualFirepower(FireLaneResidualFirepower fireLaneResidualFirepower_)
    {
        // Fire-lane residual firepower accumulates in a list. GetFireLaneResidualFirepowers
        // returns that list itself, so callers' edits change this Location.
        fireLaneResidualFirepowers.Add(fireLaneResidualFirepower_);
    }
    public void RemoveFireLaneResidualFirepower(FireLaneResidualFirepower fireLaneResidualFirepower_)
    {
        fireLaneResidualFirepowers.Remove(fireLaneResidualFirepower_);
    }

    public bool HasFireLaneResidualFirepower()
    {
        return fireLaneResidualFirepowers.Count > 0;
    }

    public int GetFireLaneResidualFirepowerIndex(FireLaneResidualFirepower fireLaneResidualFirepower_)
    {
        return fireLaneResidualFirepowers.IndexOf(fireLaneResidualFirepower_);
    }

    public List<FireLaneResidualFirepower> GetFireLaneResidualFirepowers()
    {
        return fireLaneResidualFirepowers;
    }

    // 0.0.31
    public void RemoveSmokeGrenade()
    {
        smokeGrenade = null;
    }
    public void AddSmokeGrenade(SmokeGrenade smokeGrenade_)
    {
        smokeGrenade = smokeGrenade_;
    }

    public SmokeGrenade GetSmokeGrenade()
    {
        return smokeGrenade;
    }

    public float GetInherentTerrainHindranceStrength(bool doFactoryBuildingRulesApply, bool isOriginLocation, bool isTargetLocation)
    {
        float strength = 0.0f;
        // Strength is 1 only for a hindrance Location that is neither end of the line, and the
        // hindrance test is made with fire-lane rules off.
        if (!isOriginLocation && !isTargetLocation && terrain.IsHindrance(ww2t, doFactoryBuildingRulesApply, false))
        {
            strength = 1.0f;
        }

        return strength;
    }

    public float GetInherentTerrainHindranceLevel(bool doFactoryBuildingRulesApply)
    {
        float height = 0;

        // Returns 0 when the terrain is no hindrance, otherwise the full obstacle height.
        if (terrain.IsHindrance(ww2t, doFactoryBuildingRulesApply, false))
        {
            height = GetObstacleHeight();
        }

        return height;
    }

    public bool IsInherentTerrainHindrance(bool doFactoryBuildingRulesApply, bool doFireLaneHindranceRulesApply = false)
    {
        return terrain.IsHindrance(ww2t, doFactoryBuildingRulesApply, doFireLaneHindranceRulesApply);
    }

    public bool HasOtherHindrance(bool doFireLaneHindranceRulesApply = false)
    {
        bool hasOtherHindrance = false;

        // Only a smoke grenade counts, and never under fire-lane rules.
        if (smokeGrenade != null && !doFireLaneHindranceRulesApply)
        {
            hasOtherHindrance = true;
        }

        return hasOtherHindrance;
    }

    // Only Smoke Grenade for now
    public float GetOtherTerrainHindranceLevel()
    {
        float height = 0;
        if (smokeGrenade != null)
        {
            // Smoke height is added to the Location's level; level 1 with smoke height 1 gives 2.
            height = level + smokeGrenade.height;
        }

        return height;
    }

    public float GetOtherTerrainHindranceStrength(bool isOutgoingLocation)
    {
        float strength = 0.0f;
        if (smokeGrenade != null)
        {
            // Example: smoke strength 2 in the outgoing Location gives 3; without smoke the result
            // is 0, even for the outgoing Location.
            strength += smokeGrenade.strength;

            // Partial Hindrance for Outgoing Location
            if (isOutgoingLocation)
            {
                strength += 1;
            }
        }

        return strength;
    }

    // Setup Area - Group of Location where units can be setup initially and not stacking based
    public void AddSetupArea(SetupArea sA)
    {
        // Duplicate IDs are ignored, so the list and dictionary stay in step.
        if (!setupAreasByID.ContainsKey(sA.id))
        {
            setupAreas.Add(sA);
            setupAreasByID.Add(sA.id, sA);
        }
    }

    public void RemoveSetupArea(SetupArea sA)
    {
        if (setupAreasByID.ContainsKey(sA.id))
        {
            // IDs not present are ignored.
            setupAreas.Remove(sA);
            setupAreasByID.Remove(sA.id);
        }
    }

    public List<SetupArea> GetSetupAreas()
    {
        return setupAreas;
    }
}
