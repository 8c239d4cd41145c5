/*
 * Serializable graphics preferences as reactive properties. FOV defaults to 70 and the monitor
 * index to 0.
 */
using System;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.Settings
{
    [Serializable]
    public class GraphicsSettings
    {
        [field: SerializeField] public SerializableReactiveProperty<float> FOV { get; private set; } = new SerializableReactiveProperty<float>(70f);
        [field: SerializeField] public SerializableReactiveProperty<int> Monitor { get; private set; } = new SerializableReactiveProperty<int>();
    }
}
