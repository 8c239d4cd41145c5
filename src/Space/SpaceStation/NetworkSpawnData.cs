/*
 * A serializable pairing of a prefab with a list of spawn points, empty by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation
{
    [Serializable]
    public class NetworkSpawnData
    {
        public GameObject Prefab;
        public List<Transform> SpawnPoints = new List<Transform>();
    }
}
