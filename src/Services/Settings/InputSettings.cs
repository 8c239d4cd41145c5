/*
 * Serializable input preferences as reactive properties. Sensitivity defaults to 10 and mouse
 * acceleration to 1.
 */
using System;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.Settings
{
    [Serializable]
    public class InputSettings
    {
        [field: SerializeField] public SerializableReactiveProperty<float> Sensitivity { get; private set; } = new SerializableReactiveProperty<float>(10f);
        [field: SerializeField] public SerializableReactiveProperty<float> MouseAcceleration { get; private set; } = new SerializableReactiveProperty<float>(1f);
    }
}
