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
        /// SceneContext calls this after instantiating the prefab; Awake does not call it.
        /// </summary>
        public void Install()
        {
            foreach (var installer in _installers)
                installer.InstallBindings();
        }

        private void OnDestroy()
        {
            foreach (var installer in _installers)
                installer.Dispose();

            _instance = null;
        }
    }
}
