/*
 * Models one corner of a flat-topped hex. Six fixed offsets lie on a circle of radius 0.5 around a
 * hex centre. They are scaled by Map.SCALE and added to the owning hex's world position. Select
 * and Deselect only hand the vertex to the view manager. GetVertexOpposite renames a shared corner
 * from one hex's point of view to a neighbour's.
 */
using UnityEngine;

public class HexVertex
{
    public static Vector2 VERTEX_WORLD_POS_NORTH_WEST = new Vector2 (-0.25f, 0.4330127f);
    public static Vector2 VERTEX_WORLD_POS_NORTH_EAST = new Vector2 (0.25f, 0.4330127f);
    public static Vector2 VERTEX_WORLD_POS_EAST = new Vector2 (0.5f, 0.0f);
    public static Vector2 VERTEX_WORLD_POS_SOUTH_EAST = new Vector2 (0.25f, -0.4330127f);
    public static Vector2 VERTEX_WORLD_POS_SOUTH_WEST = new Vector2 (-0.25f, -0.4330127f);
    public static Vector2 VERTEX_WORLD_POS_WEST = new Vector2 (-0.5f, 0.0f);

    /// <summary>
    /// The constructor indexes this array with (int)VertexDirection, so the enum's integer values
    /// must follow this order: NorthWest at 0 through West at 5.
    /// </summary>
    public static Vector2[] VERTEX_WORLD_POSITIONS = new Vector2[6]
    {
        VERTEX_WORLD_POS_NORTH_WEST, VERTEX_WORLD_POS_NORTH_EAST, VERTEX_WORLD_POS_EAST, VERTEX_WORLD_POS_SOUTH_EAST, VERTEX_WORLD_POS_SOUTH_WEST, VERTEX_WORLD_POS_WEST
    };

    public VertexDirection direction;
    public Hex hex;
    public Vector2 worldPos;

    public HexVertex(Hex hex_, VertexDirection direction_)
    {
        hex = hex_;
        direction = direction_;

        // Example: for East, the offset (0.5, 0) times Map.SCALE is added to the hex centre, so
        // with a scale of 2 the vertex sits 1 unit to the right of hex.worldPos.
        worldPos = VERTEX_WORLD_POSITIONS[(int)direction] * Map.SCALE + hex.worldPos;
    }

    /// <summary>
    /// Both methods pass this vertex and the actor to the view manager reached through the hex, and
    /// nothing in the model changes.
    /// </summary>
    public void Deselect(string actor)
    {
        hex.GetWW2T().game.vM.Display("DeselectHexVertex", new object[] { this, actor });
    }

    public void Select(string actor)
    {
        hex.GetWW2T().game.vM.Display("SelectHexVertex", new object[] { this, actor });
    }

    public static VertexDirection GetVertexOpposite(Hex h1, Hex h2, VertexDirection v1)
    {
        // Each vertex touches h1 and two neighbouring hexes, and the cube-coordinate difference h2
        // − h1 picks which neighbour is meant. Any difference other than the one tested falls to
        // the else branch. Example: h1's NorthWest corner at (−0.25, 0.433) is at (−0.25, −0.433),
        // the SouthWest offset, seen from a hex centred 0.866 higher, and at (0.5, 0), East, seen
        // from one centred at (−0.75, 0.433). If v1 matches no case, the NorthWest default is
        // returned.
        VertexDirection vertexOpposite = VertexDirection.NorthWest;
        HexCubeCoord difference = HexCubeCoord.SUBTRACT(h2.cubeCoord, h1.cubeCoord);

        if (v1 == VertexDirection.NorthWest)
        {
            if (difference.Equals(HexCubeCoord.NORTH))
            {
                vertexOpposite = VertexDirection.SouthWest;
            }
            else
            {
                vertexOpposite = VertexDirection.East;
            }

        }
        else if (v1 == VertexDirection.NorthEast)
        {
            if (difference.Equals(HexCubeCoord.NORTH_EAST))
            {
                vertexOpposite = VertexDirection.West;
            }
            else
            {
                vertexOpposite = VertexDirection.SouthEast;
            }
        }
        else if (v1 == VertexDirection.East)
        {
            if (difference.Equals(HexCubeCoord.SOUTH_EAST))
            {
                vertexOpposite = VertexDirection.NorthWest;
            }
            else
            {
                vertexOpposite = VertexDirection.SouthWest;
            }
        }
        else if (v1 == VertexDirection.SouthEast)
        {
            if (difference.Equals(HexCubeCoord.SOUTH))
            {
                vertexOpposite = VertexDirection.NorthEast;
            }
            else
            {
                vertexOpposite = VertexDirection.West;
            }
        }
        else if (v1 == VertexDirection.SouthWest)
        {
            if (difference.Equals(HexCubeCoord.SOUTH_WEST))
            {
                vertexOpposite = VertexDirection.East;
            }
            else
            {
                vertexOpposite = VertexDirection.NorthWest;
            }
        }
        else if (v1 == VertexDirection.West)
        {
            if (difference.Equals(HexCubeCoord.NORTH_WEST))
            {
                vertexOpposite = VertexDirection.SouthEast;
            }
            else
            {
                vertexOpposite = VertexDirection.NorthEast;
            }
        }

        return vertexOpposite;
    }
}
