/*
 * Serializable struct that wraps a single Unity Color field.
 */
using System;
using UnityEngine;

namespace Game.Infrastructure.Utils
{
    [Serializable]
    public struct HDRColor
    {
        public Color Color;
    }
}
