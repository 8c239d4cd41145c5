// Stand-in for the Input System's InputActionMap: a named group of actions enabled together.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public IReadOnlyList<InputAction> actions => _actions;

        /// <summary>
        /// Duplicate action names are accepted here, whereas the Input System's AddAction throws on
        /// them.
        /// </summary>
        public InputAction AddAction(string name, InputActionType type = InputActionType.Button, params string[] bindings)
        {
            var action = new InputAction(name, type, bindings);
            _actions.Add(action);
            return action;
        }

        public void Enable()
        {
            foreach (InputAction action in _actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in _actions)
            {
                action.Disable();
            }
        }
    }
}
