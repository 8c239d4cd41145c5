/*
 * Builds the project context object and registers it under the name ProjectContext. The object
 * holds an audio service with a music source and SFX, alive and dead entries on the shared mixer,
 * an installer that holds that service, and the context that lists the installer.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Services.Audio;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Installers;
using UnityEngine;
using UnityEngine.Audio;

namespace Host.Scenes
{
    /// <summary>The ProjectContext prefab in Resources: the project installer and the audio service with its mixer.</summary>
    public static class ProjectContextPrefab
    {
        /// <summary>
        /// One static mixer that PlayerPrefab also uses for its voice chat groups.
        /// </summary>
        public static readonly AudioMixer Mixer = new AudioMixer("MainMixer");

        public static void Register()
        {
            GameObject prefab = Engine.BuildAsset(() =>
            {
                GameObject root = Build.Object("ProjectContext");
                Transform audio = Build.Object("AudioService", root.transform).transform;
                var music = Build.Add<AudioSource>("Music", audio);
                // The service keeps a pool size of 15 and plays music through the Music source
                // made just above.
                var audioService = Build.Add<AudioService>(audio.gameObject,
                    ("_audioMixer", Mixer),
                    ("_sfxGroup", new AudioMixerGroup(Mixer, "SFX")),
                    ("_aliveSnapshot", new AudioMixerSnapshot(Mixer, "Alive")),
                    ("_deadSnapshot", new AudioMixerSnapshot(Mixer, "Dead")),
                    ("_poolSize", 15),
                    ("_musicSource", music));
                // The installer is built from the service, then the context from the installer, so
                // each exists before it is referenced.
                var installer = Build.Add<ProjectInstaller>(root, ("_audioService", audioService));
                Build.Add<ProjectContext>(root, ("_installers", new List<MonoInstaller> { installer }));
                return root;
            });

            Resources.Register("ProjectContext", prefab);
        }
    }
}
