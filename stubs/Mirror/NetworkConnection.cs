// Stand-in for Mirror's connections: the host's own (local) one and simulated remote ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isAuthenticated;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }
        public readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();

        protected NetworkConnection(int connectionId)
        {
            this.connectionId = connectionId;
        }
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        private static readonly JsonSerializerSettings _printSettings = new JsonSerializerSettings
        {
            ContractResolver = new PublicFieldsResolver(),
            Converters = { new StringEnumConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>The host's own connection (connectionId 0, "localhost").</summary>
        internal readonly bool IsLocal;
        internal bool Connected = true;

        public NetworkConnectionToClient(int networkConnectionId, string clientAddress = "localhost")
            : this(networkConnectionId, clientAddress, false)
        {
        }

        internal NetworkConnectionToClient(int networkConnectionId, string clientAddress, bool isLocal)
            : base(networkConnectionId)
        {
            address = clientAddress;
            IsLocal = isLocal;
        }

        public string address { get; }

        /// <summary>
        /// To the host's own connection the message reaches the handler registered on NetworkClient;
        /// to a remote one (whose machine is not run here) it is printed.
        /// </summary>
        public void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage
        {
            if (!Connected)
                return;

            if (IsLocal)
            {
                if (NetworkClient.active)
                    NetworkClient.Deliver(message);

                return;
            }

            Console.WriteLine($"[Net] to {address}: {typeof(T).Name} {JsonConvert.SerializeObject(message, _printSettings)}");
        }

        /// <summary>Drops the connection: the server's OnServerDisconnect runs, then it leaves NetworkServer.connections.</summary>
        public void Disconnect() => NetworkServer.DisconnectConnection(this);

        public override string ToString() => $"connection({connectionId}, {address})";

        private sealed class PublicFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
        }
    }

    /// <summary>The host client's connection to its own server.</summary>
    public class NetworkConnectionToServer : NetworkConnection
    {
        internal NetworkConnectionToServer() : base(0)
        {
        }

        public string address => "localhost";
    }
}
