/*
 * Serializable audio preferences. Each value is an R3 reactive property, so listeners can react to
 * changes and JsonUtility can save the values. All four volumes default to 1, the top of the 0–1
 * range that AudioService turns into 0 dB. The input device index defaults to 0 and push-to-talk
 * to off.
 */
using System;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.Settings
{
    [Serializable]
    public class AudioSettings
    {
        /// <summary>
        /// The [field: SerializeField] target lets Unity serialize the auto-property backing
        /// fields, which keeps these values in the settings file.
        /// </summary>
        [field: SerializeField] public SerializableReactiveProperty<int> InputDevice { get; private set; } = new SerializableReactiveProperty<int>();
        [field: SerializeField] public SerializableReactiveProperty<bool> PushToTalk { get; private set; } = new SerializableReactiveProperty<bool>();
        [field: SerializeField] public SerializableReactiveProperty<float> InputVolume { get; private set; } = new SerializableReactiveProperty<float>(1f);
        [field: SerializeField] public SerializableReactiveProperty<float> MasterVolume { get; private set; } = new SerializableReactiveProperty<float>(1f);
        [field: SerializeField] public SerializableReactiveProperty<float> MusicVolume { get; private set; } = new SerializableReactiveProperty<float>(1f);
        [field: SerializeField] public SerializableReactiveProperty<float> SfxVolume { get; private set; } = new SerializableReactiveProperty<float>(1f);
        [field: SerializeField] public SerializableReactiveProperty<float> VoiceChatVolume { get; private set; } = new SerializableReactiveProperty<float>(1f);
    }
}
