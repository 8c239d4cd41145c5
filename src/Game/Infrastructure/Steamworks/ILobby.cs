/*
 * Service for hosting and leaving a Steam lobby and for opening the invite overlay.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Steamworks;

namespace Game.Infrastructure.Steamworks
{
    public interface ILobby : IService
    {
        void HostLobby(ELobbyType lobbyType);
        void LeaveLobby();
        bool OpenInviteOverlay();
    }
}
