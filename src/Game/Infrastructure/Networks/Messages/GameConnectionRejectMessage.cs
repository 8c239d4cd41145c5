/*
 * Mirror message that KickPlayer sends, carrying a human-readable reason, before dropping a
 * client.
 */
using Mirror;

namespace Game.Infrastructure.Networks.Messages
{
    public struct GameConnectionRejectMessage : NetworkMessage
    {
        public string Reason;
    }
}
