// Stand-in for Mirror's NetworkBehaviour: network state, start/stop callbacks and SyncVar hooks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// A [SyncVar] hook runs on the host with (old, new) whenever the server-side value changed: values are
    /// compared right after spawn and at the end of every frame. Commands and Rpcs are plain calls.
    /// </summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        private static readonly Dictionary<Type, SyncVarInfo[]> _syncVarCache = new Dictionary<Type, SyncVarInfo[]>();

        private NetworkIdentity _netIdentity;
        private object[] _syncVarValues;

        public NetworkIdentity netIdentity
        {
            get
            {
                if (_netIdentity is null)
                    _netIdentity = GetComponentInParent<NetworkIdentity>(true);

                return _netIdentity;
            }
            internal set => _netIdentity = value;
        }

        public uint netId => netIdentity is { } identity ? identity.netId : 0;

        public bool isServer => netIdentity is { } identity && identity.isServer;

        public bool isClient => netIdentity is { } identity && identity.isClient;

        public bool isLocalPlayer => netIdentity is { } identity && identity.isLocalPlayer;

        public bool isOwned => netIdentity is { } identity && identity.isOwned;

        public NetworkConnectionToClient connectionToClient => netIdentity is { } identity ? identity.connectionToClient : null;

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStopClient()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        public virtual void OnStopLocalPlayer()
        {
        }

        public virtual void OnStartAuthority()
        {
        }

        public virtual void OnStopAuthority()
        {
        }

        internal override void OnBuilt() => SnapshotSyncVars();

        /// <summary>Keeps the values seen when the object was built, so changes made before Spawn run their hooks at Spawn.</summary>
        internal void SnapshotSyncVars()
        {
            if (_syncVarValues != null)
                return;

            SyncVarInfo[] vars = SyncVarsOf(GetType());
            _syncVarValues = new object[vars.Length];

            for (int i = 0; i < vars.Length; i++)
                _syncVarValues[i] = vars[i].Field.GetValue(this);
        }

        /// <summary>
        /// In Mirror a host-side hook runs inside the SyncVar setter at the moment of assignment.
        /// Here it runs only when this compare finds a change, so several assignments between
        /// checks give one call with the first old and the last new value.
        /// </summary>
        internal void CheckSyncVars()
        {
            if (_syncVarValues == null)
                return;

            SyncVarInfo[] vars = SyncVarsOf(GetType());

            for (int i = 0; i < vars.Length; i++)
            {
                object old = _syncVarValues[i];
                object now = vars[i].Field.GetValue(this);

                if (Equals(old, now))
                    continue;

                _syncVarValues[i] = now;

                if (vars[i].Hook == null)
                    continue;

                // A hook that throws is logged and the loop goes on to the next SyncVar. Mirror's
                // generated setter lets the exception reach the assigning code.
                try
                {
                    vars[i].Hook.Invoke(this, new[] { old, now });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        private static SyncVarInfo[] SyncVarsOf(Type type)
        {
            if (_syncVarCache.TryGetValue(type, out SyncVarInfo[] vars))
                return vars;

            var list = new List<SyncVarInfo>();
            var chain = new List<Type>();

            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                chain.Insert(0, t);

            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = field.GetCustomAttribute<SyncVarAttribute>();

                    if (attribute != null)
                        list.Add(new SyncVarInfo(field, FindHook(type, attribute.hook, field)));
                }
            }

            return _syncVarCache[type] = list.ToArray();
        }

        private static MethodInfo FindHook(Type type, string hookName, FieldInfo field)
        {
            if (string.IsNullOrEmpty(hookName))
                return null;

            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == hookName && method.GetParameters().Length == 2)
                        return method;
                }
            }

            // Mirror's weaver rejects a missing hook when it builds; this stub only logs at
            // runtime and keeps the SyncVar without a hook.
            Debug.LogError($"SyncVar {type.Name}.{field.Name}: no hook method {hookName}(old, new).");
            return null;
        }

        private sealed class SyncVarInfo
        {
            public readonly FieldInfo Field;
            public readonly MethodInfo Hook;

            public SyncVarInfo(FieldInfo field, MethodInfo hook)
            {
                Field = field;
                Hook = hook;
            }
        }
    }
}
