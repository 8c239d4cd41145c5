/*
 * The counterpart to the entrance: on the server, it moves a player into the "Game" scene,
 * teleports them to a set point and resets their state.
 */
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation
{
    public class SpaceStationExit : NetworkBehaviour, IInteractable
    {
        [SerializeField] private Transform _teleportPoint;

        public GameObject GameObject => gameObject;
        public float HoldTime => 1f;

        [Server]
        public void Interact(SteamPlayer player)
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;
            // If the network manager is not a GameNetworkManager, the scene move is skipped, but
            // the teleport still runs.
            networkManager?.MovePlayerToScene(player, "Game");
            
            var networkIdentity = player.netIdentity;
            if (networkIdentity.TryGetComponent(out NetworkTransformBase networkTransform))
            {
                // ServerTeleport is used when a NetworkTransformBase exists, so the jump goes
                // through position sync; otherwise the transform is set directly. Rotation is
                // unchanged in both cases.
                networkTransform.ServerTeleport(_teleportPoint.position, networkIdentity.transform.rotation);
            }
            else
            {
                networkIdentity.transform.position = _teleportPoint.position;
            }
            
            player.TargetResetPlayerState();
        }

        public string GetHint() => "Exit";
    }
}
