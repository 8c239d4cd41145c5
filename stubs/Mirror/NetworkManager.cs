// Stand-in for Mirror's NetworkManager.
using UnityEngine;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public int maxConnections = 4;
        public string networkAddress = "localhost";

        public virtual void StartHost()
        {
        }

        public virtual void StartClient()
        {
        }

        public virtual void StopClient()
        {
        }

        public virtual void StopServer()
        {
        }

        public virtual void StopHost()
        {
        }
    }
}
