/*
 * Network behaviour that holds a serialized list of NetworkIdentity objects and does nothing else
 * with them.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Services
{
    public class ServiceAlwaysLoader : NetworkBehaviour
    {
        [SerializeField] private List<NetworkIdentity> _objectsToAlwaysLoad;
    }
}
