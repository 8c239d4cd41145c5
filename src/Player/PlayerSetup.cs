/*
 * On each client, turns off the camera object of every player instance that the local client does
 * not own, so only the local player's own camera stays active.
 */
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player
{
    public class PlayerSetup : NetworkBehaviour
    {
        [SerializeField] private GameObject _playerCameraObject;

        public override void OnStartClient()
        {
            base.OnStartClient();

            if (!isLocalPlayer && _playerCameraObject != null)
            {
                _playerCameraObject.SetActive(false);
            }
        }
    }
}
