// Stand-in for Steamworks' SteamUser: the local user's id, from the STEAM_ID environment variable.
using System;

namespace Steamworks
{
    /// <summary>
    /// Reads the id once, from STEAM_ID or a fixed default; a value that does not parse breaks type
    /// initialization, where Steamworks asks the Steam client.
    /// </summary>
    public static class SteamUser
    {
        private const ulong DefaultSteamId = 76561198000000001;

        private static readonly CSteamID _steamId = new(ReadSteamId());

        public static CSteamID GetSteamID() => _steamId;

        private static ulong ReadSteamId()
        {
            var value = Environment.GetEnvironmentVariable("STEAM_ID");
            if (string.IsNullOrWhiteSpace(value))
            {
                return DefaultSteamId;
            }

            if (!ulong.TryParse(value.Trim(), out var steamId))
            {
                throw new FormatException($"STEAM_ID must be a decimal 64-bit number, got \"{value}\".");
            }

            return steamId;
        }
    }
}
