/*
 * Serialized asset that maps sound names to audio clips and looks them up by the hash of each
 * name. The lookup table is built lazily on the first GetClip call.
 */
using Game.Infrastructure.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World
{
    [CreateAssetMenu(fileName = "ItemAudioConfig", menuName = "Configs/Items/ItemAudioConfig")]
    public class ItemAudioConfig : ScriptableObject
    {
        [System.Serializable]
        public struct SoundEntry
        {
            public string Name;
            public AudioClip Clip;
        }

        [SerializeField] private SoundEntry[] _sounds;

        private Dictionary<int, AudioClip> _clipCache;

        /// <summary>
        /// Callers must pass Animator.StringToHash of the entry's Name, the same hash BuildCache
        /// uses. An unknown hash logs an error and returns null.
        /// </summary>
        public AudioClip GetClip(int soundHash)
        {
            if (_clipCache == null)
                BuildCache();

            if (_clipCache.TryGetValue(soundHash, out var clip))
                return clip;

            this.LogError($"Audio clip with hash {soundHash} not found in config {name}!");
            return null;
        }

        /// <summary>
        /// Entries are hashed by name, and the first entry wins when two names share a hash. A null
        /// _sounds leaves the cache empty, so every lookup fails.
        /// </summary>
        private void BuildCache()
        {
            _clipCache = new Dictionary<int, AudioClip>();
            if (_sounds == null) return;

            foreach (var entry in _sounds)
            {
                int hash = Animator.StringToHash(entry.Name);
                if (!_clipCache.ContainsKey(hash))
                    _clipCache.Add(hash, entry.Clip);
            }
        }
    }
}
