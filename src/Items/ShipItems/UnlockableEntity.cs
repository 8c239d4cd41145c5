/*
 * Base for objects whose appearance follows a shop unlock. Start reads the unlock state once and
 * calls OnUnlocked or OnLocked. It then subscribes to later unlocks of the same id until the
 * object is destroyed. OnLocked runs only from Start, so a later change back to locked is not
 * reflected.
 */
using Game.Infrastructure.Core.Services.Unlock;
using Game.Infrastructure.Core.Shop.Configs;
using Game.Infrastructure.Injection;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.ShipItems
{
    public abstract class UnlockableEntity : MonoBehaviour
    {
        [SerializeField] private ShopUnlockableItem _unlockableItem;
        
        protected abstract void OnUnlocked();
        protected abstract void OnLocked();

        protected virtual void Start()
        {
            IUnlocksService unlocksService = ServiceLocator.G.Get<IUnlocksService>();
        
            if(unlocksService.IsUnlocked(_unlockableItem.Id))
                OnUnlocked();
            else
                OnLocked();

            
            // The subscription is tied to destroyCancellationToken, so it ends with the object.
            // Unlocks of other ids are ignored.
            unlocksService.OnItemUnlocked.Subscribe(unlockedId =>
            {
                if(unlockedId == _unlockableItem.Id)
                    OnUnlocked();
            }).RegisterTo(destroyCancellationToken);
        }
    }
}
