/*
 * Asset describing one item type: its icon, first-person and third-person visuals, use settings,
 * world prefab, animator overrides and audio. It also holds the lists of use, collide and interact
 * actions, plus the initial state that a WorldItem serializes when it spawns on the server without
 * state of its own.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions.World.Actions;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World
{
    [CreateAssetMenu(menuName = "Configs/Items/ItemData", fileName = "ItemData")]
    public class ItemData : ScriptableObject
    {
        /// <summary>
        /// Set by OnValidate from the asset name, so renaming the asset changes the Id.
        /// </summary>
        [SerializeField] private int _id;
        
        public int Id => _id;
        
        [field: SerializeField] public Sprite Icon { get; private set; }
        [field: SerializeField] public ItemVisuals FppPrefab { get; private set; }
        [field: SerializeField] public ItemVisuals TppPrefab { get; private set; }
        [field: SerializeField] public bool RequiresTarget { get; private set; }
        [field: SerializeField] public float UseHoldTime { get; private set; }
        [field: SerializeField] public string UseHint { get; private set; }
        [field: SerializeField] public WorldItem WorldItemPrefab { get; private set; }
        [field: SerializeField] public AnimatorOverrideController FppAnimatorController { get; private set; }
        [field: SerializeField] public AnimatorOverrideController TppAnimatorController { get; private set; }
        [field: SerializeField] public ItemAudioConfig AudioConfig { get; private set;}
        
        /// <summary>
        /// SerializeReference lets each list hold instances of different concrete action
        /// subclasses, picked in the inspector.
        /// </summary>
        [SerializeReference, SubclassSelector] public List<ItemUseAction> UseActions = new List<ItemUseAction>();
        [SerializeReference, SubclassSelector] public List<ItemCollideAction> CollideActions = new List<ItemCollideAction>();
        [SerializeReference, SubclassSelector] public List<ItemInteractAction> InteractActions = new List<ItemInteractAction>();
        
        /// <summary>
        /// If this is null, WorldItem.OnStartServer falls back to a default ItemStateData.
        /// </summary>
        [SerializeReference, SubclassSelector] public ItemStateData InitialState;

        private void OnValidate()
        {
            // Animator.StringToHash gives the same int for the same name, so ItemsDatabase and
            // inventories can identify the type by name.
            if (!string.IsNullOrEmpty(name)) _id = Animator.StringToHash(name);
        }
    }
}
