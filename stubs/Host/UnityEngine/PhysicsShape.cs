// Stand-in for the Unity engine: the world-space shape of a collider (a box, a sphere or a capsule)
// and the exact geometry the Physics queries need: distance to a point, ray and sphere casts, and
// overlap with a box.

namespace UnityEngine
{
    /// <summary>
    /// Describes one collider's world-space volume as a box (center, rotation, half extents), a
    /// sphere (center, radius) or a capsule (segment a to b, radius), and builds most answers on
    /// Closest, the nearest-point query. Cast gives up when the origin already lies within the cast
    /// radius of the shape. Otherwise it runs a ray against the shape grown by that radius: a
    /// sphere or capsule just gets a larger radius, while a box becomes three boxes, each widened
    /// along one axis, plus twelve edge capsules, and the nearest entry wins. OverlapsBox tests a
    /// sphere by its center's distance to the box, a capsule by a ternary search for the segment's
    /// least distance, and two boxes by separating axes. SurfaceNormal picks the box face nearest
    /// the point, or the direction from the core for round shapes.
    /// </summary>
    internal struct PhysicsShape
    {
        enum Kind
        {
            Box,
            Sphere,
            Capsule,
        }

        Kind kind;
        Vector3 center;      // box, sphere
        Quaternion rotation; // box
        Vector3 half;        // box half extents
        Vector3 a;           // capsule segment
        Vector3 b;
        float radius;        // sphere, capsule

        internal static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            return new PhysicsShape { kind = Kind.Box, center = center, rotation = rotation, half = half };
        }

        internal static PhysicsShape Sphere(Vector3 center, float radius)
        {
            return new PhysicsShape { kind = Kind.Sphere, center = center, radius = radius };
        }

        internal static PhysicsShape Capsule(Vector3 a, Vector3 b, float radius)
        {
            return new PhysicsShape { kind = Kind.Capsule, a = a, b = b, radius = radius };
        }

