// Stand-in for Unity's Instantiate: builds the clone's components, copies serialized fields and
// remaps references that point inside the cloned hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation,
            bool worldPositionStays = false) where T : Object
        {
            if (original is null)
                throw new ArgumentException("The Object you want to instantiate is null.");

            if (original is ScriptableObject || !(original is GameObject || original is Component))
            {
                var copy = (T)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject sourceRoot = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;

            Runtime.Suspended++;

            try
            {
                clone = CloneHierarchy(sourceRoot.transform, null, map).gameObject;

                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, map);
                }

                clone.name = sourceRoot.name + "(Clone)";

                if (parent != null)
                    clone.transform.SetParent(parent, worldPositionStays);

                if (position.HasValue)
                    clone.transform.position = position.Value;

                if (rotation.HasValue)
                    clone.transform.rotation = rotation.Value;
            }
            finally
            {
                Runtime.Suspended--;
            }

            if (Runtime.Suspended == 0 && !clone.IsAsset)
                Runtime.Awaken(new[] { clone });

            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        private static Transform CloneHierarchy(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.SetActiveSilently(source.gameObject.activeSelf);
            go.layer = source.gameObject.layer;
            go.tag = source.gameObject.tag;

            if (source.GetType() != typeof(Transform))
                go.AddComponent(source.GetType());

            Transform transform = go.transform;

            if (parent != null)
                transform.SetParent(parent, false);

            transform.localPosition = source.localPosition;
            transform.localRotation = source.localRotation;
            transform.localScale = source.localScale;
            map[source.gameObject] = go;
            map[source] = transform;

            foreach (Component component in source.gameObject.Components)
            {
                if (component is Transform || component.IsDestroyed)
                    continue;

                map[component] = go.AddComponent(component.GetType());
            }

            foreach (Transform child in source.Children)
                CloneHierarchy(child, transform, map);

            return transform;
        }

        /// <summary>Unity's serializer builds objects without a parameterless constructor too.</summary>
        internal static object New(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            (source as ISerializationCallbackReceiver)?.OnBeforeSerialize();

            foreach (FieldInfo field in SerializedFields(source.GetType()))
                field.SetValue(target, CopyValue(field.GetValue(source), map));

            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] fields))
                return fields;

            var list = new List<FieldInfo>();

            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                        list.Add(field);
                }
            }

            return _fields[type] = list.ToArray();
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                return false;

            if (field.IsDefined(typeof(SerializeReference)))
                return true;

            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializableType(field.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            // Nested collections such as arrays of arrays or lists of lists pass this check,
            // though Unity's serializer skips them.
            if (type.IsArray)
                return IsSerializableType(type.GetElementType());

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(type.GetGenericArguments()[0]);

            // Any struct passes here, where Unity serializes a custom struct only when it is
            // marked [Serializable].
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsSerializable && type.Assembly != typeof(object).Assembly);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    // Null is kept as null, where Unity's serializer gives a plain [Serializable]
                    // class field a new instance instead, except under SerializeReference.
                    return null;
                case Object unityObject:
                    return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
                case string:
                    return value;
            }

            Type type = value.GetType();

            if (type.IsPrimitive || type.IsEnum)
                return value;

            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);

                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);

                return copy;
            }

            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);

                foreach (object item in list)
                    copy.Add(CopyValue(item, map));

                return copy;
            }

            if (type.IsValueType || type.IsSerializable)
            {
                // Each occurrence becomes its own copy, so two fields that shared one object no
                // longer share it; Unity keeps that sharing for SerializeReference fields.
                object copy = type.IsValueType ? value : New(type);
                CopyFields(value, copy, map);
                return copy;
            }

            return value;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's AsyncInstantiateOperation: the copies are made at once, so it is already done.</summary>
    public sealed class AsyncInstantiateOperation<T> : AsyncOperation where T : Object
    {
        internal AsyncInstantiateOperation(T[] result)
        {
            Result = result;
            Complete();
        }

        public T[] Result { get; }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : System.Runtime.CompilerServices.INotifyCompletion
        {
            private readonly AsyncInstantiateOperation<T> _operation;

            internal Awaiter(AsyncInstantiateOperation<T> operation)
            {
                _operation = operation;
            }

            public bool IsCompleted => true;

            public T[] GetResult() => _operation.Result;

            public void OnCompleted(System.Action continuation) => continuation();
        }
    }
}
