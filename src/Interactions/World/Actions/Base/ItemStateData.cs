using System;
using System.Text;
using Newtonsoft.Json;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base
{
    /// <summary>
    /// Base class for all data models that describe a WorldItem state.
    /// Provides helper methods for byte-based serialization and deserialization.
    /// </summary>
    [Serializable]
    public class ItemStateData
    {
        /// <summary>
        /// Converts this instance into a byte array using JSON serialization.
        /// </summary>
        /// <returns>Serialized byte array representing this state.</returns>
        public byte[] Serialize()
        {
            string asString = JsonConvert.SerializeObject(this);
            return Encoding.UTF8.GetBytes(asString);
        }

        /// <summary>
        /// Deserializes the byte array back into a typed ItemStateData object.
        /// </summary>
        /// <param name="data">Raw byte array</param>
        /// <returns>Deserialized instance of type T</returns>
        public static T Deserialize<T>(byte[] data) where T : ItemStateData, new()
        {
            // Null or empty data gives a default instance, so callers never get null from this
            // method.
            if (data == null || data.Length == 0)
                return new T();

            var result = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
            // A JSON "null" payload also gives a default instance instead of null.
            return result ?? new T();
        }
    }
}
