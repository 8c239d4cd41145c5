// Stand-in for Unity's LayerMask: a bit a layer.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's GetMask, NameToLayer and LayerToName are not defined here.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };
    }
}
