// Stand-in for Steamworks' Callback<T>, a registration of a handler for one callback type.
using System.Collections.Generic;

namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> _registered = new();

        private readonly DispatchDelegate _handler;

        private Callback(DispatchDelegate handler)
        {
            _handler = handler;
        }

        /// <summary>Registers the handler; it stays registered for the rest of the run.</summary>
        public static Callback<T> Create(DispatchDelegate handler)
        {
            var callback = new Callback<T>(handler);
            _registered.Add(callback);
            return callback;
        }

        internal static void Dispatch(T param)
        {
            // A copy, so handlers registered while dispatching wait for the next callback.
            foreach (var callback in _registered.ToArray())
            {
                callback._handler(param);
            }
        }
    }
}
