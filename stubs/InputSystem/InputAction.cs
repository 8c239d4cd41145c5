// Stand-in for the Input System's InputAction: a button or a WASD vector driven by named controls.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            public CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }

            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }

        private readonly List<string> _bindings = new List<string>();
        private string _up;
        private string _down;
        private string _left;
        private string _right;
        private Vector2 _value;

        /// <summary>
        /// Takes any number of binding names, where the Input System's constructor takes a single
        /// binding path.
        /// </summary>
        public InputAction(string name, InputActionType type = InputActionType.Button, params string[] bindings)
        {
            this.name = name;
            this.type = type;
            _bindings.AddRange(bindings);
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name { get; }
        public InputActionType type { get; }
        public IReadOnlyList<string> bindings => _bindings;
        public bool enabled { get; private set; }
        public bool inProgress { get; private set; }

        /// <summary>How many times this action was enabled: one disabled and enabled again starts afresh.</summary>
        internal int EnableCount { get; private set; }

        private bool IsComposite => _up != null;

        /// <summary>
        /// Binds a 2D vector composite: its parts Up (+y), Down (-y), Left (-x) and Right (+x) are
        /// given by With; the value is normalized when two directions are held.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        /// <summary>
        /// The composite name given to AddCompositeBinding is ignored here, so every composite
        /// becomes a 2D vector of these four parts, unlike the Input System, which builds the named
        /// composite type.
        /// </summary>
        public readonly struct CompositeSyntax
        {
            private readonly InputAction _action;

            public CompositeSyntax(InputAction action)
            {
                _action = action;
            }

            public CompositeSyntax With(string name, string binding)
            {
                _action.BindPart(name, binding);
                return this;
            }
        }

        private void BindPart(string part, string binding)
        {
            switch (part)
            {
                case "Up": _up = binding; break;
                case "Down": _down = binding; break;
                case "Left": _left = binding; break;
                case "Right": _right = binding; break;
            }
            _bindings.Add(binding);
        }

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            EnableCount++;
            InputSystem.AddEnabledAction(this);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            enabled = false;
            InputSystem.RemoveEnabledAction(this);
            _value = new Vector2(0f, 0f);
            if (inProgress)
            {
                inProgress = false;
                canceled?.Invoke(new CallbackContext(this));
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (IsComposite && typeof(TValue) == typeof(Vector2))
            {
                return (TValue)(object)_value;
            }
            if (!IsComposite && typeof(TValue) == typeof(float))
            {
                return (TValue)(object)_value.x;
            }
            string valueType = IsComposite ? nameof(Vector2) : "float";
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from action '{name}' (its value is {valueType})");
        }

        /// <summary>
        /// Bindings here are bare control names compared as exact strings, not control paths that
        /// the Input System resolves against devices.
        /// </summary>
        internal bool IsBoundTo(string control) => _bindings.Contains(control);

        /// <summary>
        /// Called when one of the bound controls changed: works out the new value and moves
        /// through started, performed and canceled as Unity does.
        /// </summary>
        internal void OnControlChanged()
        {
            Vector2 value = ComputeValue();
            bool wasZero = IsZero(_value);
            bool isZero = IsZero(value);
            bool changed = value.x != _value.x || value.y != _value.y;
            _value = value;

            if (wasZero && !isZero)
            {
                inProgress = true;
                started?.Invoke(new CallbackContext(this));
                // A callback may have disabled this action.
                if (enabled)
                {
                    performed?.Invoke(new CallbackContext(this));
                }
            }
            else if (!wasZero && isZero)
            {
                inProgress = false;
                canceled?.Invoke(new CallbackContext(this));
            }
            else if (!isZero && changed && inProgress)
            {
                performed?.Invoke(new CallbackContext(this));
            }
        }

        private Vector2 ComputeValue()
        {
            if (!IsComposite)
            {
                foreach (string binding in _bindings)
                {
                    if (InputSystem.IsPressed(binding))
                    {
                        return new Vector2(1f, 0f);
                    }
                }
                return new Vector2(0f, 0f);
            }

            float x = Axis(_right) - Axis(_left);
            float y = Axis(_up) - Axis(_down);
            if (x != 0f && y != 0f)
            {
                float scale = 1f / MathF.Sqrt(2f);
                x *= scale;
                y *= scale;
            }
            return new Vector2(x, y);
        }

        private static float Axis(string control) => InputSystem.IsPressed(control) ? 1f : 0f;

        private static bool IsZero(Vector2 value) => value.x == 0f && value.y == 0f;
    }
}
