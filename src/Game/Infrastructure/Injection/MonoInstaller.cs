/*
 * Base component for installers: subclasses register services through their own Container in
 * InstallBindings, and Dispose unregisters them.
 */
using System;
using UnityEngine;

namespace Game.Infrastructure.Injection
{
    public abstract class MonoInstaller: MonoBehaviour, IDisposable
    {
        protected readonly Container Container = new Container();

        public abstract void InstallBindings();

        public void Dispose() => 
            Container.Dispose();
    }
}
