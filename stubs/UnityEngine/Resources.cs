// Stand-in for the Unity engine: Resources (assets registered by the scenes through Resources.Add).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (_assets.TryGetValue(path, out asset) && asset)
            {
                return asset;
            }
            return null;
        }

        public static void Add(string path, Object asset)
        {
            _assets[path] = asset;
        }

        internal static bool Contains(Object asset)
        {
            return _assets.ContainsValue(asset);
        }

        internal static void Clear()
        {
            _assets.Clear();
        }
    }
}
