/*
 * A process-wide registry that maps a service type to one instance, reached through a singleton
 * created on first access. Installers register services through Container, which calls Register
 * and, on dispose, the two-argument Unregister; consumers call Get. Register rejects a second
 * entry for the same type, and Get throws when none exists, so each registration must happen
 * before any lookup of that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Injection.ServiceLocator
{
    public class G : IDisposable
    {
        private readonly Dictionary<Type, IService> _services = new Dictionary<Type, IService>();
        private static G _instance;
        
        public static G Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new G();
                
                return _instance;
            }
        }

        public static void Register<T>(T service) where T : IService
        {
            // The key is the type argument, not the runtime type: Register<IMoneyService>(m) is
            // found by Get<IMoneyService>() but not by Get<MoneyService>().
            bool wasAdded = Instance._services.TryAdd(typeof(T), service);
            
            if (!wasAdded)
                throw new ArgumentException($"The service of type {typeof(T)} already exists.");
        }

        public static void Unregister<T>() where T : IService => 
            Instance._services.Remove(typeof(T));

        public static void Unregister(Type type, IService service)
        {
            bool isRegistered = Instance._services.ContainsValue(service);
            
            if (isRegistered == false)
                return;
            
            bool containsKey = Instance._services.ContainsKey(type);
            
            if (containsKey == false)
                return;
            
            var currentService = Instance._services.GetValueOrDefault(type);
            
            // Both operands are typed as IService, so this compares references; the entry is
            // removed only if it still holds this exact instance.
            if (currentService == service)
                Instance._services.Remove(type);
        } 
        
        [HideInCallstack]
        public static T Get<T>() where T : IService
        {
            bool found = Instance._services.TryGetValue(typeof(T), out IService service);
            
            if (found) 
                return (T)service;

            throw new InvalidOperationException($"The service of type {typeof(T)} does not exist.");
        }

        public void Dispose() => 
            _services.Clear();
    }
}
