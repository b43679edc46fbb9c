/*
 * Marks a scene object as a location, hex side or hex vertex; type says which field applies.
 */
using UnityEngine;

public enum TerrainLinecastIdentifierType {
    Location,
    HexSide,
    HexVertex
}

public class TerrainLinecastIdentifier : MonoBehaviour {

    public TerrainLinecastIdentifierType type;
    public Location location;
    public HexSide hexSide;
    public HexVertex hexVertex;
}
