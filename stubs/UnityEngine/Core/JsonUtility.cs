// Stand-in for Unity's JsonUtility on Newtonsoft.Json: serialized fields only, with the
// serialization callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Reuse,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, _settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            // Any type is created here; Unity's FromJson throws for MonoBehaviour and
            // ScriptableObject types, which need FromJsonOverwrite.
            object result = Cloner.New(type);
            JsonConvert.PopulateObject(json, result, _settings);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, _settings);

        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();

                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(Cloner.IsSerialized));
                }

                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);

                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }

                return contract;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType == typeof(string) || objectType.IsEnum || objectType.IsArray
                    || (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>)))
                    return base.CreateContract(objectType);

                return CreateObjectContract(objectType);
            }
        }
    }
}
