// Stand-in for the Input System's devices: InputDevice, InputDeviceChange and the one Mouse.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added
    }

    public abstract class InputDevice
    {
    }

    public class Mouse : InputDevice
    {
        private Mouse()
        {
        }

        /// <summary>
        /// There is always exactly one mouse here and it is never null, unlike the Input System,
        /// where current is null when no mouse is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl("leftButton");
        public ButtonControl rightButton { get; } = new ButtonControl("rightButton");
        public Vector2Control delta { get; } = new Vector2Control();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private readonly string _control;

        internal ButtonControl(string control)
        {
            _control = control;
        }

        public bool isPressed => InputSystem.IsPressed(_control);
    }

    /// <summary>The mouse's motion this frame.</summary>
    public class Vector2Control
    {
        internal Vector2Control()
        {
        }

        public Vector2 ReadValue() => InputSystem.MouseDelta;
    }
}
