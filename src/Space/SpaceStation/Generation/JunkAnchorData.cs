/*
 * A serializable anchor transform paired with a spawn chance defaulting to one.
 */
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    [Serializable]
    public class JunkAnchorData
    {
        public Transform Anchor;
        public float SpawnChance = 1f;
    }
}
