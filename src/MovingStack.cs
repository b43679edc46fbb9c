/*
 * Records a stack's move as parallel per-step lists: location IDs, MF spent, bypassed hexsides and
 * defender fire, plus the units taking part. The int ID lists are what gets serialized;
 * IsInitialized rebuilds the ignored units and path lists from them, so it has to run before
 * anything touches units or path. Each action first opens a new bypass entry, then appends a
 * location and its MF, so index i of path, locationIDs, mfSpent and bypassedHexSides all describe
 * the same step. EndMove closes the move, pulling units out of external or base locations and
 * unconcealing enemies they join.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class MovingStack : AbstractFact {
	public bool hasMoveEnded;
	public List<float> mfSpent;
	public float smokePlacedMF;
	public float nonMovementMF;

	/// <summary>
	/// One entry per step taken through MoveInternal, holding the IDs of defender units that fired;
	/// the Shots list at the same outer and inner index holds how many times each fired.
	/// </summary>
	public List<List<int>> firedUponByDefenderUnitShots;
	public List<List<int>> firedUponByDefenderSupportWeaponShots;
	public List<List<int>> firedUponByDefenderUnit;
	public List<List<int>> firedUponByDefenderSupportWeapon;

	// Hexside and Direction values are enum values of type HexSide / Direction
	public List<List<int>> bypassedHexSides;   
	/// <summary>
	/// One entry per Bypass call rather than per step, so its indexes do not line up with path.
	/// </summary>
	public List<int> bypassDirections;
	public List<int> unitIDs;
	public List<int> locationIDs;
	/// <summary>
	/// Holds origin, road and target location IDs, three per Dash call; Move clears it, while other
	/// actions leave earlier entries in place.
	/// </summary>
	public List<int> dashLocations;

	[XmlIgnore]
	private List<Unit> units;		// Set upon initialization from unitIds
	[XmlIgnore]
	private List<Location> path;	// Set upon initialization from path locations;

	public MovingStack() : base() {
	}

	public MovingStack(Location startingLocation_) : base() {
		// The leading 0 pairs with the starting location in locationIDs and the first empty entry
		// in bypassedHexSides, keeping index 0 of each on the start.
		mfSpent = new List<float>();
		mfSpent.Add(0);

		smokePlacedMF = 0;
		nonMovementMF = 0;

		firedUponByDefenderUnit = new List<List<int>>();
		firedUponByDefenderUnitShots = new List<List<int>>();
		firedUponByDefenderSupportWeapon = new List<List<int>>();
		firedUponByDefenderSupportWeaponShots = new List<List<int>>();

		bypassedHexSides = new List<List<int>>();
		bypassDirections = new List<int>();
		dashLocations = new List<int>();

		unitIDs = new List<int>();
		locationIDs = new List<int>();
		locationIDs.Add(startingLocation_.id);

		bypassedHexSides.Add(new List<int>());
	}
	public override void IsInitialized() {
		base.IsInitialized();
		// units and path are not serialized, so they are rebuilt here from the ID lists; IDs that
		// do not resolve to a Unit are skipped, which can leave units shorter than unitIDs.
		units = new List<Unit>();
		path = new List<Location>();
		foreach (int lId in locationIDs) {
			path.Add(ww2t.map.locationByID[lId]);
		}
		foreach (int uId in unitIDs) {
			Unit u = ww2t.scenario.GetCounterByID(uId) as Unit;
			if (u != null) {
				units.Add(u);
			}
		}
	}
	public override void Remove() {
		base.Remove();
	}
	public void AddUnit(Unit u) {
		units.Add(u);
		unitIDs.Add(u.id);
	}
	public void RemoveUnit(Unit u) {
		units.Remove(u);
		unitIDs.Remove(u.id);
		// Emptying the stack only clears the displayed path; the recorded path and MF lists are
		// kept.
		if (units.Count == 0) {
			Clear();
		}
	}
	/// <summary>
	/// True if at least one Infantry unit is neither broken nor pinned; non-infantry units never
	/// make it true.
	/// </summary>
	public bool ContainsMoveableUnits() {
		bool contains = false;
		foreach (Unit u in units) {
			if (u.Is(typeof(Infantry))) {
				Infantry inf = (Infantry)u;
				if (!inf.isBroken && !inf.isPinned) {
					contains = true;
					break;
				}
			}
		}
		return contains;
	}
	/// <summary>
	/// A stack with no units counts as a dummy stack, since the loop never runs and the flag stays
	/// true.
	/// </summary>
	public bool IsDummyStack() {
		bool isDummyStack = true;
		foreach (Unit u in units) {
			if (!u.Is(typeof(Dummy))) {
				isDummyStack = false;
				break;
			}
		}
		return isDummyStack;
	}
	public List<Unit> GetUnits() {
		return units;
	}
	public float GetMaxMFRemaining() {
		// 1000 is a starting value for the minimum: units with 4 and 6 MF give 4, and with no
		// units the 1000 survives and 0 is returned.
		float maxMFRemaining = 1000;
		foreach (Unit u in units) {
			maxMFRemaining = Mathf.Min(maxMFRemaining, u.GetMFWithWouldBeBonuses());
		}
		if (maxMFRemaining == 1000) {
			maxMFRemaining = 0;
		}
		return maxMFRemaining;
	}
	public bool HasSpentNonMovementMFOnly() {
		bool hasSpentNonMovementMFOnly = false;
		// Count 2 means one step after the starting 0 entry; e.g. a single PlaceSmoke of 1 MF
		// leaves mfSpent [0,1] and nonMovementMF 1, giving true.
		if (GetLastMFSpent() == nonMovementMF && mfSpent.Count == 2) {
			hasSpentNonMovementMFOnly = true;
		}
		return hasSpentNonMovementMFOnly;
	}
	public void SyncUnits(List<Unit> unitList) {
		// First adds in-play units that are missing, then removes units no longer listed or no
		// longer in play; the removal loop walks a ToArray copy because RemoveUnit changes units.
		foreach (Unit u in unitList) {
			if (!units.Contains(u) && u.IsInPlay()) {
				AddUnit(u);
			}
		}
		foreach (Unit u in units.ToArray()) {
			if (!unitList.Contains(u) || !u.IsInPlay()) {
				RemoveUnit(u);
			}
		}
		// Also covers a stack that was already empty, where RemoveUnit was never called.
		if (units.Count == 0) {
			Clear();
		}
	}	
	public List<Location> GetPath() {
		return path;
	}
	public void Bypass(Location location, List<HexSide> hexSides, int direction, float mf) {
		AdvanceBypassList();
		bypassDirections.Add(direction);
		// The entry just opened by AdvanceBypassList; each hexside is stored as its direction cast
		// to int.
		List<int> hsInt = bypassedHexSides[bypassedHexSides.Count - 1];
		foreach (HexSide hs in hexSides) {
			hsInt.Add((int)hs.direction);
		}
		MoveInternal(location, mf);
	}
	public void Dash(Location originLocation, Location roadLocation, Location dashTargetLocation, float mf) {
		AdvanceBypassList();
		// All three dash IDs are recorded, but the path only advances to roadLocation.
		dashLocations.Add(originLocation.id);
		dashLocations.Add(roadLocation.id);
		dashLocations.Add(dashTargetLocation.id);
		MoveInternal(roadLocation, mf);
	}
	public void Move(Location location, float mf) {
		AdvanceBypassList();
		// Clearing here makes HasDashedDuringLastMove false after a plain move.
		dashLocations.Clear();
		MoveInternal(location, mf);
	}
	public void Search(Location location, float mf) {
		AdvanceBypassList();
		MoveInternal(location, mf);
	}
	public void PlaceSmoke(Location location, float mf) {
		AdvanceBypassList();
		// Smoke and support-weapon recovery add to nonMovementMF, which HasSpentNonMovementMFOnly
		// compares against.
		smokePlacedMF += mf;
		nonMovementMF += mf;
		MoveInternal(location, mf);
	}
	public void RecoverSW(Location location, float mf) {
		AdvanceBypassList();
		nonMovementMF += mf;
		MoveInternal(location, mf);
	}
	public void PlaceDC(Location location, Location targetLocation, float mf) {
		AdvanceBypassList();
		MoveInternal(location, mf);
	}
	public void Advance(Location location, float mf) {
		AdvanceBypassList();
		// The event is built before MoveInternal so GetLastLocation is still the origin.
		ShowEvent("Advance " + GetLastLocation().hex.x + "," + GetLastLocation().hex.y + " to " + location.hex.x + "," + location.hex.y, location, mf);
		MoveInternal(location, mf);
	}
	private void MoveInternal(Location location, float mf) {
		path.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mf);
		AdvanceFiredUponLists();
		vM.Display("ShowMovingStackPath", this);
		// After each step, broken defender infantry next to the new location is tested for DM.
		TestForBrokenUnitsADJACENTToBecomeDM();
	}
	private void AdvanceBypassList() {
		bypassedHexSides.Add(new List<int>());
	}
	private void AdvanceFiredUponLists() {
		firedUponByDefenderUnit.Add(new List<int>());
		firedUponByDefenderUnitShots.Add(new List<int>());
		firedUponByDefenderSupportWeapon.Add(new List<int>());
		firedUponByDefenderSupportWeaponShots.Add(new List<int>());
	}
	/// <summary>
	/// Unlike MoveInternal this opens no new fired-upon entries and runs no DM test, so a later
	/// FiredUponBy records into the previous step's entry.
	/// </summary>
	public void Rout(Location location, float mf) {
		AdvanceBypassList();
		Location lastLoc = GetLastLocation();
		path.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mf);
		ShowEvent("Rout " + lastLoc.hex.x + "," + lastLoc.hex.y + " to " + location.hex.x + "," + location.hex.y, location, mf);
		vM.Display("ShowMovingStackPath", this);
	}
	public void LowCrawl(Location location, float mf) {
		AdvanceBypassList();
		Location lastLoc = GetLastLocation();
		path.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mf);
		ShowEvent("Low Crawl " + lastLoc.hex.x + "," + lastLoc.hex.y + " to " + location.hex.x + "," + location.hex.y, location, mf);
		vM.Display("ShowMovingStackPath", this);
	}
	/// <summary>
	/// Builds a two-line event: the movement text, the acting side's nationality and the MF, then
	/// the ID of each unit in the stack.
	/// </summary>
	private void ShowEvent(string movementType, Location l, float mf) {
		ViewEvent ve = new ViewEvent(l);
		ve.AddLine();
		ve.AddValue(movementType, Color.black);
		ve.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.actor), Color.blue);
		ve.AddValue(mf.ToString() + " MF", Color.red);
		ve.AddLine();
		ve.AddValue("Units");
		foreach (Unit u in units) {
			ve.AddValue(" #" + u.id, Color.magenta);
		}
		ww2t.game.vM.Display("ShowEvent", ve);
	}
	private void TestForBrokenUnitsADJACENTToBecomeDM() {
		// Tests locations in the surrounding ring of hexes that are ADJACENT to the last location,
		// plus the locations directly above or below through stairwells.
		Location loc = path[path.Count - 1];
		List<HexCubeCoord> ringHCs = HexCubeCoord.RING(loc.hex.cubeCoord, 1);
		foreach (HexCubeCoord hc in ringHCs) {
			Hex h = ww2t.map.GetHexByCubeCoord(hc.x, hc.y, hc.z);
			if (h != null) {
				foreach (Location l in h.locations) {
					if (l.IsADJACENT(loc)) {
						TestInfantryInLocationToBecomeDM(l);
					}
				}
			}
		}
		if (loc.HasStairwellUp()) {
			TestInfantryInLocationToBecomeDM(loc.hex.GetLocationByTypeAndLevel(loc.type, loc.level + 1));
		}
		if (loc.HasStairwellDown()) {
			TestInfantryInLocationToBecomeDM(loc.hex.GetLocationByTypeAndLevel(loc.type, loc.level - 1));
		}
	}
	private void TestInfantryInLocationToBecomeDM(Location l) {
		List<Unit> units = l.GetUnits(ww2t.scenario.defender);
		foreach (Unit u in units) {
			if (u.Is(typeof(Infantry))) {
				Infantry inf = (Infantry)u;
				// Only broken Infantry not already in Desperation Morale is set to DM; other unit
				// types are ignored.
				if (inf.isBroken && !inf.isDesperationMorale) {
					inf.DM();
					vM.Log("Enemy Infantry #" + inf.id + " ADJACENT became DM again");
				}
			}
		}
	}
	public void EndMove() {
		hasMoveEnded = true;

		// The first unit found in an external or base location fixes centerLocation and the
		// opposing side, so every such unit is moved to that unit's hex center.
		bool unitsEnteredExternalLocation = false;
		Location centerLocation = null;
		string owner = string.Empty;
		foreach (Unit u in units) {
			if (u.location.type == Location.TYPE_EXTERNAL || u.location.type == Location.TYPE_BASE) {
				if (!unitsEnteredExternalLocation) {
					unitsEnteredExternalLocation = true;
					centerLocation = u.location.hex.GetLocation(Location.TYPE_CENTER);
					owner = ww2t.scenario.GetOtherSide(u.owner);
				}
				u.SetLocation(centerLocation);
			}
			u.EndMove();
			u.Refresh();
		}
		// Concealed units of the opposing side in that center location lose concealment.
		if (unitsEnteredExternalLocation) {
			foreach (Unit u in centerLocation.GetUnits(owner)) {
				if (u.IsConcealed()) {
					u.Unconceal();
					u.Refresh();
					ww2t.game.vM.Log("Unit # " + u.id + " loses its concealment due to Bypassing unit ending its move in same Location");
				}
			}
		}
	}
	public Location GetLastLocation() {
		return path[path.Count - 1];
	}
	public bool IsOffboard() {
		return GetLastLocation().terrain.Is(typeof(Offboard));
	}
	public float GetLastMFSpent() {
		return mfSpent[mfSpent.Count - 1];
	}
	/// <summary>
	/// ix indexes both bypassedHexSides and path, relying on their alignment; each direction is
	/// turned back into a HexSide of the hex at that path position.
	/// </summary>
	public List<HexSide> GetBypassedHexSides(int ix) {
		List<HexSide> newHexSides = new List<HexSide>();
		foreach (int i in bypassedHexSides[ix]) {
			newHexSides.Add(path[ix].hex.GetHexSideByDirection((Direction)i));
		}
		return newHexSides;
	}
	public Direction GetDirectionOfLastBypassedHexSide() {
		// The last entry must hold at least one hexside; an empty one makes the index -1 and
		// throws ArgumentOutOfRangeException.
		List<int> hsIx = bypassedHexSides[bypassedHexSides.Count - 1];
		return (Direction)(hsIx[hsIx.Count - 1]);
	}
	public int GetDirectionOfLastBypass() {
		return  bypassDirections[bypassDirections.Count - 1];
	}
	public bool HasBypassedDuringLastMove() {
		// Every action opens a new empty entry, so this is true only when the latest action was a
		// Bypass.
		return bypassedHexSides[bypassedHexSides.Count - 1].Count > 0 ? true : false;
	}
	public bool HasDashedDuringLastMove() {
		return dashLocations.Count > 0 ? true : false;
	}
	public List<int> GetBypassedHexSidesOfLastMove() {
		return bypassedHexSides[bypassedHexSides.Count-1];
	}
	public void FiredUponBy(Unit u) {
		// Records a shot against the latest step: a new unit is appended with count 0, then the
		// count is incremented, e.g. two calls for unit 7 give IDs [7] and shots [2].
		int lastEntry = firedUponByDefenderUnit.Count - 1;
		List<int> units = firedUponByDefenderUnit[lastEntry];
		int shots = 0;
		if (units.Contains(u.id)) {
			shots = firedUponByDefenderUnitShots[lastEntry][units.IndexOf(u.id)];
		}
		else {
			units.Add(u.id);
			firedUponByDefenderUnitShots[lastEntry].Add(0);
		}
		shots++;
		firedUponByDefenderUnitShots[lastEntry][units.IndexOf(u.id)] = shots;
	}
	public void FiredUponBy(SupportWeapon sw) {
		int lastEntry = firedUponByDefenderSupportWeapon.Count - 1;
		List<int> supportWeapons = firedUponByDefenderSupportWeapon[lastEntry];
		int shots = 0;
		if (supportWeapons.Contains(sw.id)) {
			shots = firedUponByDefenderSupportWeaponShots[lastEntry][supportWeapons.IndexOf(sw.id)];
		}
		else {
			supportWeapons.Add(sw.id);
			firedUponByDefenderSupportWeaponShots[lastEntry].Add(0);
		}
		shots++;
		firedUponByDefenderSupportWeaponShots[lastEntry][supportWeapons.IndexOf(sw.id)] = shots;
	}
	/// <summary>
	/// Returns 0 for a unit that has not fired at the latest step.
	/// </summary>
	public int GetShotsFiredByDefender(Unit u) {
		int shots = 0;
		int lastEntry = firedUponByDefenderUnit.Count - 1;
		List<int> units = firedUponByDefenderUnit[lastEntry];
		if (units.Contains(u.id)) {
			shots = firedUponByDefenderUnitShots[lastEntry][units.IndexOf(u.id)];
		}
		return shots;
	}
	public int GetShotsFiredByDefender(SupportWeapon sw) {
		int shots = 0;
		int lastEntry = firedUponByDefenderSupportWeapon.Count - 1;
		List<int> supportWeapons = firedUponByDefenderSupportWeapon[lastEntry];
		if (supportWeapons.Contains(sw.id)) {
			shots = firedUponByDefenderSupportWeaponShots[lastEntry][supportWeapons.IndexOf(sw.id)];
		}
		return shots;
	}
	public void Clear() {
		// Only tells the view to hide the path; no recorded data is reset.
		vM.Display("ClearMovingStackPath", this);
	}
	public void Refresh() {
		vM.Display("ShowMovingStackPath", this);
	}
}

/// <summary>
/// Holds a stack and flags describing it, all false and the stack null by default; nothing here
/// sets them.
/// </summary>
public class MovingStackQuery {

	public MovingStack movingStack;
	public bool containsNewUnit;
	public bool containsOldUnit;
	public bool isSameStack;
	public bool isSubStack;
	public bool isSubStackButOnlyWithoutUnitsIncapableOfMovement;
	public bool hasSpentNonMovementMFOnly;

	public MovingStackQuery() {
		this.movingStack = null;
		this.containsNewUnit = false;
		this.containsOldUnit = false;
		this.isSameStack = false;
		this.isSubStack = false;
		this.isSubStackButOnlyWithoutUnitsIncapableOfMovement = false;
		this.hasSpentNonMovementMFOnly = false;
	}
}
