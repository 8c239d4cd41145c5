// Stand-in for Unity's Vector2.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public static Vector2 left => new Vector2(-1f, 0f);
        public static Vector2 right => new Vector2(1f, 0f);

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
                }
            }
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;

        public Vector2 normalized
        {
            get
            {
                var result = this;
                result.Normalize();
                return result;
            }
        }

        public void Set(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        public void Normalize()
        {
            var mag = magnitude;
            this = mag > 1e-5f ? this / mag : zero;
        }

        public static float Dot(Vector2 lhs, Vector2 rhs) => lhs.x * rhs.x + lhs.y * rhs.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var diff = target - current;
            var sqDist = diff.sqrMagnitude;
            if (sqDist == 0f || (maxDistanceDelta >= 0f && sqDist <= maxDistanceDelta * maxDistanceDelta))
            {
                return target;
            }
            return current + diff / (float)Math.Sqrt(sqDist) * maxDistanceDelta;
        }

        // Unsigned angle in degrees, 0..180.
        public static float Angle(Vector2 from, Vector2 to)
        {
            var denominator = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15)
            {
                return 0f;
            }
            var dot = Math.Clamp(Dot(from, to) / denominator, -1.0, 1.0);
            return (float)(Math.Acos(dot) * (180.0 / Math.PI));
        }

        // Positive when "to" lies counter-clockwise from "from".
        public static float SignedAngle(Vector2 from, Vector2 to)
        {
            var angle = Angle(from, to);
            var sign = from.x * to.y - from.y * to.x < 0f ? -1f : 1f;
            return angle * sign;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        // Approximate, as Unity's: equal when less than 1e-5 apart.
        public static bool operator ==(Vector2 lhs, Vector2 rhs)
        {
            var dx = lhs.x - rhs.x;
            var dy = lhs.y - rhs.y;
            return dx * dx + dy * dy < 1e-5f * 1e-5f;
        }

        public static bool operator !=(Vector2 lhs, Vector2 rhs) => !(lhs == rhs);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public bool Equals(Vector2 other) => x.Equals(other.x) && y.Equals(other.y);
        public override bool Equals(object other) => other is Vector2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);

        public override string ToString() => ToString("F2");

        public string ToString(string format)
        {
            var c = CultureInfo.InvariantCulture;
            return $"({x.ToString(format, c)}, {y.ToString(format, c)})";
        }
    }
}
