// Stand-in for the Input System's InputSystem class, holding the key and mouse state the example sets.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly HashSet<string> _controls = CreateControls();
        private static readonly HashSet<string> _pressed = new HashSet<string>();
        private static readonly List<InputAction> _enabledActions = new List<InputAction>();
        private static Vector2 _mouseDelta;

        static InputSystem()
        {
            Engine.FrameEnded += () => _mouseDelta = new Vector2(0f, 0f);
        }

        /// <summary>No devices come or go here, so this is never raised.</summary>
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        internal static Vector2 MouseDelta => _mouseDelta;

        /// <summary>
        /// Presses a control by its binding name (a..z, 0..9, space, leftShift, leftCtrl, escape,
        /// leftButton, rightButton, ...). Enabled actions bound to it react at once.
        /// </summary>
        public static void Press(string control)
        {
            CheckControl(control);
            if (_pressed.Add(control))
            {
                NotifyActions(control);
            }
        }

        public static void Release(string control)
        {
            CheckControl(control);
            if (_pressed.Remove(control))
            {
                NotifyActions(control);
            }
        }

        public static bool IsPressed(string control) => _pressed.Contains(control);

        /// <summary>Adds mouse motion for the current frame; it is cleared when the frame ends.</summary>
        public static void AddMouseDelta(Vector2 delta)
        {
            _mouseDelta = new Vector2(_mouseDelta.x + delta.x, _mouseDelta.y + delta.y);
        }

        internal static void AddEnabledAction(InputAction action) => _enabledActions.Add(action);

        internal static void RemoveEnabledAction(InputAction action) => _enabledActions.Remove(action);

        private static void NotifyActions(string control)
        {
            // Callbacks may enable or disable actions: actions enabled meanwhile do not see this
            // change, and ones disabled meanwhile (even if enabled again) are skipped.
            foreach ((InputAction action, int enableCount) in _enabledActions.ConvertAll(a => (a, a.EnableCount)))
            {
                if (action.enabled && action.EnableCount == enableCount && action.IsBoundTo(control))
                {
                    action.OnControlChanged();
                }
            }
        }

        private static void CheckControl(string control)
        {
            if (control == null || !_controls.Contains(control))
            {
                throw new ArgumentException($"Unknown control '{control}'", nameof(control));
            }
        }

        private static HashSet<string> CreateControls()
        {
            var controls = new HashSet<string>
            {
                "space", "enter", "tab", "backspace", "escape",
                "leftShift", "rightShift", "leftCtrl", "rightCtrl", "leftAlt", "rightAlt",
                "upArrow", "downArrow", "leftArrow", "rightArrow",
                "leftButton", "rightButton", "middleButton"
            };
            for (char c = 'a'; c <= 'z'; c++)
            {
                controls.Add(c.ToString());
            }
            for (char c = '0'; c <= '9'; c++)
            {
                controls.Add(c.ToString());
            }
            return controls;
        }
    }
}
