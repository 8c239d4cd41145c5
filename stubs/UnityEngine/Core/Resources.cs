// Stand-in for Unity's Resources: what the example registered, found by type.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly List<(string path, Object asset)> _assets = new List<(string, Object)>();

        /// <summary>Not Unity's: the example registers an asset under a Resources path.</summary>
        public static void Register(string path, Object asset) => _assets.Add((path, asset));

        public static T[] LoadAll<T>(string path) where T : Object =>
            _assets.Where(a => a.path.StartsWith(path)).Select(a => Find<T>(a.asset)).Where(a => a != null).ToArray();

        public static T Load<T>(string path) where T : Object =>
            _assets.Where(a => a.path == path).Select(a => Find<T>(a.asset)).FirstOrDefault(a => a != null);

        private static T Find<T>(Object asset) where T : Object =>
            asset as T ?? (asset as GameObject)?.GetComponent<T>();
    }
}
