using Game.Infrastructure.Core.Space;
using Mirror;
using UnityEngine;

namespace Host.Scenes
{
    public static partial class GameScene
    {
        /// <summary>
        /// Outside the ship: a floor, a low ceiling to crouch under (south-west of the station
        /// entrance) and a gravity zone over the floor east of x = -16: further west it goes on
        /// without gravity.
        /// </summary>
        static partial void BuildSpace()
        {
            SpaceBox("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(50f, 1f, 50f));
            SpaceBox("LowCeiling", new Vector3(-3.5f, 1.65f, -11f), new Vector3(4f, 0.5f, 4f));
            BoxCollider zone = SpaceBox("GravityZone", new Vector3(4.5f, 3f, 0f), new Vector3(41f, 10f, 50f));
            zone.isTrigger = true;
            Host.Build.Add<NetworkIdentity>(zone.gameObject);
            Host.Build.Add<GravityZone>(zone.gameObject);
        }

        private static BoxCollider SpaceBox(string name, Vector3 position, Vector3 size)
        {
            var box = Host.Build.Add<BoxCollider>(name, null);
            box.transform.position = position;
            box.size = size;
            return box;
        }
    }
}
