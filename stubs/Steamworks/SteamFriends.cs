// Stand-in for Steamworks' SteamFriends: persona names, overlays, and the example's friends.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// The local user's persona name comes from the STEAM_NAME environment variable (default
    /// "Player"). Overlays are printed to standard output.
    /// Not Steam's own API, for the example: <see cref="AddFriend"/> makes a friend,
    /// <see cref="InviteLocalUser"/> has a friend invite the local user to a lobby.
    /// </summary>
    public static class SteamFriends
    {
        private const string DefaultPersonaName = "Player";
        private const ulong IndividualIdBase = 0x0110000100000000;

        private static readonly string _personaName = ReadPersonaName();
        private static readonly Dictionary<string, CSteamID> _friendsByName = new();
        private static readonly Dictionary<CSteamID, string> _friendNames = new();

        public static string GetPersonaName() => _personaName;

        /// <summary>A friend's name, the local user's own name, or "[unknown]".</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamUser.GetSteamID())
            {
                return _personaName;
            }

            return _friendNames.TryGetValue(steamIDFriend, out var name) ? name : "[unknown]";
        }

        /// <summary>No avatars here: always 0 (none).</summary>
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => 0;

        public static void ActivateGameOverlay(string pchDialog)
        {
            Console.WriteLine($"[Steam] overlay: {pchDialog}");
        }

        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
            Console.WriteLine($"[Steam] invite dialog for lobby {steamIDLobby}");
        }

        /// <summary>
        /// Not Steam's API. Makes (or finds) the friend with this persona name. The id follows from
        /// the name alone, so a friend keeps its id from run to run (saves are kept by id).
        /// </summary>
        public static CSteamID AddFriend(string name)
        {
            if (_friendsByName.TryGetValue(name, out var existing))
            {
                return existing;
            }

            var accountId = Fnv1a(name);
            var id = new CSteamID(IndividualIdBase | accountId);
            while (accountId == 0 || id == SteamUser.GetSteamID() || _friendNames.ContainsKey(id))
            {
                accountId++;
                id = new CSteamID(IndividualIdBase | accountId);
            }

            _friendsByName[name] = id;
            _friendNames[id] = name;
            return id;
        }

        /// <summary>
        /// Not Steam's API. The friend invites the local user to the lobby and the local user
        /// accepts: posts GameLobbyJoinRequested_t.
        /// </summary>
        public static void InviteLocalUser(CSteamID friend, CSteamID lobby)
        {
            SteamAPI.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby, m_steamIDFriend = friend });
        }

        private static uint Fnv1a(string text)
        {
            var hash = 2166136261u;
            foreach (var c in text)
            {
                hash = (hash ^ c) * 16777619u;
            }

            return hash;
        }

        private static string ReadPersonaName()
        {
            var value = Environment.GetEnvironmentVariable("STEAM_NAME");
            return string.IsNullOrEmpty(value) ? DefaultPersonaName : value;
        }
    }
}
