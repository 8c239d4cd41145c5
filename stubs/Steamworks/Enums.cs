// Stand-in for the Steamworks enums the game uses (ELobbyType, EResult, EChatRoomEnterResponse).
namespace Steamworks
{
    public enum ELobbyType
    {
        k_ELobbyTypeFriendsOnly = 1,
    }

    public enum EResult
    {
        k_EResultOK = 1,
    }

    public enum EChatRoomEnterResponse
    {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2,
        k_EChatRoomEnterResponseFull = 4,
    }
}
