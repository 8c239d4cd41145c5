/*
 * Synchronizes a player's display name. The local player sends its Steam persona name to the
 * server through a command, and the server stores it in a SyncVar. The hook then forwards each
 * change to the display component.
 */
using Mirror;
using Steamworks;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerName
{
    public class PlayerNameSync : NetworkBehaviour
    {
        [SerializeField] private PlayerNameDisplay _nameDisplay;

        [SyncVar(hook = nameof(OnNameChanged))] private string _syncedPlayerName;

        private void Start()
        {
            _nameDisplay.Setup(isLocalPlayer);

            // Applies a name that was already set before Start ran, so that value is shown without
            // waiting for a later change.
            if (!string.IsNullOrEmpty(_syncedPlayerName))
            {
                _nameDisplay.UpdateName(_syncedPlayerName);
            }
        }

        public override void OnStartLocalPlayer()
        {
            CmdSetName(SteamFriends.GetPersonaName());
        }

        [Command]
        private void CmdSetName(string newName)
        {
            _syncedPlayerName = newName;
        }

        private void OnNameChanged(string oldName, string newName)
        {
            _nameDisplay.UpdateName(newName);
        }
    }
}
