// Stand-in for Cinemachine's CinemachineInputAxisController: named controllers that feed mouse motion into the axes on the same object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Unity.Cinemachine
{
    [Serializable]
    public struct DefaultInputAxisDriver
    {
        public float AccelTime;
        public float DecelTime;
    }

    public class CinemachineInputAxisController : MonoBehaviour
    {
        [Serializable]
        public struct Reader
        {
            /// <summary>Axis change per unit of mouse motion.</summary>
            public float Gain;
        }

        [Serializable]
        public class Controller
        {
            /// <summary>The name of the axis it drives.</summary>
            public string Name;
            public bool Enabled = true;
            public Reader Input;
            public DefaultInputAxisDriver Driver;
        }

        [SerializeField] private List<Controller> _controllers = new List<Controller>();

        /// <summary>One controller an axis of the components on this object, made on first use.</summary>
        public List<Controller> Controllers
        {
            get
            {
                SynchronizeControllers();
                return _controllers;
            }
        }

        private void SynchronizeControllers()
        {
            foreach (var owner in GetComponents<IInputAxisOwner>())
            {
                foreach (var (name, vertical) in owner.Axes)
                {
                    if (Find(name) == null)
                    {
                        // Mouse up gives a positive y; the negative default gain makes it look up.
                        _controllers.Add(new Controller
                        {
                            Name = name,
                            Input = new Reader { Gain = vertical ? -1f : 1f },
                            Driver = new DefaultInputAxisDriver { AccelTime = 0.2f, DecelTime = 0.2f }
                        });
                    }
                }
            }
        }

        private Controller Find(string name)
        {
            foreach (var controller in _controllers)
            {
                if (controller.Name == name)
                {
                    return controller;
                }
            }

            return null;
        }

        /// <summary>Adds gain times this frame's mouse motion (x or y by axis) to each enabled controller's axis.</summary>
        private void Update()
        {
            SynchronizeControllers();
            var delta = Mouse.current.delta.ReadValue();

            foreach (var owner in GetComponents<IInputAxisOwner>())
            {
                foreach (var (name, vertical) in owner.Axes)
                {
                    var controller = Find(name);
                    if (controller == null || !controller.Enabled)
                    {
                        continue;
                    }

                    var amount = controller.Input.Gain * (vertical ? delta.y : delta.x);
                    if (amount != 0f)
                    {
                        owner.AddToAxis(name, amount);
                    }
                }
            }
        }
    }
}
