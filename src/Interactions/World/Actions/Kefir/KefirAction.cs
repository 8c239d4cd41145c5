/*
 * Kefir state and visuals. KefirVisuals shows the liquid object only while the synced state, which
 * it reads as ConsumableData rather than KefirData, is not consumed.
 */
using System;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Kefir
{
    [Serializable]
    public class KefirData : ItemStateData
    {
        public bool IsFull = true;
    }

    public class KefirVisuals : ItemVisuals
    {
        [SerializeField] private GameObject _liquid;

        public override void UpdateData(byte[] data)
        {
            var consumableData = ItemStateData.Deserialize<ConsumableData>(data);

            if (consumableData == null) return;

            _liquid.SetActive(!consumableData.IsConsumed);
        }
    }
}
