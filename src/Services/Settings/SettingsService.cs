/*
 * Groups the input, graphics and audio settings into one object that JsonUtility saves to and
 * loads from persistentDataPath/Settings/settings.json. Construction subscribes to
 * Application.quitting so the current values are saved when the application exits. Load must be
 * called explicitly. It overwrites the fields in place and keeps the defaults when no file exists.
 */
using System;
using System.IO;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.Settings
{
    [Serializable]
    public class SettingsService : ISettingsService
    {
        private const string FileName = "settings.json";
        private const string SavePath = "Settings";

        [field: SerializeField] public InputSettings Input { get; private set; } = new InputSettings();
        [field: SerializeField] public GraphicsSettings Graphics { get; private set; } = new GraphicsSettings();
        [field: SerializeField] public AudioSettings Audio { get; private set; } = new AudioSettings();

        public SettingsService()
        {
            // Each instance subscribes on its own, so every constructed SettingsService saves on
            // quit.
            Application.quitting += OnApplicationQuit;
        }

        private void OnApplicationQuit()
        {
            // Unsubscribes before saving so the handler runs at most once.
            Application.quitting -= OnApplicationQuit;
            Save();
        }

        public void Save()
        {
            var path = Path.Combine(Application.persistentDataPath, SavePath, FileName);

            var directoryPath = Path.GetDirectoryName(path);
            // Creates the Settings folder on first save. Without it WriteAllText would fail on a
            // fresh install.
            if (directoryPath != null && !Directory.Exists(directoryPath)) 
                Directory.CreateDirectory(directoryPath);
                    
            // Serializes the backing fields of the three groups marked with [field:
            // SerializeField].
            var json = JsonUtility.ToJson(this);
            File.WriteAllText(path, json);
        }
        
        public void Load()
        {
            var path = Path.Combine(Application.persistentDataPath, SavePath, FileName);;
            
            // A missing file leaves the values built by the constructor in place.
            if(File.Exists(path))
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), this);
        }
    }
}
