// Stand-in for UnityEngine's Resources: the assets example/ (or a test) registered under a path (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out Object a) && a != null ? a : null;

        // A registered prefab also answers for the component type on its root.
        public static T Load<T>(string path) where T : Object
        {
            Object a = Load(path);
            if (a is T t) return t;
            if (a is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent<T>();
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

        internal static void Clear() => assets.Clear();
    }
}
