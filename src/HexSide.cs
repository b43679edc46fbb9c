/*
 * One edge of a hex: its direction and the terrain along it. Terrain is serialized by terrainID,
 * and Hex.IsInitialized restores the terrain object and the owning hex. Also sends selection
 * display messages and tests adjacency between sides and vertices numbered 0 to 5 around the hex,
 * where side d touches vertices d and d+1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class HexSide {

    public Direction direction;
    public int terrainID;

    [XmlIgnore]
    public Hex hex;

    [XmlIgnore]
    public Terrain2D terrain;

    public HexSide() {
    }

    public HexSide(Hex hex_, Direction direction_, Terrain2D terrain_) {
        terrainID = terrain_.terrainID;
        hex = hex_;
        direction = direction_;
        terrain = terrain_;
    }

    public void Deselect(string actor) {
        hex.GetWW2T().game.vM.Display("DeselectHexSide", new object[] { this, actor });
    }

    public void Select(string actor) {
        hex.GetWW2T().game.vM.Display("SelectHexSide", new object[] { this, actor });
    }

    /// <summary>
    /// Compares directions only. Sides are adjacent when their numbers differ by one, with 0 and 5
    /// counted as neighbours; two sides with the same direction are not adjacent.
    /// </summary>
    public bool IsAdjacent(HexSide otherHexSide) {
        bool adjacent = false;
        int own = (int)direction;
        int other = (int)otherHexSide.direction;
        if (own == 0 && other == 5) {
            adjacent = true;
        } else if (own == 5 && other == 0) {
            adjacent = true;
        } else if (Mathf.Abs(own - other) == 1) {
            adjacent = true;
        }
        return adjacent;
    }

    /// <summary>
    /// Vertex v touches side s when v equals s or s+1; a diff of -5 covers side 5 with vertex 0.
    /// </summary>
    public bool IsAdjacent(VertexDirection vertexDirection) {
        bool adjacent = false;
        int vertex = (int)vertexDirection;
        int side = (int)direction;
        int diff = vertex - side;
        if (side == vertex) {
            adjacent = true;
        } else if (diff == 1 || diff == -5) {
            adjacent = true;
        }
        return adjacent;
    }

    /// <summary>
    /// Side 5 yields vertices 5 and 0.
    /// </summary>
    public static List<VertexDirection> GetVertexDirections(int hexSideDirection) {
        List<VertexDirection> result = new List<VertexDirection>();
        result.Add((VertexDirection)hexSideDirection);
        int next = hexSideDirection + 1;
        if (next == 6) {
            next = 0;
        }
        result.Add((VertexDirection)next);
        return result;
    }
}
