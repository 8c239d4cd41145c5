// Stand-in for the Steamworks callback structs the game registers for.
namespace Steamworks
{
    /// <summary>Result of SteamMatchmaking.CreateLobby.</summary>
    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    /// <summary>The local user accepted a friend's invite to a lobby.</summary>
    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
        public CSteamID m_steamIDFriend;
    }

    /// <summary>
    /// The local user entered (or failed to enter) a lobby. m_EChatRoomEnterResponse is 1 on
    /// success, 2 when the lobby does not exist, 4 when it is full.
    /// </summary>
    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_EChatRoomEnterResponse;
    }

    /// <summary>An avatar finished loading. Never posted here: there are no avatars.</summary>
    public struct AvatarImageLoaded_t
    {
        public CSteamID m_steamID;
        public int m_iImage;
    }
}
