/*
 * Records each service it pushes into the global G registry, so that Dispose removes exactly those
 * entries and no others.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Injection
{
    public class Container: IDisposable
    {
        private readonly Dictionary<Type, IService> _services = new Dictionary<Type, IService>();
        
        public void Register<T>(T service) where T : IService
        {
            // G throws on a duplicate type first, so the local Add never runs for a service that G
            // rejects.
            G.Register(service);
            _services.Add(typeof(T), service);
        }

        public void Dispose()
        {
            foreach (KeyValuePair<Type, IService> service in _services)
                G.Unregister(service.Key, service.Value);
            
            _services.Clear();
        }
    }
}
