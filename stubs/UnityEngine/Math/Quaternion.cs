// Stand-in for Unity's Quaternion.
using System;
using System.Globalization;

namespace UnityEngine
{
    // Left-handed, Y up, angles in degrees. a * b applies b first, then a.
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Quaternion normalized => Normalize(this);

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            var mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < float.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Inverse(Quaternion rotation)
        {
            var sqr = Dot(rotation, rotation);
            if (sqr < float.Epsilon)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var mag = axis.magnitude;
            if (mag < 1e-6f)
            {
                return identity;
            }
            var half = angle * Mathf.Deg2Rad * 0.5f;
            var s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Angle in 0..360 degrees; the axis is (1, 0, 0) when there is no rotation.
        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            var q = Normalize(this);
            var cw = Math.Clamp(q.w, -1f, 1f);
            angle = 2f * (float)Math.Acos(cw) * Mathf.Rad2Deg;
            var s = (float)Math.Sqrt(1f - cw * cw);
            axis = s > 1e-6f ? new Vector3(q.x / s, q.y / s, q.z / s) : Vector3.right;
        }

        // Rotates z degrees about Z, then x degrees about X, then y degrees about Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            var rx = Axis(x, 0);
            var ry = Axis(y, 1);
            var rz = Axis(z, 2);
            return ry * rx * rz;
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        private static Quaternion Axis(float degrees, int axis)
        {
            var half = degrees * Mathf.Deg2Rad * 0.5f;
            var s = (float)Math.Sin(half);
            var c = (float)Math.Cos(half);
            switch (axis)
            {
                case 0: return new Quaternion(s, 0f, 0f, c);
                case 1: return new Quaternion(0f, s, 0f, c);
                default: return new Quaternion(0f, 0f, s, c);
            }
        }

        // Each angle in 0..360; Euler(eulerAngles) gives this rotation back.
        public Vector3 eulerAngles
        {
            get
            {
                var q = Normalize(this);
                double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
                // Rotation matrix entries mRC (row, column) of Ry * Rx * Rz.
                var m12 = 2.0 * (qy * qz - qw * qx);
                var m02 = 2.0 * (qx * qz + qw * qy);
                var m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
                var m10 = 2.0 * (qx * qy + qw * qz);
                var m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                var m20 = 2.0 * (qx * qz - qw * qy);
                var m00 = 1.0 - 2.0 * (qy * qy + qz * qz);

                var sinX = Math.Clamp(-m12, -1.0, 1.0);
                double ex, ey, ez;
                ex = Math.Asin(sinX);
                if (Math.Abs(sinX) < 0.9999995)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    // Looking straight up or down: Y and Z turn about the same axis, so Z is 0.
                    ey = Math.Atan2(-m20, m00);
                    ez = 0.0;
                }
                const double toDeg = 180.0 / Math.PI;
                return new Vector3(Wrap360(ex * toDeg), Wrap360(ey * toDeg), Wrap360(ez * toDeg));
            }
            set => this = Euler(value);
        }

        private static float Wrap360(double degrees)
        {
            var result = (float)(degrees % 360.0);
            if (result < 0f)
            {
                result += 360f;
            }
            return result >= 360f ? 0f : result;
        }

        // Rotation whose +Z points along forward and whose +Y is as near to upwards as it can be.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = forward.normalized;
            // A zero forward gives identity here with nothing logged, while Unity also logs a
            // "Look rotation viewing vector is zero" message before returning identity.
            if (f.sqrMagnitude < 1e-12f)
            {
                return identity;
            }
            var r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f)
            {
                // Up is parallel to forward: take the shortest turn from +Z.
                return FromToRotation(Vector3.forward, f);
            }
            r = r.normalized;
            var u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        // Quaternion of the rotation matrix whose columns are the given axes.
        private static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            float m00 = r.x, m10 = r.y, m20 = r.z;
            float m01 = u.x, m11 = u.y, m21 = u.z;
            float m02 = f.x, m12 = f.y, m22 = f.z;
            var trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                var s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                var s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                var s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                var s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        // Shortest rotation that turns fromDirection onto toDirection.
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            var from = fromDirection.normalized;
            var to = toDirection.normalized;
            if (from.sqrMagnitude < 1e-12f || to.sqrMagnitude < 1e-12f)
            {
                return identity;
            }
            var d = Vector3.Dot(from, to);
            if (d >= 1f - 1e-6f)
            {
                return identity;
            }
            if (d <= -1f + 1e-6f)
            {
                var axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            var c = Vector3.Cross(from, to);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
        }

        // Angle in degrees between two rotations, 0..180.
        public static float Angle(Quaternion a, Quaternion b)
        {
            var dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - 1e-6f ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        // Takes the shorter way round.
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            double dot = Dot(a, b);
            if (dot < 0.0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                var theta = Math.Acos(Math.Min(dot, 1.0));
                var sinTheta = Math.Sin(theta);
                wa = Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = Math.Sin(t * theta) / sinTheta;
            }
            return Normalize(new Quaternion(
                (float)(wa * a.x + wb * b.x),
                (float)(wa * a.y + wb * b.y),
                (float)(wa * a.z + wb * b.z),
                (float)(wa * a.w + wb * b.w)));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            var angle = Angle(from, to);
            if (angle == 0f)
            {
                return to;
            }
            return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float qx = rotation.x, qy = rotation.y, qz = rotation.z, qw = rotation.w;
            // v + 2w(q x v) + 2 q x (q x v), for a unit quaternion.
            var tx = 2f * (qy * point.z - qz * point.y);
            var ty = 2f * (qz * point.x - qx * point.z);
            var tz = 2f * (qx * point.y - qy * point.x);
            return new Vector3(
                point.x + qw * tx + (qy * tz - qz * ty),
                point.y + qw * ty + (qz * tx - qx * tz),
                point.z + qw * tz + (qx * ty - qy * tx));
        }

        // Approximate, as Unity's: equal when the dot product is within 1e-6 of 1.
        public static bool operator ==(Quaternion lhs, Quaternion rhs) => Dot(lhs, rhs) > 1f - 1e-6f;
        public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture;
            return $"({x.ToString("F5", c)}, {y.ToString("F5", c)}, {z.ToString("F5", c)}, {w.ToString("F5", c)})";
        }
    }
}
