/*
 * Tests segments p1–p2 and q1–q2 for a crossing and writes the point to intersection, which is
 * left unchanged when false is returned.
 */
using UnityEngine;

public static class LineIntersection {

    public static bool DoIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2, ref Vector2 intersection) {
        Vector2 r = p2 - p1;
        Vector2 s = q2 - q1;
        float denominator = r.x * s.y - r.y * s.x;
        // A zero cross product means the segments are parallel or collinear, and both count as no
        // intersection.
        if (denominator == 0f) {
            return false;
        }
        Vector2 qp = q1 - p1;
        float t = (qp.x * s.y - qp.y * s.x) / denominator;
        float u = (qp.x * r.y - qp.y * r.x) / denominator;
        // t and u must both lie in 0 to 1 for the point to be on both segments; endpoints count.
        if (t < 0f || t > 1f || u < 0f || u > 1f) {
            return false;
        }
        intersection = p1 + r * t;
        return true;
    }
}
