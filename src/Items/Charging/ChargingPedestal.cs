/*
 * Server-side receptacle that holds one battery WorldItem and charges it. TryInsertItem snaps the
 * battery onto the slot point, parents it there and makes its rigidbody kinematic. AddCharge then
 * rewrites the battery's synced state. Only items whose id matches the accepted battery data are
 * accepted, and only while the slot is empty.
 */
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Interactions.World.Actions.Battery;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.Charging
{
    public class ChargingPedestal : NetworkBehaviour, IItemReceptacle
    {
        [SerializeField] private Transform _batterySlotPoint;
        [SerializeField] private ItemData _acceptedBatteryData;
        [SerializeField] private float _maxCharge = 100f;
        
        WorldItem _currentBattery;
        public bool HasBattery => _currentBattery != null;

        public bool CanAcceptItem(int itemId, byte[] state)
        {
            return !HasBattery && itemId == _acceptedBatteryData.Id;
        }

        [Server]
        public bool TryInsertItem(GameObject itemInstance, byte[] state)
        {
            return TryInsertBattery(itemInstance);
        }

        [Server]
        private bool TryInsertBattery(GameObject physicalBattery)
        {
            if (HasBattery)
                return false;

            // Stores whatever WorldItem the object has, and a null result would leave HasBattery
            // false.
            _currentBattery = physicalBattery.GetComponent<WorldItem>();
            

            physicalBattery.transform.position = _batterySlotPoint.position;
            physicalBattery.transform.rotation = _batterySlotPoint.rotation;
            physicalBattery.transform.SetParent(_batterySlotPoint);
            
            if (physicalBattery.TryGetComponent(out Rigidbody rb))
            {
                rb.isKinematic = true;
            }


            return true;
        }

        [Server]
        public void AddCharge(float amount)
        {
            if (!HasBattery) return;
            this.Log("Added charge " + amount);
            BatteryData batteryData = ItemStateData.Deserialize<BatteryData>(_currentBattery.State);

            batteryData.Charge = Mathf.Clamp(batteryData.Charge + amount, 0f, _maxCharge);
            
            _currentBattery.Initialize(batteryData.Serialize());
        }
    }
}