        internal Bounds Bounds()
        {
            switch (kind)
            {
                case Kind.Sphere:
                    return new Bounds(center, Vector3.one * (2f * radius));
                case Kind.Capsule:
                    var around = new Bounds(a, Vector3.one * (2f * radius));
                    around.Encapsulate(new Bounds(b, Vector3.one * (2f * radius)));
                    return around;
                default:
                    Vector3 extents = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 axis = Axis(i) * half[i];
                        extents += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
                    }
                    return new Bounds(center, extents * 2f);
            }
        }

        Vector3 Axis(int i)
        {
            Vector3 unit = Vector3.zero;
            unit[i] = 1f;
            return rotation * unit;
        }

        /// <summary>The point of the shape nearest to p (p itself when inside), and the distance to it.</summary>
        internal float Closest(Vector3 p, out Vector3 nearest)
        {
            switch (kind)
            {
                case Kind.Sphere:
                    return RoundClosest(p, center, radius, out nearest);
                case Kind.Capsule:
                    return RoundClosest(p, SegmentClosest(a, b, p), radius, out nearest);
                default:
                    Vector3 local = Quaternion.Inverse(rotation) * (p - center);
                    Vector3 clamped = new Vector3(
                        Mathf.Clamp(local.x, -half.x, half.x),
                        Mathf.Clamp(local.y, -half.y, half.y),
                        Mathf.Clamp(local.z, -half.z, half.z));
                    nearest = center + rotation * clamped;
                    return (p - nearest).magnitude;
            }
        }

        static float RoundClosest(Vector3 p, Vector3 core, float r, out Vector3 nearest)
        {
            Vector3 away = p - core;
            float length = away.magnitude;
            if (length <= r)
            {
                nearest = p;
                return 0f;
            }
            nearest = core + away / length * r;
            return length - r;
        }

        static Vector3 SegmentClosest(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float sqr = ab.sqrMagnitude;
            if (sqr < 1e-12f)
            {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / sqr);
        }

        /// <summary>The outward normal at a point on the surface (for a box, of the face it lies on).</summary>
        internal Vector3 SurfaceNormal(Vector3 point, Vector3 fallback)
        {
            switch (kind)
            {
                case Kind.Sphere:
                    return Direction(point - center, fallback);
                case Kind.Capsule:
                    return Direction(point - SegmentClosest(a, b, point), fallback);
                default:
                    Vector3 local = Quaternion.Inverse(rotation) * (point - center);
                    int face = 0;
                    float best = float.NegativeInfinity;
                    for (int i = 0; i < 3; i++)
                    {
                        // how near the point is to the face on axis i (0 on the face)
                        float gap = Mathf.Abs(local[i]) - half[i];
                        if (gap > best)
                        {
                            best = gap;
                            face = i;
                        }
                    }
                    Vector3 normal = Vector3.zero;
                    normal[face] = local[face] >= 0f ? 1f : -1f;
                    return rotation * normal;
            }
        }

        static Vector3 Direction(Vector3 v, Vector3 fallback)
        {
            return v.sqrMagnitude > 1e-12f ? v.normalized : fallback;
        }

        /// <summary>
        /// How far a sphere of castRadius (0 for a ray) moves along the unit direction from origin before
        /// touching the shape, within maxDistance; false when it misses or starts touching it.
        /// </summary>
        internal bool Cast(Vector3 origin, Vector3 direction, float castRadius, float maxDistance, out float distance)
        {
            distance = float.PositiveInfinity;
            if (Closest(origin, out _) <= castRadius + 1e-6f)
            {
                return false;
            }
            double best = double.PositiveInfinity;
            switch (kind)
            {
                case Kind.Sphere:
                    best = RaySphere(origin, direction, center, radius + castRadius);
                    break;
                case Kind.Capsule:
                    best = RayCapsule(origin, direction, a, b, radius + castRadius);
                    break;
                default:
                    best = RayBox(origin, direction, half);
                    if (castRadius > 0f)
                    {
                        // the box grown by the radius is the union of three boxes grown along one
                        // axis each and of capsules round its twelve edges
                        for (int i = 0; i < 3; i++)
                        {
                            Vector3 grown = half;
                            grown[i] += castRadius;
                            best = Math.Min(best, RayBox(origin, direction, grown));
                        }
                        foreach (var edge in Edges())
                        {
                            best = Math.Min(best, RayCapsule(origin, direction, edge.Key, edge.Value, castRadius));
                        }
                    }
                    break;
            }
            if (double.IsInfinity(best) || best > maxDistance)
            {
                return false;
            }
            distance = (float)best;
            return true;
        }

        IEnumerable<KeyValuePair<Vector3, Vector3>> Edges()
        {
            for (int axis = 0; axis < 3; axis++)
            {
                int u = (axis + 1) % 3;
                int v = (axis + 2) % 3;
                for (int su = -1; su <= 1; su += 2)
                {
                    for (int sv = -1; sv <= 1; sv += 2)
                    {
                        Vector3 from = Vector3.zero;
                        from[u] = su * half[u];
                        from[v] = sv * half[v];
                        Vector3 to = from;
                        from[axis] = -half[axis];
                        to[axis] = half[axis];
                        yield return new KeyValuePair<Vector3, Vector3>(center + rotation * from, center + rotation * to);
                    }
                }
            }
        }

        /// <summary>Where a ray first enters this box's frame grown to the given half extents (slabs).</summary>
        double RayBox(Vector3 origin, Vector3 direction, Vector3 extents)
        {
            Quaternion toLocal = Quaternion.Inverse(rotation);
            Vector3 o = toLocal * (origin - center);
            Vector3 d = toLocal * direction;
            double enter = 0;
            double exit = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < -extents[i] || o[i] > extents[i])
                    {
                        return double.PositiveInfinity;
                    }
                    continue;
                }
                double t1 = (-extents[i] - o[i]) / d[i];
                double t2 = (extents[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit)
                {
                    return double.PositiveInfinity;
                }
            }
            return enter;
        }

        static double RaySphere(Vector3 origin, Vector3 direction, Vector3 c, float r)
        {
            Vector3 m = origin - c;
            double bHalf = Vector3.Dot(m, direction);
            double cTerm = (double)m.sqrMagnitude - (double)r * r;
            if (cTerm > 0 && bHalf > 0)
            {
                return double.PositiveInfinity;
            }
            double discriminant = bHalf * bHalf - cTerm;
            if (discriminant < 0)
            {
                return double.PositiveInfinity;
            }
            return Math.Max(0, -bHalf - Math.Sqrt(discriminant));
        }

        static double RayCapsule(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, float r)
        {
            double best = Math.Min(RaySphere(origin, direction, a, r), RaySphere(origin, direction, b, r));
            Vector3 axis = b - a;
            double length = axis.magnitude;
            if (length < 1e-9)
            {
                return best;
            }
            Vector3 unit = axis / (float)length;
            // the ray against the infinite cylinder, in the plane square to the axis
            Vector3 m = origin - a;
            Vector3 dPerp = direction - unit * Vector3.Dot(direction, unit);
            Vector3 mPerp = m - unit * Vector3.Dot(m, unit);
            double qa = Vector3.Dot(dPerp, dPerp);
            if (qa < 1e-12)
            {
                return best;
            }
            double qb = 2.0 * Vector3.Dot(dPerp, mPerp);
            double qc = Vector3.Dot(mPerp, mPerp) - (double)r * r;
            double discriminant = qb * qb - 4 * qa * qc;
            if (discriminant < 0)
            {
                return best;
            }
            double t = (-qb - Math.Sqrt(discriminant)) / (2 * qa);
            if (t < 0)
            {
                return best;
            }
            double along = Vector3.Dot(m + direction * (float)t, unit);
            if (along >= 0 && along <= length)
            {
                best = Math.Min(best, t);
            }
            return best;
        }

        /// <summary>Whether this shape and a box (center, half extents, rotation) overlap.</summary>
        internal bool OverlapsBox(Vector3 boxCenter, Vector3 boxHalf, Quaternion boxRotation)
        {
            PhysicsShape box = Box(boxCenter, boxRotation, boxHalf);
            switch (kind)
            {
                case Kind.Sphere:
                    return box.Closest(center, out _) <= radius;
                case Kind.Capsule:
                    return box.SegmentDistance(a, b) <= radius;
                default:
                    return BoxesOverlap(this, box);
            }
        }

        /// <summary>The least distance from a segment to this box; convex along the segment, so found by ternary search.</summary>
        float SegmentDistance(Vector3 from, Vector3 to)
        {
            double low = 0;
            double high = 1;
            for (int i = 0; i < 60; i++)
            {
                double m1 = low + (high - low) / 3;
                double m2 = high - (high - low) / 3;
                if (Closest(Vector3.LerpUnclamped(from, to, (float)m1), out _) <= Closest(Vector3.LerpUnclamped(from, to, (float)m2), out _))
                {
                    high = m2;
                }
                else
                {
                    low = m1;
                }
            }
            return Closest(Vector3.LerpUnclamped(from, to, (float)((low + high) / 2)), out _);
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        static bool BoxesOverlap(PhysicsShape p, PhysicsShape q)
        {
            var axes = new List<Vector3>();
            for (int i = 0; i < 3; i++)
            {
                axes.Add(p.Axis(i));
                axes.Add(q.Axis(i));
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Vector3 cross = Vector3.Cross(p.Axis(i), q.Axis(j));
                    if (cross.sqrMagnitude > 1e-10f)
                    {
                        axes.Add(cross.normalized);
                    }
                }
            }
            Vector3 between = q.center - p.center;
            foreach (Vector3 axis in axes)
            {
                if (Mathf.Abs(Vector3.Dot(between, axis)) > p.Reach(axis) + q.Reach(axis))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>How far a box reaches from its center along an axis.</summary>
        float Reach(Vector3 axis)
        {
            float reach = 0f;
            for (int i = 0; i < 3; i++)
            {
                reach += half[i] * Mathf.Abs(Vector3.Dot(Axis(i), axis));
            }
            return reach;
        }
    }
}
