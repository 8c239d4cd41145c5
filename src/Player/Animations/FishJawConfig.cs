/*
 * Serializable jaw bone reference together with its closed and open rotation vectors.
 */
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Animations
{
    [Serializable]
    public class FishJawConfig
    {
        public Transform JawBone;
        public Vector3 ClosedRotation;
        public Vector3 OpenRotation;
    }
}
