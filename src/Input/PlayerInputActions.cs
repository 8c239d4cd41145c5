/*
 * Builds four InputActionMaps in code: Player, Hotbar, UI and Voice. Each map sits in a nested
 * wrapper that creates its actions with default bindings and exposes them as properties. The outer
 * class creates all four and enables or disables them together, and each wrapper can also be
 * toggled on its own.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions: what Unity's generator would make from the project's actions asset,
/// written out plainly.
/// </summary>
public class PlayerInputActions
{
    /// <summary>
    /// Maps start disabled, so no action fires until Enable is called.
    /// </summary>
    public PlayerInputActions()
    {
        Player = new PlayerActions();
        Hotbar = new HotbarActions();
        UI = new UIActions();
        Voice = new VoiceActions();
    }

    public PlayerActions Player { get; }
    public HotbarActions Hotbar { get; }
    public UIActions UI { get; }
    public VoiceActions Voice { get; }

    /// <summary>
    /// All four maps are turned on together. With both active, Escape triggers Player.Pause and
    /// UI.Back at once.
    /// </summary>
    public void Enable()
    {
        Player.Enable();
        Hotbar.Enable();
        UI.Enable();
        Voice.Enable();
    }

    public void Disable()
    {
        Player.Disable();
        Hotbar.Disable();
        UI.Disable();
        Voice.Disable();
    }

    public class PlayerActions
    {
        private readonly InputActionMap _map = new InputActionMap("Player");

        public PlayerActions()
        {
            Move = _map.AddAction("Move", InputActionType.Value);
            // The 2DVector composite combines the four keys into one Vector2. Example: W plus D
            // gives up-right, normalized under the composite's default digital-normalized mode.
            Move.AddCompositeBinding("2DVector").With("Up", "w").With("Down", "s").With("Left", "a").With("Right", "d");
            // leftButton is bound here and to SpecNextPlayer. Since both sit in the same enabled
            // map, one click fires both actions.
            Attack = _map.AddAction("Attack", InputActionType.Button, "leftButton");
            Interact = _map.AddAction("Interact", InputActionType.Button, "e");
            Jump = _map.AddAction("Jump", InputActionType.Button, "space");
            Sprint = _map.AddAction("Sprint", InputActionType.Button, "leftShift");
            Crouch = _map.AddAction("Crouch", InputActionType.Button, "leftCtrl");
            Pause = _map.AddAction("Pause", InputActionType.Button, "escape");
            // rightButton is likewise shared with SpecPrevPlayer, so one press fires both actions.
            Back = _map.AddAction("Back", InputActionType.Button, "rightButton");
            Throw = _map.AddAction("Throw", InputActionType.Button, "g");
            SpecNextPlayer = _map.AddAction("SpecNextPlayer", InputActionType.Button, "leftButton");
            SpecPrevPlayer = _map.AddAction("SpecPrevPlayer", InputActionType.Button, "rightButton");
        }

        public InputAction Move { get; }
        public InputAction Attack { get; }
        public InputAction Interact { get; }
        public InputAction Jump { get; }
        public InputAction Sprint { get; }
        public InputAction Crouch { get; }
        public InputAction Pause { get; }
        public InputAction Back { get; }
        public InputAction Throw { get; }
        public InputAction SpecNextPlayer { get; }
        public InputAction SpecPrevPlayer { get; }

        public void Enable() => _map.Enable();

        public void Disable() => _map.Disable();
    }

    /// <summary>
    /// Four separate slot actions on keys 1 through 4. They are not one indexed action.
    /// </summary>
    public class HotbarActions
    {
        private readonly InputActionMap _map = new InputActionMap("Hotbar");

        public HotbarActions()
        {
            Slot1 = _map.AddAction("Slot1", InputActionType.Button, "1");
            Slot2 = _map.AddAction("Slot2", InputActionType.Button, "2");
            Slot3 = _map.AddAction("Slot3", InputActionType.Button, "3");
            Slot4 = _map.AddAction("Slot4", InputActionType.Button, "4");
        }

        public InputAction Slot1 { get; }
        public InputAction Slot2 { get; }
        public InputAction Slot3 { get; }
        public InputAction Slot4 { get; }

        public void Enable() => _map.Enable();

        public void Disable() => _map.Disable();
    }

    /// <summary>
    /// UI map with a single action: Escape as Back.
    /// </summary>
    public class UIActions
    {
        private readonly InputActionMap _map = new InputActionMap("UI");

        public UIActions()
        {
            Back = _map.AddAction("Back", InputActionType.Button, "escape");
        }

        public InputAction Back { get; }

        public void Enable() => _map.Enable();

        public void Disable() => _map.Disable();
    }

    /// <summary>
    /// Voice map with a single action: V as Talk.
    /// </summary>
    public class VoiceActions
    {
        private readonly InputActionMap _map = new InputActionMap("Voice");

        public VoiceActions()
        {
            Talk = _map.AddAction("Talk", InputActionType.Button, "v");
        }

        public InputAction Talk { get; }

        public void Enable() => _map.Enable();

        public void Disable() => _map.Disable();
    }
}
