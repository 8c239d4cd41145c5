// Stand-in for Steamworks' CSteamID, a 64-bit Steam id (users, lobbies).
using System;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong steamId)
        {
            m_SteamID = steamId;
        }

        /// <summary>
        /// An id is valid when its universe (top 8 bits) and account type (next 4 bits) are known
        /// values and its account number (low 32 bits) is not zero.
        /// </summary>
        public bool IsValid()
        {
            var universe = m_SteamID >> 56;
            var accountType = (m_SteamID >> 52) & 0xF;
            var accountId = m_SteamID & 0xFFFFFFFF;
            return universe >= 1 && universe <= 4 && accountType >= 1 && accountType <= 10 && accountId != 0;
        }

        public override string ToString() => m_SteamID.ToString();

        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;

        public override bool Equals(object obj) => obj is CSteamID other && Equals(other);

        public override int GetHashCode() => m_SteamID.GetHashCode();

        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;

        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
    }
}
