/*
 * Cube coordinates for hexes, where coordinates built from offset (x, y) satisfy x + y + z = 0,
 * plus conversion back to offset form. Equality and hashing let them serve as dictionary keys, and
 * the class also computes distance, rings and neighbours. The six unit direction vectors are
 * stored in one fixed order, and RING and NEIGHBOURS walk that order by index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HexCubeCoord {

    public int x;
    public int y;
    public int z;

    public HexCubeCoord(int x_, int y_, int z_) {
        x = x_;
        y = y_;
        z = z_;
    }

    /// <summary>
    /// Converts offset (x, y) to cube form. Subtracting x's parity makes x even, so the integer
    /// division is exact. Example: (3, 2) gives z = 2 - 1 = 1 and y = -3 - 1 = -4, that is (3, -4,
    /// 1).
    /// </summary>
    public HexCubeCoord(int x_, int y_) {
        x = x_;
        z = y_ - (x_ - x_ % 2) / 2;
        y = -x_ - z;
    }

    public static HexCubeCoord NORTH = new HexCubeCoord(0, 1, -1);
    public static HexCubeCoord NORTH_EAST = new HexCubeCoord(1, 0, -1);
    public static HexCubeCoord SOUTH_EAST = new HexCubeCoord(1, -1, 0);
    public static HexCubeCoord SOUTH = new HexCubeCoord(0, -1, 1);
    public static HexCubeCoord SOUTH_WEST = new HexCubeCoord(-1, 0, 1);
    public static HexCubeCoord NORTH_WEST = new HexCubeCoord(-1, 1, 0);

    public static Dictionary<HexCubeCoord, Direction> DIRECTIONS = new Dictionary<HexCubeCoord, Direction>() {
        { NORTH, Direction.North },
        { NORTH_EAST, Direction.NorthEast },
        { SOUTH_EAST, Direction.SouthEast },
        { SOUTH, Direction.South },
        { SOUTH_WEST, Direction.SouthWest },
        { NORTH_WEST, Direction.NorthWest }
    };

    public static HexCubeCoord[] CUBE_DIRECTIONS = new HexCubeCoord[] {
        NORTH, NORTH_EAST, SOUTH_EAST, SOUTH, SOUTH_WEST, NORTH_WEST
    };

    /// <summary>
    /// Inverse of the two-argument constructor: (3, -4, 1) gives 1 + (3 - 1)/2 = 2, back to (3, 2).
    /// </summary>
    public static KeyPair GetXYCoords(HexCubeCoord coord) {
        return new KeyPair(coord.x, coord.z + (coord.x - Mathf.Abs(coord.x) % 2) / 2);
    }

    /// <summary>
    /// Equal coordinates always produce equal hashes, which lookups in DIRECTIONS rely on.
    /// </summary>
    public override int GetHashCode() {
        return x ^ y ^ z;
    }

    /// <summary>
    /// An argument of another type throws InvalidCastException, which is caught, and the result is
    /// false.
    /// </summary>
    public override bool Equals(object obj) {
        bool equal = false;
        try {
            HexCubeCoord other = (HexCubeCoord)obj;
            if (other.x == x && other.y == y && other.z == z) {
                equal = true;
            }
        } catch (InvalidCastException e) {
            Game.DefNull(e);
        }
        return equal;
    }

    /// <summary>
    /// Half the sum of the axis differences: from (0,0,0) to (3,-4,1) it is (3+4+1)/2 = 4.
    /// </summary>
    public static float DISTANCE(HexCubeCoord a, HexCubeCoord b) {
        return (Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z)) / 2f;
    }

    public static HexCubeCoord SCALE(HexCubeCoord direction, int radius) {
        return new HexCubeCoord(direction.x * radius, direction.y * radius, direction.z * radius);
    }

    public static HexCubeCoord ADD(HexCubeCoord a, HexCubeCoord b) {
        return new HexCubeCoord(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static HexCubeCoord SUBTRACT(HexCubeCoord a, HexCubeCoord b) {
        return new HexCubeCoord(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    /// <summary>
    /// Starts radius steps north of center and walks six sides of radius steps each, where side i
    /// uses direction i+2 wrapped into 0..5. It yields 6*radius coordinates, and an empty list for
    /// radius 0. For radius 1, the first step goes from North via SouthEast to NorthEast.
    /// </summary>
    public static List<HexCubeCoord> RING(HexCubeCoord center, int radius) {
        List<HexCubeCoord> ring = new List<HexCubeCoord>();
        HexCubeCoord current = ADD(center, SCALE(CUBE_DIRECTIONS[0], radius));
        for (int side = 0; side < 6; side++) {
            for (int step = 0; step < radius; step++) {
                ring.Add(current);
                int dirIndex = side + 2;
                if (dirIndex > 5) {
                    dirIndex -= 6;
                }
                current = ADD(current, CUBE_DIRECTIONS[dirIndex]);
            }
        }
        return ring;
    }

    /// <summary>
    /// Returns the six neighbours in CUBE_DIRECTIONS order.
    /// </summary>
    public static List<HexCubeCoord> NEIGHBOURS(HexCubeCoord center) {
        List<HexCubeCoord> neighbours = new List<HexCubeCoord>();
        for (int i = 0; i < 6; i++) {
            neighbours.Add(ADD(center, CUBE_DIRECTIONS[i]));
        }
        return neighbours;
    }
}
