/// <summary>
/// Integer coordinate pair with value equality, so two instances with equal x and y match as
/// dictionary keys.
/// </summary>
public class KeyPair {

    public int x;
    public int y;

    public KeyPair() {
    }

    public KeyPair(int x_, int y_) {
        x = x_;
        y = y_;
    }

    public override int GetHashCode() {
        // Shifting y by 16 bits keeps small pairs apart: (3, 2) hashes to 3 ^ 131072 = 131075.
        return x ^ (y << 16);
    }

    public override bool Equals(object obj) {
        KeyPair other = obj as KeyPair;
        return other != null && other.x == x && other.y == y;
    }
}

public class LocKeyPair {

    public Location from;
    public Location to;

    public LocKeyPair(Location from_, Location to_) {
        from = from_;
        to = to_;
    }

    public override int GetHashCode() {
        // Shifting the to hash makes the result depend on the order of the two locations.
        return from.GetHashCode() ^ (to.GetHashCode() << 1);
    }

    public override bool Equals(object obj) {
        LocKeyPair other = obj as LocKeyPair;
        return other != null && other.from == from && other.to == to;
    }
}
