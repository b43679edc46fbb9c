/*
 * Builds a new map in the map editor, saves it, reloads it and checks the hexes. NewMap checks the
 * toolbar before New Map is clicked and then runs the given edit lines. Sides lists the directions
 * of the hexsides that carry a given terrain object. Both tests read the results back through
 * game.ww2t.map.
 */
using System.Linq;
using Xunit;

public class MapEditorTests {

	static Game NewMap(params string[] lines) {
		Game game = StartTests.Start();
		Program.Do("click Edit Map");
		Assert.Equal(new[] { "Exit Map Editor", "Select Map", "New Map" }, StartTests.Buttons("Canvas/Layout/ToolBarNew"));
		Program.Do("click New Map");
		foreach (string line in lines) {
			Program.Do(line);
		}
		return game;
	}

	/// <summary>
	/// Returns the directions in the order of h.hexSides.
	/// </summary>
	static Direction[] Sides(Hex h, Terrain2D t) {
		return h.hexSides.Where(hs => hs.terrain == t).Select(hs => hs.direction).ToArray();
	}

	[Fact]
	public void NewMapIsEditedSavedAndReopenedAsSaved() {
		// Each hex is edited differently: (1,1) gets a building; (2,2) gets a road that is rotated
		// once; (3,3) gets a road and a building that are then removed; (1,2) gets a building
		// whose location is then removed. The map is then saved, closed and reloaded as 5x5.
		Game game = NewMap(
			"SelectHex True True True 1 1", "click Add Building",
			"SelectHex True True True 2 2", "click Add Road", "click Rotate",
			"SelectHex True True True 3 3", "click Add Road", "click Add Building", "click Remove Terrain",
			"SelectHex True True True 1 2", "click Add Building", "SelectHex True True True 1 2", "RemoveLocation True True True",
			"click Save Map", "click Close Map", "click Select Map", "click 5x5", "click Load");
		Map map = game.ww2t.map;
		Assert.True(map.GetHex(1, 1).IsBuilding());
		Assert.Equal(0.5f, map.GetHex(1, 1).GetLocation().height);
		Road road = (Road)map.GetHex(2, 2).GetTerrain();
		// After one Rotate, both the road's own directions and the hexsides that carry it are
		// NorthEast and SouthWest.
		Assert.Equal(new[] { Direction.NorthEast, Direction.SouthWest }, road.GetDirections());
		Assert.Equal(new[] { Direction.NorthEast, Direction.SouthWest }, Sides(map.GetHex(2, 2), road));
		// Removing terrain at (3,3) leaves open ground with a single location, even though two
		// terrains were added.
		Assert.True(map.GetHex(3, 3).IsOpenGroundForMovement());
		Assert.Single(map.GetHex(3, 3).locations);
		Assert.Single(map.GetHex(1, 2).locations);
		Assert.Equal(new[] { "Close Map", "Save Map" }, StartTests.Buttons("Canvas/Layout/ToolBarNew"));
		// After the reload no hex is selected, so AddRoad is refused with a message.
		Program.Do("AddRoad True True True dirtroad_0 0");
		Assert.Contains("No Hex selected", Program.Log());
		Program.Do("click Close Map");
		Program.Do("click Exit Map Editor");
		Assert.Null(game.ww2t.mapEditor);
		Assert.Contains("Edit Map", StartTests.Buttons("Canvas/Layout/GameBar"));
	}

	[Fact]
	public void BuildingOverSelectedHexesJoinsThemAtTheirCommonSide() {
		// SelectHexAdd adds (1,2) to the selection, so a single Add Building covers both hexes.
		Game game = NewMap("SelectHex True True True 1 1", "SelectHexAdd True True True 1 2", "click Add Building");
		Hex north = game.ww2t.map.GetHex(1, 1), south = game.ww2t.map.GetHex(1, 2);
		// Both hexes hold the same terrain object. Each hex has it only on the side that faces the
		// other hex.
		Assert.Same(north.GetTerrain(), south.GetTerrain());
		Assert.Equal(new[] { Direction.South }, Sides(north, north.GetTerrain()));
		Assert.Equal(new[] { Direction.North }, Sides(south, south.GetTerrain()));
	}
}
