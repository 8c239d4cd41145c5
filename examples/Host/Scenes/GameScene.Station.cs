using Game.Infrastructure.Core.Space.SpaceStation;
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;

namespace Host.Scenes
{
    public static partial class GameScene
    {
        /// <summary>Where the station's exit puts a player back aboard.</summary>
        internal static readonly Vector3 StationReturnPoint = new Vector3(0.5f, 0f, 0f);

        /// <summary>
        /// The door to the station, south of the ship and out of reach from its hull, and what unloads
        /// the station on a client when the server says so.
        /// </summary>
        static partial void BuildStationEntrance()
        {
            GameObject entrance = StationScene.Mesh("Entrance", null, new Vector3(0f, 1f, -10f), new Vector3(1.2f, 2f, 0.2f));
            Host.Build.Add<NetworkIdentity>(entrance);
            Host.Build.Add<BoxCollider>(entrance);
            Transform target = Host.Build.Object("EntranceTeleportPoint", entrance.transform).transform;
            target.position = StationScene.ArrivalPoint;
            Host.Build.Add<SpaceStationEntrance>(entrance, ("_teleportPoint", target));

            GameObject handler = Host.Build.Object("ClientSceneHandler");
            Host.Build.Add<NetworkIdentity>(handler);
            Host.Build.Add<ClientSceneHandler>(handler);
        }
    }
}
