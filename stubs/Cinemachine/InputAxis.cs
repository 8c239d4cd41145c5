// Stand-in for Cinemachine's InputAxis: a value kept inside a range, wrapping or clamped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cinemachine
{
    [Serializable]
    public struct InputAxis
    {
        public float Value;
        public Vector2 Range;
        public bool Wrap;

        internal InputAxis(float min, float max, bool wrap)
        {
            Value = 0f;
            Range = new Vector2(min, max);
            Wrap = wrap;
        }

        /// <summary>Brings Value back inside Range: around it when wrapping, else to its nearest end.</summary>
        internal void Validate()
        {
            var length = Range.y - Range.x;
            if (Wrap && length > 0f)
            {
                if (Value < Range.x || Value > Range.y)
                {
                    Value = Range.x + Mathf.Repeat(Value - Range.x, length);
                }
            }
            else
            {
                Value = Mathf.Clamp(Value, Range.x, Range.y);
            }
        }
    }

    /// <summary>A component owning axes that a CinemachineInputAxisController can drive.</summary>
    internal interface IInputAxisOwner
    {
        /// <summary>Each axis's name and whether the mouse's y motion drives it (else x).</summary>
        IReadOnlyList<(string name, bool vertical)> Axes { get; }

        void AddToAxis(string name, float amount);
    }
}
