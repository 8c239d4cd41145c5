// Stand-in for Unity's LayerMask: a bit a layer, with Unity's built-in layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] _names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI"
        };

        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };

        /// <summary>The layer's number, or -1 for a name with no layer.</summary>
        public static int NameToLayer(string layerName) =>
            layerName == null ? -1 : Array.IndexOf(_names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;

            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);

                if (layer >= 0)
                    mask |= 1 << layer;
            }

            return mask;
        }
    }
}
