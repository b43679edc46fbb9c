/*
 * Base class for every counter placed on the map. Only locationID is serialized; the hex and
 * location references are rebuilt from it after loading. IsInitialized first computes a draw-order
 * value from SORTING_ORDER and, for some types, the national capabilities chart. It then resolves
 * locationID through the map and places the counter with SetLocation, which registers it in its
 * hex and redraws it. All view updates go through vM with string commands, and Remove only sets a
 * flag and redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// These attributes let an XmlSerializer for Counter read and write these derived types.
/// </summary>
[XmlInclude(typeof(MapCounter))]
[XmlInclude(typeof(PlayerCounter))]
public class Counter : AbstractFact {

    public static int NONE = -1;

    public int id;

    /// <summary>
    /// locationID is the persisted link; hex and location are XmlIgnore and are reassigned from it
    /// in IsInitialized.
    /// </summary>
    public int locationID;
    [XmlIgnore]
    public Hex hex;
    [XmlIgnore]
    public Location location;

    public int sorting;

    /// <summary>
    /// Base draw-order values keyed by full type name. Several types share a value, such as Dummy
    /// and HalfSquad at 11000. SetSorting adds capability offsets and GetSorting adds a per-hex
    /// offset to separate them.
    /// </summary>
    public static Dictionary<string, int> SORTING_ORDER = new Dictionary<string, int> {
        { typeof(SupportWeapon).ToString     (), 13000 },
        { typeof(Dummy).ToString(), 11000 },
        { typeof(HalfSquad).ToString         (), 11000 },
        { typeof(Squad).ToString             (), 12000 },
        { typeof(Leader).ToString            (), 14000 },
        { typeof(Sniper).ToString            (), 4010 },
        { typeof(ResidualFirepower).ToString () , 13 },
        { typeof(FireLaneResidualFirepower).ToString () , 14 },
        { typeof(SmokeGrenade).ToString      (), 16 },
        { typeof(SetupArea).ToString         (), 4000 }
    };

    /// <summary>
    /// Offsets from the hex center. For the default branch of GetPositionInHex, the exact runtime
    /// type name must have an entry here, or the dictionary indexer throws.
    /// </summary>
    public static Dictionary<string, Vector2> POSITION_IN_HEX = new Dictionary<string, Vector2> {
        { typeof(PlayerCounter).ToString(), new Vector2       (0.195f, 0.15f) },
        { typeof(ResidualFirepower).ToString(), new Vector2   (-0.195f, -0.175f) },
        { typeof(FireLaneResidualFirepower).ToString(), new Vector2   (0, 0) },
        { typeof(SetupArea).ToString(), new Vector2           (-0.195f, -0.175f) },
        { typeof(SmokeGrenade).ToString(), new Vector2           (0.195f, -0.175f) }
    };

    /// <summary>
    /// Each fire-lane counter in a location is shifted by this spacer times its index; index 2
    /// moves the counter by (0, -0.4).
    /// </summary>
    public static Vector2 FIRE_LANE_RESIDUAL_FIREPOWER_SPACER = new Vector2 (0, -0.2f);

    public bool isRemoved;

    public Counter () : base () {}

    /// <summary>
    /// Order matters: sorting reads subtype fields, and SetLocation needs ww2t.map loaded and then
    /// calls Refresh.
    /// </summary>
    public override void IsInitialized () {
        base.IsInitialized ();
        SetSorting ();
        Hex hex = ww2t.map.GetHexByLocationID (locationID);
        SetLocation (hex.GetLocation (locationID));
    }

    /// <summary>
    /// The counter is not detached from its hex; it is only flagged and redrawn.
    /// </summary>
    public override void Remove () {
        isRemoved = true;

        vM.Display ("RefreshCounter", this);
    }

    public virtual void Refresh () {
        vM.Display ("RefreshCounter", this);
    }

    public virtual void Show () {
        vM.Display ("ShowCounter", this);
    }

    public virtual void Hide () {}

    /// <summary>
    /// The counter leaves its old hex before joining the new one, so it is never registered in two
    /// hexes. hex is null only before the first placement.
    /// </summary>
    public virtual void SetLocation (Location location_) {
        if (this.hex != null) {
            hex.RemoveCounter (this);
        }
        this.hex = location_.hex;
        this.location = location_;
        this.locationID = location.id;
        hex.AddCounter (this);
        Refresh ();
    }

    /// <summary>
    /// PlayerCounter subtypes share one offset, fire lanes add the spacer times their index in the
    /// location, and all other counters use their exact runtime type name.
    /// </summary>
    public virtual Vector2 GetPositionInHex () {
        Vector2 pos;

        if (Is (typeof (PlayerCounter))) {
            pos = Counter.POSITION_IN_HEX[typeof (PlayerCounter).ToString ()];
        } else if (Is (typeof (FireLaneResidualFirepower))) {
            pos = Counter.POSITION_IN_HEX[typeof (FireLaneResidualFirepower).ToString ()];
            pos += Counter.FIRE_LANE_RESIDUAL_FIREPOWER_SPACER * location.GetFireLaneResidualFirepowerIndex ((FireLaneResidualFirepower)this);
        } else {
            pos = Counter.POSITION_IN_HEX[this.GetType().ToString()];
        }

        return new Vector2 (hex.xCenter + pos.x, hex.yCenter + pos.y);
    }

    /// <summary>
    /// For example, a sorting value of 12050 with a hex offset of 3 gives 12053; with no hex the
    /// offset is 0.
    /// </summary>
    public virtual int GetSorting () {
        int sortingOffset = 0;
        if (hex != null) {
            sortingOffset = hex.GetCounterSorting (this);
        }
        return this.sorting + sortingOffset;
    }

    /// <summary>
    /// The branches are tested in order and the first match wins; a counter matching none of them
    /// gets 0.
    /// </summary>
    private void SetSorting () {
        int sorting = 0;
        if (Is (typeof (SupportWeapon))) {
            sorting = Counter.SORTING_ORDER[typeof (SupportWeapon).ToString ()];
            SupportWeapon supportWeapon = (SupportWeapon)this;
            sorting += ww2t.nationalCapabilitiesChart.GetSWCapability (supportWeapon.nationality, supportWeapon.GetType ().ToString (), supportWeapon.variant).sorting;
        } else if (Is (typeof (HalfSquad))) {
            sorting = Counter.SORTING_ORDER[typeof(HalfSquad).ToString()];
            HalfSquad halfSquad = (HalfSquad)this;
            sorting += ww2t.nationalCapabilitiesChart.GetMMCCapability (halfSquad.nationality, halfSquad.clazz, halfSquad.GetType ().ToString (), halfSquad.variant).sorting;
        } else if (Is (typeof (Squad))) {
            sorting = Counter.SORTING_ORDER[typeof(Squad).ToString()];
            Squad squad = (Squad)this;
            sorting += ww2t.nationalCapabilitiesChart.GetMMCCapability (squad.nationality, squad.clazz, squad.GetType ().ToString (), squad.variant).sorting;
        } else if (Is (typeof (Leader))) {
            sorting = Counter.SORTING_ORDER[typeof (Leader).ToString ()];
            Leader leader = (Leader)this;
            // For example, a Leader with morale 8 and leadershipDRM -1 gets 14000 + 300 + 40 + 2 =
            // 14342, so better leaders sort higher.
            sorting += 300 + (leader.morale - 6) * 20 - leader.leadershipDRM * 2;
        } else if (Is (typeof (Dummy))) {
            sorting = Counter.SORTING_ORDER[typeof(Dummy).ToString()];
        } else if (Is (typeof (Sniper))) {
            sorting = Counter.SORTING_ORDER[typeof(Sniper).ToString()];
        } else if (Is (typeof (ResidualFirepower))) {
            sorting = Counter.SORTING_ORDER[typeof(ResidualFirepower).ToString()];
        } else if (Is (typeof (FireLaneResidualFirepower))) {
            sorting = Counter.SORTING_ORDER[typeof (FireLaneResidualFirepower).ToString ()];
        } else if (Is (typeof (SmokeGrenade))) {
            sorting = Counter.SORTING_ORDER[typeof(SmokeGrenade).ToString()];
        } else if (Is (typeof (SetupArea))) {
            sorting = Counter.SORTING_ORDER[typeof(SetupArea).ToString()];;
        }
        this.sorting = sorting;
    }
}
