// Stand-in for Steamworks' SteamMatchmaking: lobbies kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Lobbies live in memory; results arrive as callbacks on the next frame. Not Steam's own API,
    /// for the example and tests: <see cref="CreateFriendLobby"/> (a friend's lobby, as the game
    /// would have made it on the friend's machine).
    /// </summary>
    public static class SteamMatchmaking
    {
        private const ulong LobbyIdBase = 0x0186000000000000;
        private const string HostAddressKey = "HostAddress";

        private static readonly Dictionary<CSteamID, Lobby> _lobbies = new();
        private static uint _lastAccountId;

        /// <summary>
        /// Makes a lobby owned by the local user, who is its only member, then posts
        /// LobbyCreated_t (k_EResultOK) and LobbyEnter_t.
        /// </summary>
        public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            var lobby = NewLobby(SteamUser.GetSteamID(), eLobbyType, cMaxMembers);
            Console.WriteLine($"[Steam] lobby {lobby.Id} created: {eLobbyType}, {cMaxMembers} members at most");
            SteamAPI.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id.m_SteamID });
            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
        }

        /// <summary>Adds the local user to the lobby (unless missing or full) and posts LobbyEnter_t.</summary>
        public static void JoinLobby(CSteamID steamIDLobby)
        {
            var localUser = SteamUser.GetSteamID();
            uint response;
            if (!_lobbies.TryGetValue(steamIDLobby, out var lobby))
            {
                response = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            }
            else if (lobby.Members.Contains(localUser))
            {
                response = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            }
            else if (lobby.Members.Count >= lobby.MaxMembers)
            {
                response = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            }
            else
            {
                lobby.Members.Add(localUser);
                response = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            }

            Console.WriteLine($"[Steam] join lobby {steamIDLobby}: response {response}");

            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = response });
        }

        /// <summary>
        /// Removes the local user. A lobby left empty is gone; a lobby its owner left passes to the
        /// next member.
        /// </summary>
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            if (!_lobbies.TryGetValue(steamIDLobby, out var lobby))
            {
                return;
            }

            var localUser = SteamUser.GetSteamID();
            lobby.Members.Remove(localUser);
            Console.WriteLine($"[Steam] left lobby {steamIDLobby}");
            if (lobby.Members.Count == 0)
            {
                _lobbies.Remove(steamIDLobby);
            }
            else if (lobby.Owner == localUser)
            {
                lobby.Owner = lobby.Members[0];
            }
        }

        /// <summary>Only the lobby's owner may set its data; returns whether it was set.</summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            if (!_lobbies.TryGetValue(steamIDLobby, out var lobby) || lobby.Owner != SteamUser.GetSteamID())
            {
                return false;
            }

            lobby.Data[pchKey] = pchValue;
            Console.WriteLine($"[Steam] lobby {steamIDLobby} data {pchKey} = {pchValue}");
            return true;
        }

        /// <summary>The value under the key, or "" when the lobby or the key is unknown.</summary>
        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            if (_lobbies.TryGetValue(steamIDLobby, out var lobby) && lobby.Data.TryGetValue(pchKey, out var value))
            {
                return value;
            }

            return "";
        }

        /// <summary>
        /// Not Steam's API. Makes a friends-only lobby owned by the friend, who is its only member,
        /// with HostAddress set to the friend's SteamID as the game's SteamLobby sets it. Posts no
        /// callback (it happened on the friend's machine).
        /// </summary>
        public static CSteamID CreateFriendLobby(CSteamID owner, int maxMembers = 4)
        {
            var lobby = NewLobby(owner, ELobbyType.k_ELobbyTypeFriendsOnly, maxMembers);
            lobby.Data[HostAddressKey] = owner.ToString();
            return lobby.Id;
        }

        private static Lobby NewLobby(CSteamID owner, ELobbyType type, int maxMembers)
        {
            _lastAccountId++;
            var lobby = new Lobby
            {
                Id = new CSteamID(LobbyIdBase | _lastAccountId),
                Owner = owner,
                Type = type,
                MaxMembers = maxMembers,
            };
            lobby.Members.Add(owner);
            _lobbies.Add(lobby.Id, lobby);
            return lobby;
        }

        private sealed class Lobby
        {
            public CSteamID Id;
            public CSteamID Owner;
            public ELobbyType Type;
            public int MaxMembers;
            public readonly List<CSteamID> Members = new();
            public readonly Dictionary<string, string> Data = new();
        }
    }
}
