/*
 * Loads small_map into the scenario editor and checks terrain, obstacle heights, the terrain
 * colliders and line of sight. LoadSmallMap puts the loaded map on game.ww2t.map and passes it to
 * Add. LOS builds a LineOfSight from the center location at a chosen level of one hex to the
 * default location of another. The fourth LineOfSight argument is true in every call here.
 */
using UnityEngine;
using Xunit;

public class MapTests {

	static Map LoadSmallMap() {
		Game game = StartTests.Start();
		Program.Do("click Edit Scenario");
		// The loaded map replaces game.ww2t.map, and tests read it back from there.
		game.ww2t.map = Map.LoadMap("small_map", game.vM);
		game.ww2t.Add(game.ww2t.map);
		return game.ww2t.map;
	}

	/// <summary>
	/// fromLevel chooses the level of the TYPE_CENTER location at the start. The target is always
	/// the hex's GetLocation().
	/// </summary>
	static LineOfSight LOS(Map map, int fromX, int fromY, int fromLevel, int toX, int toY, bool doFireLaneHindranceRulesApply = false) {
		Location from = map.GetHex(fromX, fromY).GetLocationByTypeAndLevel(Location.TYPE_CENTER, fromLevel);
		return new LineOfSight(map.ww2t, from, map.GetHex(toX, toY).GetLocation(), true, doFireLaneHindranceRulesApply);
	}

	[Fact]
	public void MapLoadsFromItsFileWithTerrainLevelsAndColliders() {
		Map map = LoadSmallMap();
		// The count of 48 includes offboard hexes such as (0,3).
		Assert.Equal(48, map.GetHexagons().Count);
		Assert.True(map.GetHex(0, 3).IsOffboard());
		Assert.True(map.GetHex(1, 3).GetTerrain().Is(typeof(OpenGround)));
		Assert.True(map.GetHex(2, 2).IsWood());
		Assert.True(map.GetHex(3, 2).IsGrain());
		Assert.True(map.GetHex(4, 3).IsRoad() && map.GetHex(4, 3).IsOpenGroundForMovement());
		Assert.True(map.GetHex(5, 2).IsOrchard());
		Assert.True(map.GetHex(6, 1).GetLocationByTypeAndLevel(Location.TYPE_CENTER, 1).terrain.Is(typeof(StoneBuilding)));
		// A stone building at (6,1) gives an obstacle height of 2; the wooden building at (6,2)
		// gives 1.
		Assert.Equal(2f, map.GetHex(6, 1).GetObstacleHeight());
		Assert.True(map.GetHex(6, 2).GetTerrain().Is(typeof(WoodBuilding)));
		Assert.Equal(1f, map.GetHex(6, 2).GetObstacleHeight());
		// A zero-direction raycast samples the collider at a point offset by (20, 40) from the
		// hex's worldPos. Only the map terrain layer bit is set in the mask. The collider that is
		// hit must point back to the hex's location.
		RaycastHit2D hit = Physics2D.Raycast(map.GetHex(2, 2).worldPos + new Vector2(20f, 40f), Vector2.zero, 500f, 1 << Game.LAYER_MASK_MAP_TERRAIN);
		Assert.Same(map.GetHex(2, 2).GetLocation(), hit.transform.GetComponent<TerrainLinecastIdentifier>().location);
	}

	[Fact]
	public void LOSAcrossOpenGroundIsClear() {
		LineOfSight los = LOS(LoadSmallMap(), 1, 0, 0, 1, 5);
		Assert.True(los.hasLOS);
		Assert.Equal(0f, los.hindranceDRM);
	}

	[Fact]
	public void LOSThroughWoodCarriesTheHindranceButNotForAFireLane() {
		Map map = LoadSmallMap();
		// The same line with the fire lane flag set keeps LOS and drops the wood hindrance to 0.
		Assert.Equal(1f, LOS(map, 2, 0, 0, 2, 4).hindranceDRM);
		LineOfSight fireLane = LOS(map, 2, 0, 0, 2, 4, true);
		Assert.True(fireLane.hasLOS);
		Assert.Equal(0f, fireLane.hindranceDRM);
	}

	[Fact]
	public void LOSPassingBesideAHexCornerIsClear() {
		Map map = LoadSmallMap();
		// Locations are looked up by id here. This line is clear but still carries one hindrance.
		LineOfSight los = new LineOfSight(map.ww2t, map.GetLocationByID(57), map.GetLocationByID(22), true, false);
		Assert.True(los.hasLOS);
		Assert.Equal(1f, los.hindranceDRM);
	}

	[Fact]
	public void LOSBehindABuildingIsBlocked() {
		Map map = LoadSmallMap();
		LineOfSight los = LOS(map, 6, 1, 0, 6, 4);
		Assert.False(los.hasLOS);
		// The blocking location is recorded as the location of (6,2).
		Assert.Same(map.GetHex(6, 2).GetLocation(), los.obstacleLocation);
	}

	[Fact]
	public void HigherLocationSeesOverALowerBuildingButNotIntoItsBlindHex() {
		Map map = LoadSmallMap();
		// From level 1 of (6,1), the view reaches (6,5) but not (6,3).
		Assert.True(LOS(map, 6, 1, 1, 6, 5).hasLOS);
		Assert.False(LOS(map, 6, 1, 1, 6, 3).hasLOS);
	}
}
