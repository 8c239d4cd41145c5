/*
 * In-world button that forwards a player's interaction to the nearest shop terminal as a Previous,
 * Next or Buy press, and supplies the matching hint text.
 */
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Player;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Shop
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class ShopTerminalButton : MonoBehaviour, IInteractable
    {
        [field: SerializeField] public float HoldTime { get; private set; }
        [SerializeField] private ShopButtonType _buttonType;

        private ShopTerminal _terminal;

        public bool IsUsable => true;
        public GameObject GameObject => gameObject;

        /// <summary>
        /// Links to the closest ShopTerminal by straight-line distance, found once at Start. On a
        /// tie the first terminal found is kept, and if there are no terminals _terminal stays
        /// null, so Interact does nothing.
        /// </summary>
        private void Start()
        {
            var allTerminals = FindObjectsOfType<ShopTerminal>();
            var distance = float.PositiveInfinity;
            
            foreach (var terminal in allTerminals)
            {
                var newDistance = Vector3.Distance(transform.position, terminal.transform.position);
                if (newDistance < distance)
                {
                    distance = newDistance;
                    _terminal = terminal;
                }
            }
        }

        public void Interact(SteamPlayer player)
        {
            if (_terminal != null)
            {
                _terminal.ServerHandleButton(player, _buttonType);
            }
        }

        /// <summary>
        /// Any button type other than the three known ones falls back to a generic label.
        /// </summary>
        public string GetHint()
        {
            return _buttonType switch
            {
                ShopButtonType.Previous => "Previous Item",
                ShopButtonType.Next => "Next Item",
                ShopButtonType.Buy => "Buy Item",
                _ => "Interact"
            };
        }
    }
}
