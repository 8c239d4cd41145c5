// Stand-in for the physics engine's geometry: spheres, capsules and oriented boxes in world space.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A solid in world space: either a segment swept by a radius (a sphere when both ends meet,
    /// else a capsule) or an oriented box.
    /// </summary>
    internal struct Shape
    {
        internal bool IsBox;
        internal Vector3 P0;
        internal Vector3 P1;
        internal float Radius;
        internal Vector3 AxisX;
        internal Vector3 AxisY;
        internal Vector3 AxisZ;
        internal Vector3 Half;

        internal static Shape Sphere(Vector3 center, float radius) => Capsule(center, center, radius);

        internal static Shape Capsule(Vector3 p0, Vector3 p1, float radius) =>
            new Shape { P0 = p0, P1 = p1, Radius = Mathf.Abs(radius) };

        internal static Shape Box(Vector3 center, Quaternion rotation, Vector3 halfExtents) =>
            new Shape
            {
                IsBox = true,
                P0 = center,
                P1 = center,
                AxisX = rotation * Vector3.right,
                AxisY = rotation * Vector3.up,
                AxisZ = rotation * Vector3.forward,
                Half = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z))
            };

        internal Vector3 Center => IsBox ? P0 : (P0 + P1) * 0.5f;

        /// <summary>The smallest half-thickness, which bounds how far a sub-step may move the shape.</summary>
        internal float Thickness => IsBox ? Mathf.Min(Half.x, Mathf.Min(Half.y, Half.z)) : Radius;

        internal Shape Translated(Vector3 offset)
        {
            Shape moved = this;
            moved.P0 += offset;
            moved.P1 += offset;
            return moved;
        }

        internal Bounds Bounds
        {
            get
            {
                var bounds = new Bounds();

                if (IsBox)
                {
                    var extents = new Vector3(
                        Mathf.Abs(AxisX.x) * Half.x + Mathf.Abs(AxisY.x) * Half.y + Mathf.Abs(AxisZ.x) * Half.z,
                        Mathf.Abs(AxisX.y) * Half.x + Mathf.Abs(AxisY.y) * Half.y + Mathf.Abs(AxisZ.y) * Half.z,
                        Mathf.Abs(AxisX.z) * Half.x + Mathf.Abs(AxisY.z) * Half.y + Mathf.Abs(AxisZ.z) * Half.z);
                    bounds.SetMinMax(P0 - extents, P0 + extents);
                }
                else
                {
                    Vector3 r = Vector3.one * Radius;
                    bounds.SetMinMax(Vector3.Min(P0, P1) - r, Vector3.Max(P0, P1) + r);
                }

                return bounds;
            }
        }

        /// <summary>Projects the solid on an axis: the interval it covers.</summary>
        internal void Project(Vector3 axis, out float min, out float max)
        {
            if (IsBox)
            {
                float center = Vector3.Dot(P0, axis);
                float extent = Half.x * Mathf.Abs(Vector3.Dot(AxisX, axis))
                    + Half.y * Mathf.Abs(Vector3.Dot(AxisY, axis))
                    + Half.z * Mathf.Abs(Vector3.Dot(AxisZ, axis));
                min = center - extent;
                max = center + extent;
            }
            else
            {
                float a = Vector3.Dot(P0, axis);
                float b = Vector3.Dot(P1, axis);
                min = Mathf.Min(a, b) - Radius;
                max = Mathf.Max(a, b) + Radius;
            }
        }

        /// <summary>The point of the solid nearest to the given one (the point itself when inside).</summary>
        internal Vector3 ClosestPoint(Vector3 point)
        {
            if (IsBox)
                return ClosestPointOnBoxCore(point);

            Vector3 core = Geometry.ClosestPointOnSegment(point, P0, P1);
            Vector3 offset = point - core;

            if (offset.sqrMagnitude <= Radius * Radius)
                return point;

            return core + offset.normalized * Radius;
        }

        internal Vector3 ClosestPointOnBoxCore(Vector3 point)
        {
            Vector3 d = point - P0;
            return P0
                + AxisX * Mathf.Clamp(Vector3.Dot(d, AxisX), -Half.x, Half.x)
                + AxisY * Mathf.Clamp(Vector3.Dot(d, AxisY), -Half.y, Half.y)
                + AxisZ * Mathf.Clamp(Vector3.Dot(d, AxisZ), -Half.z, Half.z);
        }

        /// <summary>
        /// The first point where a ray (unit direction) enters the solid within maxDistance; a ray
        /// that starts inside does not hit it, as in Unity.
        /// </summary>
        internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            bool hit = IsBox
                ? RaycastBox(origin, direction, out distance, out normal)
                : RaycastRound(origin, direction, out distance, out normal);
            return hit && distance <= maxDistance;
        }

        private bool RaycastBox(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 d = origin - P0;
            Vector3[] axes = { AxisX, AxisY, AxisZ };
            float[] half = { Half.x, Half.y, Half.z };
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;

            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(d, axes[i]);
                float dir = Vector3.Dot(direction, axes[i]);

                if (Mathf.Abs(dir) < 1e-9f)
                {
                    if (Mathf.Abs(o) > half[i])
                        return false;

                    continue;
                }

                float near = (-Mathf.Sign(dir) * half[i] - o) / dir;
                float far = (Mathf.Sign(dir) * half[i] - o) / dir;

                if (near > enter)
                {
                    enter = near;
                    normal = dir > 0f ? -axes[i] : axes[i];
                }

                exit = Mathf.Min(exit, far);

                if (enter > exit)
                    return false;
            }

            if (enter < 0f)
                return false;

            distance = enter;
            return true;
        }

        private bool RaycastRound(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;

            if ((origin - Geometry.ClosestPointOnSegment(origin, P0, P1)).sqrMagnitude <= Radius * Radius)
                return false;

            RaycastSphere(P0, origin, direction, ref distance, ref normal);
            RaycastSphere(P1, origin, direction, ref distance, ref normal);

            Vector3 axis = P1 - P0;
            float length = axis.magnitude;

            if (length > 1e-6f)
            {
                Vector3 u = axis / length;
                Vector3 w = origin - P0;
                Vector3 wp = w - u * Vector3.Dot(w, u);
                Vector3 dp = direction - u * Vector3.Dot(direction, u);
                float a = Vector3.Dot(dp, dp);

                if (a > 1e-12f)
                {
                    float b = Vector3.Dot(wp, dp);
                    float c = Vector3.Dot(wp, wp) - Radius * Radius;
                    float disc = b * b - a * c;

                    if (disc >= 0f)
                    {
                        float t = (-b - Mathf.Sqrt(disc)) / a;
                        Vector3 point = origin + direction * t;
                        float s = Vector3.Dot(point - P0, u);

                        if (t >= 0f && t < distance && s >= 0f && s <= length)
                        {
                            distance = t;
                            normal = (point - (P0 + u * s)).normalized;
                        }
                    }
                }
            }

            return !float.IsPositiveInfinity(distance);
        }

        private void RaycastSphere(Vector3 center, Vector3 origin, Vector3 direction, ref float distance, ref Vector3 normal)
        {
            Vector3 w = origin - center;
            float b = Vector3.Dot(w, direction);
            float c = Vector3.Dot(w, w) - Radius * Radius;
            float disc = b * b - c;

            if (disc < 0f)
                return;

            float t = -b - Mathf.Sqrt(disc);

            if (t >= 0f && t < distance)
            {
                distance = t;
                normal = (origin + direction * t - center).normalized;
            }
        }
    }

    /// <summary>Overlap and penetration between two shapes.</summary>
    internal static class Geometry
    {
        internal static Vector3 ClosestPointOnSegment(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float lengthSq = ab.sqrMagnitude;

            if (lengthSq < 1e-12f)
                return a;

            return a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSq);
        }

        /// <summary>Closest points between segments p0-p1 and q0-q1.</summary>
        internal static void ClosestPointsOfSegments(Vector3 p0, Vector3 p1, Vector3 q0, Vector3 q1, out Vector3 onP, out Vector3 onQ)
        {
            Vector3 d1 = p1 - p0;
            Vector3 d2 = q1 - q0;
            Vector3 r = p0 - q0;
            float a = Vector3.Dot(d1, d1);
            float e = Vector3.Dot(d2, d2);
            float f = Vector3.Dot(d2, r);
            float s;
            float t;
            const float epsilon = 1e-12f;

            if (a <= epsilon && e <= epsilon)
            {
                s = 0f;
                t = 0f;
            }
            else if (a <= epsilon)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);

                if (e <= epsilon)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denominator = a * e - b * b;
                    s = denominator > epsilon ? Mathf.Clamp01((b * f - c * e) / denominator) : 0f;
                    t = (b * s + f) / e;

                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }

            onP = p0 + d1 * s;
            onQ = q0 + d2 * t;
        }

        /// <summary>
        /// Closest points between a segment and a box; the squared distance to a convex solid is
        /// convex along the segment, so a golden-section search finds the minimum.
        /// </summary>
        internal static void ClosestPointsOfSegmentAndBox(Vector3 p0, Vector3 p1, in Shape box, out Vector3 onSegment, out Vector3 onBox)
        {
            if ((p1 - p0).sqrMagnitude < 1e-12f)
            {
                onSegment = p0;
                onBox = box.ClosestPointOnBoxCore(p0);
                return;
            }

            const float ratio = 0.618034f;
            float lo = 0f;
            float hi = 1f;
            float m1 = hi - ratio * (hi - lo);
            float m2 = lo + ratio * (hi - lo);
            float f1 = SqrDistanceToBox(Vector3.LerpUnclamped(p0, p1, m1), box);
            float f2 = SqrDistanceToBox(Vector3.LerpUnclamped(p0, p1, m2), box);

            for (int i = 0; i < 48; i++)
            {
                if (f1 <= f2)
                {
                    hi = m2;
                    m2 = m1;
                    f2 = f1;
                    m1 = hi - ratio * (hi - lo);
                    f1 = SqrDistanceToBox(Vector3.LerpUnclamped(p0, p1, m1), box);
                }
                else
                {
                    lo = m1;
                    m1 = m2;
                    f1 = f2;
                    m2 = lo + ratio * (hi - lo);
                    f2 = SqrDistanceToBox(Vector3.LerpUnclamped(p0, p1, m2), box);
                }
            }

            float best = (lo + hi) * 0.5f;
            float bestDistance = SqrDistanceToBox(Vector3.LerpUnclamped(p0, p1, best), box);

            // The ends are checked too, since the search can stop short of a minimum at an end.
            foreach (float end in new[] { 0f, 1f })
            {
                float distance = SqrDistanceToBox(Vector3.LerpUnclamped(p0, p1, end), box);

                if (distance < bestDistance)
                {
                    best = end;
                    bestDistance = distance;
                }
            }

            onSegment = Vector3.LerpUnclamped(p0, p1, best);
            onBox = box.ClosestPointOnBoxCore(onSegment);
        }

        private static float SqrDistanceToBox(Vector3 point, in Shape box) =>
            (point - box.ClosestPointOnBoxCore(point)).sqrMagnitude;

        internal static bool Overlaps(in Shape a, in Shape b)
        {
            if (!a.Bounds.Intersects(b.Bounds))
                return false;

            if (a.IsBox && b.IsBox)
                return Penetration(a, b, out _, out _);

            Vector3 onA;
            Vector3 onB;
            float radius;

            if (a.IsBox)
            {
                ClosestPointsOfSegmentAndBox(b.P0, b.P1, a, out onB, out onA);
                radius = b.Radius;
            }
            else if (b.IsBox)
            {
                ClosestPointsOfSegmentAndBox(a.P0, a.P1, b, out onA, out onB);
                radius = a.Radius;
            }
            else
            {
                ClosestPointsOfSegments(a.P0, a.P1, b.P0, b.P1, out onA, out onB);
                radius = a.Radius + b.Radius;
            }

            return (onA - onB).sqrMagnitude < radius * radius;
        }

        /// <summary>
        /// How far and along which direction shape a must move to leave shape b (normal points from
        /// b towards a). Tests the box faces, the edge crosses and the line between the nearest
        /// points of the shapes' cores; false when one of these separates them.
        /// </summary>
        internal static bool Penetration(in Shape a, in Shape b, out Vector3 normal, out float depth)
        {
            var axes = new System.Collections.Generic.List<Vector3>(16);

            if (a.IsBox)
                axes.AddRange(new[] { a.AxisX, a.AxisY, a.AxisZ });

            if (b.IsBox)
                axes.AddRange(new[] { b.AxisX, b.AxisY, b.AxisZ });

            if (a.IsBox && b.IsBox)
            {
                foreach (Vector3 x in new[] { a.AxisX, a.AxisY, a.AxisZ })
                {
                    foreach (Vector3 y in new[] { b.AxisX, b.AxisY, b.AxisZ })
                        axes.Add(Vector3.Cross(x, y));
                }
            }
            else
            {
                Vector3 onA;
                Vector3 onB;

                if (a.IsBox)
                    ClosestPointsOfSegmentAndBox(b.P0, b.P1, a, out onB, out onA);
                else if (b.IsBox)
                    ClosestPointsOfSegmentAndBox(a.P0, a.P1, b, out onA, out onB);
                else
                    ClosestPointsOfSegments(a.P0, a.P1, b.P0, b.P1, out onA, out onB);

                axes.Add(onA - onB);

                Shape round = a.IsBox ? b : a;
                Vector3 segment = round.P1 - round.P0;
                Shape other = a.IsBox ? a : b;

                if (other.IsBox)
                {
                    foreach (Vector3 axis in new[] { other.AxisX, other.AxisY, other.AxisZ })
                        axes.Add(Vector3.Cross(segment, axis));
                }

                // The cores touch with no box to give faces: fall back on fixed directions.
                if (!a.IsBox && !b.IsBox && (onA - onB).sqrMagnitude < 1e-12f)
                {
                    axes.Add(Vector3.up);
                    axes.Add(Vector3.right);
                    axes.Add(Vector3.forward);
                    axes.Add(Vector3.Cross(segment, Vector3.up));
                    axes.Add(Vector3.Cross(segment, Vector3.right));
                }
            }

            normal = Vector3.up;
            depth = float.PositiveInfinity;

            foreach (Vector3 raw in axes)
            {
                float length = raw.magnitude;

                if (length < 1e-6f)
                    continue;

                Vector3 axis = raw / length;
                a.Project(axis, out float aMin, out float aMax);
                b.Project(axis, out float bMin, out float bMax);
                float pushPositive = bMax - aMin;
                float pushNegative = aMax - bMin;
                float overlap = Mathf.Min(pushPositive, pushNegative);

                if (overlap <= 0f)
                {
                    depth = 0f;
                    return false;
                }

                if (overlap < depth)
                {
                    depth = overlap;
                    normal = pushPositive <= pushNegative ? axis : -axis;
                }
            }

            if (float.IsPositiveInfinity(depth))
            {
                depth = 0f;
                return false;
            }

            return true;
        }

        /// <summary>Nearest point of b to a, by alternating projections (a and b not overlapping).</summary>
        internal static Vector3 NearestPoint(in Shape a, in Shape b)
        {
            Vector3 onB = b.ClosestPoint(a.Center);

            for (int i = 0; i < 8; i++)
            {
                Vector3 onA = a.ClosestPoint(onB);
                onB = b.ClosestPoint(onA);
            }

            return onB;
        }
    }
}
