/*
 * Turns the warp object on while the local player's SteamPlayer is inside this trigger and off
 * when it leaves; other players' colliders are ignored.
 */
using Game.Infrastructure.Core.Player;
using UnityEngine;

namespace Game.Infrastructure.Core.Views
{
    public class ShipSpaceWarpView : MonoBehaviour
    {
        [SerializeField] private GameObject _warp;
        
        
        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out SteamPlayer player) && player == SteamPlayer.Instance)
                _warp.SetActive(true);
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out SteamPlayer player) && player == SteamPlayer.Instance)
                _warp.SetActive(false);
        }

        /// <summary>
        /// Turns the warp on without any trigger; the local player's next exit turns it off again.
        /// </summary>
        public void Enable() => 
            _warp.SetActive(true);
    }
}
