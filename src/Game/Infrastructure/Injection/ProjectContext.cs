using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Injection
{
    /// <summary>
    /// Runs earlier than SceneContext's -1000 when both are already in a scene.
    /// </summary>
    [DefaultExecutionOrder(-1001)]
    public class ProjectContext : MonoBehaviour
    {
        private static ProjectContext _instance;
        [SerializeField] private List<MonoInstaller> _installers;
        private bool _installed;
        public static ProjectContext Instance => _instance;

        private void Awake()
        {
            // Only the first instance survives and persists. Later copies destroy themselves so
            // their bindings are never installed.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// SceneContext calls this after instantiating the prefab, or for one placed in the scene;
        /// Awake does not call it. Only the first call installs.
        /// </summary>
        public void Install()
        {
            if (_installed) return;
            _installed = true;

            foreach (var installer in _installers)
                installer.InstallBindings();
        }

        private void OnDestroy()
        {
            foreach (var installer in _installers)
                installer.Dispose();

            // A copy destroyed by Awake leaves the persistent instance in place.
            if (_instance == this)
                _instance = null;
        }
    }
}
