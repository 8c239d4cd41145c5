/*
 * Plays the door open or close clip once on a single audio source, chosen by the flag passed from
 * the door RPC.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Ship
{
    public class ShipAudio : MonoBehaviour
    {
        [SerializeField] private AudioSource _doorAudioSource;
        [SerializeField] private AudioClip _doorOpenClip;
        [SerializeField] private AudioClip _doorCloseClip;
        
        public void DoorStateChanged(bool open)
        {
            _doorAudioSource.PlayOneShot(open ? _doorOpenClip : _doorCloseClip);
        }
    }
}
