// Stand-in for Unity's Texture2D and TextureFormat: a texture is its size and its pixels.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    /// <summary>
    /// Pixels start at the bottom row, as in Unity. There is no GPU copy, so Apply has nothing to
    /// upload and reads see writes at once.
    /// </summary>
    public class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException($"Texture2D size must be positive, not {width}x{height}.");

            _width = width;
            _height = height;
            _pixels = new Color32[width * height];
        }

        public int width => _width;

        public int height => _height;

        /// <summary>RGBA32: four bytes a pixel, rows from the bottom.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            int needed = _width * _height * 4;

            if (data == null || data.Length < needed)
                throw new ArgumentException($"LoadRawTextureData: {data?.Length ?? 0} bytes given, {needed} needed.");

            for (int i = 0; i < _pixels.Length; i++)
                _pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException($"SetPixels32: {colors?.Length ?? 0} pixels given, {_pixels.Length} needed.");

            _pixels = (Color32[])colors.Clone();
        }

        public void Apply()
        {
        }
    }
}
