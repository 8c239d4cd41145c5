/*
 * An interactable that, on the server, moves a player into the "GenerationTest" scene and
 * teleports them to a set point. It then calls the player's state reset.
 */
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation
{
    public class SpaceStationEntrance : NetworkBehaviour, IInteractable
    {
        [SerializeField] private Transform _teleportPoint;
        
        public GameObject GameObject => gameObject;
        public float HoldTime => 1f;

        [Server]
        public void Interact(SteamPlayer player)
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;
            // If the network manager is not a GameNetworkManager, the scene move is skipped, but
            // the teleport and reset still happen.
            networkManager?.MovePlayerToScene(player, "GenerationTest");
            
            var networkIdentity = player.netIdentity;
            // ServerTeleport is used when a NetworkTransformBase exists, so the jump goes through
            // position sync; otherwise the transform is set directly. Rotation is kept in both
            // cases.
            if (networkIdentity.TryGetComponent(out NetworkTransformBase networkTransform))
            {
                networkTransform.ServerTeleport(_teleportPoint.position, networkIdentity.transform.rotation);
            }
            else
            {
                networkIdentity.transform.position = _teleportPoint.position;
            }
            
            // Called after the scene move and teleport are done.
            player.TargetResetPlayerState();
        }

        public string GetHint() => "Enter";
    }
}
