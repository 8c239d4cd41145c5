// Stand-in for Unity's Rect.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        [SerializeField] private float _x;
        [SerializeField] private float _y;
        [SerializeField] private float _width;
        [SerializeField] private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public float x
        {
            get => _x;
            set => _x = value;
        }

        public float y
        {
            get => _y;
            set => _y = value;
        }

        public float width
        {
            get => _width;
            set => _width = value;
        }

        public float height
        {
            get => _height;
            set => _height = value;
        }

        public Vector2 position
        {
            get => new Vector2(_x, _y);
            set
            {
                _x = value.x;
                _y = value.y;
            }
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        public Vector2 center => new Vector2(_x + _width * 0.5f, _y + _height * 0.5f);
        public float xMin => _x;
        public float yMin => _y;
        public float xMax => _x + _width;
        public float yMax => _y + _height;

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
        public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

        public bool Equals(Rect other) => _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(_x, _y, _width, _height);

        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture;
            return $"(x:{_x.ToString("F2", c)}, y:{_y.ToString("F2", c)}, width:{_width.ToString("F2", c)}, height:{_height.ToString("F2", c)})";
        }
    }
}
