// Stand-in for Unity's Vector3.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized => Normalize(this);

        public void Set(float newX, float newY, float newZ)
        {
            x = newX;
            y = newY;
            z = newZ;
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Vector3 Normalize(Vector3 value)
        {
            var mag = value.magnitude;
            return mag > 1e-5f ? value / mag : zero;
        }

        public static float SqrMagnitude(Vector3 vector) => vector.sqrMagnitude;

        public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;

        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(
                lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.x * rhs.y - lhs.y * rhs.x);
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public void Scale(Vector3 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }

        public static Vector3 Min(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z));
        }

        public static Vector3 Max(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z));
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var diff = target - current;
            var sqDist = diff.sqrMagnitude;
            if (sqDist == 0f || (maxDistanceDelta >= 0f && sqDist <= maxDistanceDelta * maxDistanceDelta))
            {
                return target;
            }
            var dist = (float)Math.Sqrt(sqDist);
            return current + diff / dist * maxDistanceDelta;
        }

        public static Vector3 Project(Vector3 vector, Vector3 onNormal)
        {
            var sqr = Dot(onNormal, onNormal);
            if (sqr < float.Epsilon)
            {
                return zero;
            }
            return onNormal * (Dot(vector, onNormal) / sqr);
        }

        // Unsigned angle in degrees, 0..180.
        public static float Angle(Vector3 from, Vector3 to)
        {
            var denominator = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15)
            {
                return 0f;
            }
            var dot = Math.Clamp(Dot(from, to) / denominator, -1.0, 1.0);
            return (float)(Math.Acos(dot) * (180.0 / Math.PI));
        }

        // Angle in degrees, negative when from turns to "to" clockwise seen along the axis.
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            var angle = Angle(from, to);
            var sign = Dot(axis, Cross(from, to)) < 0f ? -1f : 1f;
            return angle * sign;
        }

        // Turns current's direction toward target by at most maxRadiansDelta and moves its
        // length toward target's by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            var currentMag = current.magnitude;
            var targetMag = target.magnitude;
            if (currentMag < 1e-6f || targetMag < 1e-6f)
            {
                return MoveTowards(current, target, maxMagnitudeDelta);
            }

            var currentDir = current / currentMag;
            var targetDir = target / targetMag;
            var newMag = Mathf.MoveTowards(currentMag, targetMag, maxMagnitudeDelta);

            var angle = (float)Math.Acos(Math.Clamp(Dot(currentDir, targetDir), -1f, 1f));
            if (angle <= maxRadiansDelta)
            {
                return targetDir * newMag;
            }
            if (angle - maxRadiansDelta >= (float)Math.PI)
            {
                return -targetDir * newMag;
            }

            var axis = Cross(currentDir, targetDir);
            if (axis.sqrMagnitude < 1e-12f)
            {
                // Opposite directions: any axis at right angles to current will do.
                axis = Cross(currentDir, Math.Abs(currentDir.x) < 0.9f ? right : up);
            }
            var turned = Quaternion.AngleAxis(maxRadiansDelta * Mathf.Rad2Deg, axis) * currentDir;
            return turned.normalized * newMag;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // Approximate, as Unity's: equal when less than 1e-5 apart.
        public static bool operator ==(Vector3 lhs, Vector3 rhs)
        {
            var dx = lhs.x - rhs.x;
            var dy = lhs.y - rhs.y;
            var dz = lhs.z - rhs.z;
            return dx * dx + dy * dy + dz * dz < 1e-5f * 1e-5f;
        }

        public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);

        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object other) => other is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => ToString("F2");

        public string ToString(string format)
        {
            var c = CultureInfo.InvariantCulture;
            return $"({x.ToString(format, c)}, {y.ToString(format, c)}, {z.ToString(format, c)})";
        }
    }
}
