/*
 * Switches a room between white standard lights and red emergency lights by following the room's
 * IsPowered stream, with exactly one set active at a time.
 */
using Game.Infrastructure.Core.Space.SpaceStation.Generation;
using UnityEngine;
using R3;

namespace Game.Infrastructure.Core.Space.SpaceStation.Rooms
{
    public class RoomLightingController : MonoBehaviour
    {
        [SerializeField] private SpaceStationRoom _room;
        [SerializeField] private GameObject _emergencyRedLights;
        [SerializeField] private GameObject _standardWhiteLights;

        private void Start()
        {
            // The subscription is registered to destroyCancellationToken, so it is disposed when
            // this object is destroyed.
            _room.IsPowered.Subscribe(isPowered =>
            {
                _emergencyRedLights.SetActive(!isPowered);
                _standardWhiteLights.SetActive(isPowered);
            }).RegisterTo(destroyCancellationToken);
        }
    }
}
