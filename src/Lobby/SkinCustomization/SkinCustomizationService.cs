/*
 * Persists skin choices as JSON in a Saves folder under Unity's persistent data path, writing on
 * every set and rereading the file on every get.
 */
using System.IO;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Lobby.SkinCustomization
{
    public class SkinCustomizationService : ISkinCustomizationService
    {
        private const string FileName = "skin_save.json";
        private const string SavePath = "Saves";

        private SkinData _skinData;

        /// <summary>
        /// Reads the file on each call; when no file exists, the value already held, whether set
        /// earlier or still default, is returned.
        /// </summary>
        public SkinData GetSkinData()
        {
            Load();
            return _skinData;
        }

        public void SetSkinData(SkinData skinData)
        {
            _skinData = skinData;
            this.Log(_skinData.BodyColorMain);
            Save();
        }

        private void Save()
        {
            string path = Path.Combine(Application.persistentDataPath, SavePath, FileName);
            string directory = Path.GetDirectoryName(path);
            
            // Creates the Saves folder on first save so WriteAllText has a directory to write
            // into.
            if (directory != null)
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            
            string json = JsonUtility.ToJson(_skinData);
            
            File.WriteAllText(path, json);
        }

        private void Load()
        {
            string path = Path.Combine(Application.persistentDataPath, SavePath, FileName);
            
            if (!File.Exists(path))
            {
                return;
            }
            
            string json = File.ReadAllText(path);
            
            // A successful read replaces the held value entirely.
            _skinData = JsonUtility.FromJson<SkinData>(json);
        }
    }
}
