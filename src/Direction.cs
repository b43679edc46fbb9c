/// <summary>
/// Direction enums: six hex-side directions, six vertex directions, and location and CA variants
/// that add Same, Up and Down, or Up and Down.
/// </summary>
public enum Direction {
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest
}

public enum VertexDirection {
    NorthWest,
    NorthEast,
    East,
    SouthEast,
    SouthWest,
    West
}

public enum LocationDirection {
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest,
    Same,
    Up,
    Down
}

public enum CADirection {
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest,
    Up,
    Down
}
