/*
 * Wires the host button to open a friends-only lobby through the lobby service, which is looked up
 * at click time rather than at start.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Steamworks;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI
{
    public class TestMainMenuView: MonoBehaviour
    {
        [SerializeField] private Button _hostButton;

        private void Start()
        {
            _hostButton.onClick.AddListener(() =>
            {
                G.Get<ILobby>().HostLobby(ELobbyType.k_ELobbyTypeFriendsOnly);
            });
        }
    }
}
