/*
 * Accepts charged batteries into a repairable fuse box, places each one at a fixed slot point, and
 * repairs the box once the summed charge reaches a threshold. CanAcceptItem screens the item id,
 * the door, free slots and the battery's charge. TryInsertItem deserializes the battery state and
 * passes its charge to the server-only insertion routine. The server keeps a synced list of
 * inserted charges, and the list's sum sets the synced total, whose hook pushes each new value
 * into a reactive property for observers. A helper component added to each inserted battery
 * reports its charge back when that battery object is destroyed on the server, which lowers the
 * total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Interactions.World.Actions.Battery;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Utils;
using Mirror;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.FuseBox
{
    public class FuseBox : BaseRepairableItem, IItemReceptacle
    {
        /// <summary>
        /// Only items whose id equals this data's Id pass CanAcceptItem.
        /// </summary>
        [SerializeField] private ItemData _acceptedBatteryData;

        /// <summary>
        /// A total charge at or above this value repairs the box; it is exposed as RewardCharge.
        /// </summary>
        [SerializeField] private float _rewordCharge = 350f;
        [SerializeField] protected FuseBoxDoor _door;
        /// <summary>
        /// One transform per slot, indexed by slot number; it needs at least _maxBatteries entries
        /// because slot indices run up to _maxBatteries - 1.
        /// </summary>
        [SerializeField] private List<Transform> _batteryPoints;
        /// <summary>
        /// Sets the slot array length in Awake. An insert that fills the last slot without reaching
        /// the threshold counts as a loss for the sound played.
        /// </summary>
        [SerializeField] private int _maxBatteries = 4;

        [SerializeField] private AudioSource _audioSource;
        /// <summary>
        /// Indexed by insertion order: the first battery plays entry 0, the second entry 1, and so
        /// on. An index past the end of the list plays no jingle.
        /// </summary>
        [SerializeField] private List<AudioClip> _jingleAudioClips;
        [SerializeField] private AudioClip _loseAudioClip;
        [SerializeField] private AudioClip _jingleAudioClip;
        [SerializeField] private AudioClip _insertBatteryAudioClip;

        /// <summary>
        /// Charges of the inserted batteries in insertion order; their sum is the total and their
        /// count chooses the jingle and the loss.
        /// </summary>
        private readonly SyncList<float> _insertedBatteries = new();

        /// <summary>
        /// Server-side occupancy, where a null entry marks a free slot. It is created in Awake, so
        /// HasEmptySlots reports false before then.
        /// </summary>
        private GameObject[] _physicalSlots;

        /// <summary>
        /// Assigned on the server from the sum of _insertedBatteries; the hook copies each change
        /// into _currentCharge.
        /// </summary>
        [SyncVar(hook = nameof(OnChargeChanged))]
        private float _totalCharge;
        private readonly ReactiveProperty<float> _currentCharge = new();

        public float RewardCharge => _rewordCharge;
        public bool DoorOpen => _door.IsOpen;
        public ReadOnlyReactiveProperty<float> CurrentCharge => _currentCharge;
        public bool HasEmptySlots => _physicalSlots is not null && _physicalSlots.Any(slot => slot == null);

        private void Awake()
        {
            _physicalSlots = new GameObject[_maxBatteries];
        }

        public bool CanAcceptItem(int itemId, byte[] state)
        {
            // Refuses the item when the box is already repaired, when the door is closed, or when
            // every slot is filled.
            if (IsRepaired || !DoorOpen || !HasEmptySlots) return false;
            if (itemId != _acceptedBatteryData.Id) return false;
            // Missing or empty state is refused before deserializing, and a battery with zero or
            // negative charge is refused too.
            if (state == null || state.Length == 0) return false;
            var data = ItemStateData.Deserialize<BatteryData>(state);
            return data.Charge > 0f;
        }

        public bool TryInsertItem(GameObject itemInstance, byte[] state)
        {
            // Only the charge is read from the state; the slot choice and the gate checks happen
            // in TryInsertBattery.
            var batteryData = ItemStateData.Deserialize<BatteryData>(state);
            return TryInsertBattery(batteryData.Charge, itemInstance);
        }

        [Server]
        private bool TryInsertBattery(float batteryCharge, GameObject physicalBattery)
        {
            // Repeats the door, repair and slot gates of CanAcceptItem, so a call made after the
            // door closed or the slots filled still fails.
            if (IsRepaired) return false;
            if (!DoorOpen) return false;
            if (!HasEmptySlots) return false;

            // Picks the lowest free index; with slots [A, null, B, null] it chooses 1.
            int slotIndex = -1;
            for (int i = 0; i < _maxBatteries; i++)
            {
                if (_physicalSlots[i] == null)
                {
                    slotIndex = i;
                    break;
                }
            }
            if (slotIndex is -1) return false;

            // Snaps the battery to the slot point, parents it there, and makes its rigidbody
            // kinematic so physics does not move it away.
            var batteryPoint = _batteryPoints[slotIndex];
            physicalBattery.transform.position = batteryPoint.position;
            physicalBattery.transform.rotation = batteryPoint.rotation;
            physicalBattery.transform.SetParent(batteryPoint);
            if (physicalBattery.TryGetComponent(out Rigidbody rb))
            {
                rb.isKinematic = true;
            }

            // The link reports this charge through ExtractBattery when the battery object is
            // destroyed.
            var link = physicalBattery.AddComponent<FuseBoxBatteryLink>();
            link.Setup(this, batteryCharge);
            _physicalSlots[slotIndex] = physicalBattery;

            _insertedBatteries.Add(batteryCharge);
            // Recomputed from the list, so the total always equals the sum of the stored charges;
            // charges 100 and 150 give 250.
            _totalCharge = _insertedBatteries.Sum();

            var batteryIdentity = physicalBattery.GetComponent<NetworkIdentity>();
            // Clients parent their own copies of the battery to the same slot.
            RpcAttachBatteryToSlot(batteryIdentity, slotIndex);

            int insertedCount = _insertedBatteries.Count;
            // With a threshold of 350, charges 100, 150 and 120 sum to 370, so the third insert
            // wins; with four slots and four batteries summing to 300, the fourth insert is a
            // loss.
            bool isWin = _totalCharge >= _rewordCharge;
            bool isLose = !isWin && insertedCount == _maxBatteries;

            // Subtracting one makes the first battery play jingle 0.
            RpcPlayBatterySound(insertedCount - 1, isLose);

            if (isWin)
            {
                RpcPlayWinSfx();
                Repair();

                return true;
            }

            return true;
        }

        [ClientRpc]
        private void RpcAttachBatteryToSlot(NetworkIdentity batteryIdentity, int slotIndex)
        {
            // A null identity is skipped on this client.
            if (batteryIdentity == null) return;

            var batteryPoint = _batteryPoints[slotIndex];
            // Zeroing the velocities and turning off gravity keeps the client copy still once it
            // is parented; the zero local pose puts it exactly on the slot point.
            if (batteryIdentity.TryGetComponent(out Rigidbody rb))
            {
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.isKinematic = true;
                rb.useGravity = false;
            }

            batteryIdentity.transform.SetParent(batteryPoint);
            batteryIdentity.transform.localPosition = Vector3.zero;
            batteryIdentity.transform.localRotation = Quaternion.identity;
        }

        [Server]
        public override void Repair()
        {
            // After the base repair the door is shut and locked, so no more batteries can go in.
            base.Repair();
            _door.CloseAndLock();
        }

        [Server]
        public void ExtractBattery(float batteryCharge)
        {
            // Removes one entry equal to the charge, the first match when several batteries share
            // a value, then recomputes the total.
            _insertedBatteries.Remove(batteryCharge);
            _totalCharge = _insertedBatteries.Sum();
        }

        [ClientRpc]
        private void RpcPlayBatterySound(int jingleIndex, bool isLose)
        {
            // The insert sound always plays, and on a loss the lose clip replaces the jingle.
            _audioSource.PlayOneShot(_insertBatteryAudioClip);

            AudioClip clipToPlay = null;

            if (isLose)
            {
                clipToPlay = _loseAudioClip;
            }
            else if (jingleIndex >= 0 && jingleIndex < _jingleAudioClips.Count)
            {
                clipToPlay = _jingleAudioClips[jingleIndex];
            }

            if (clipToPlay != null)
            {
                _audioSource.PlayOneShot(clipToPlay);
            }
        }

        [ClientRpc]
        private void RpcPlayWinSfx()
        {
            _audioSource.PlayOneShot(_jingleAudioClip);
        }

        private void OnChargeChanged(float oldCharge, float newCharge)
        {
            this.Log($"Charge changed everywhere Old: {oldCharge}, New: {newCharge}");
            _currentCharge.Value = newCharge;
        }
    }

    /// <summary>
    /// Added to each inserted battery by the fuse box; it holds that battery's charge so the charge
    /// can be subtracted when the battery is destroyed.
    /// </summary>
    public class FuseBoxBatteryLink : MonoBehaviour
    {
        private FuseBox _fuseBox;
        private float _charge;
        private bool _isExtracted;

        public void Setup(FuseBox fuseBox, float charge)
        {
            _fuseBox = fuseBox;
            _charge = charge;
        }

        private void OnDestroy()
        {
            // Only the server changes the list, and _isExtracted stops the same battery from being
            // reported twice.
            if (!NetworkServer.active) return;
            if (_isExtracted || _fuseBox == null) return;

            _isExtracted = true;
            _fuseBox.ExtractBattery(_charge);
        }
    }
}
