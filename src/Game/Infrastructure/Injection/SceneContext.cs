/*
 * Makes sure one persistent ProjectContext exists and has installed its bindings, then runs this
 * scene's installers and disposes them when this object is destroyed. It runs just after
 * ProjectContext, so a ProjectContext placed in the same scene has already claimed the instance by
 * then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Injection
{
    [DefaultExecutionOrder(-1000)]
    public class SceneContext : MonoBehaviour
    {
        [SerializeField] private List<MonoInstaller> _installers;

        private void Awake()
        {
            if (ProjectContext.Instance == null)
            {
                // An empty path searches every Resources folder, and only the first result is
                // used.
                ProjectContext[] projectContexts = Resources.LoadAll<ProjectContext>(string.Empty);

                if (projectContexts.Length > 0 && projectContexts[0] != null)
                {
                    var projectContext = Instantiate(projectContexts[0]);
                    
                    projectContext.Install();
                    projectContext.name = projectContexts[0].name;
                }
            }
            else
            {
                // One placed in a scene set the instance in its own Awake and is installed here.
                ProjectContext.Instance.Install();
            }

            // Registering a type that a project installer already registered throws here.
            foreach (MonoInstaller installer in _installers)
                installer.InstallBindings();
        }

        private void OnDestroy()
        {
            foreach (MonoInstaller installer in _installers)
                installer.Dispose();
        }
    }
}
