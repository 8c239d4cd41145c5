// Stand-in for Mirror's NetworkStartPosition: marks where new players are placed.
using UnityEngine;

namespace Mirror
{
    public class NetworkStartPosition : MonoBehaviour
    {
        private void Awake() => NetworkManager.RegisterStartPosition(transform);

        private void OnDestroy() => NetworkManager.UnRegisterStartPosition(transform);
    }
}
