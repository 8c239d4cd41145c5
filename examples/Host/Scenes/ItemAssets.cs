using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions.World;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>The item assets: the database every part reads, and each item's data and prefabs.</summary>
    public static class ItemAssets
    {
        private static ItemsDatabase _database;

        public static ItemsDatabase Database => _database ??= CreateDatabase();

        private static ItemsDatabase CreateDatabase()
        {
            var database = ScriptableObject.CreateInstance<ItemsDatabase>();
            Host.Build.Set(database, "_items", new List<ItemData>());
            return database;
        }
    }
}
