// Stand-in for the Unity engine: Resources.Load (registered prefabs, and text files under the output's Resources folder).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab;
            if (Engine.prefabs.TryGetValue(path, out prefab) && !prefab.destroyed)
            {
                if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                    return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                    return prefab.GetComponent(systemTypeInstance);
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return null;
        }

        // <base dir>/Resources/<path> with any extension.
        static string FindFile(string path)
        {
            string full = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            if (File.Exists(full))
                return full;
            return files.Length > 0 ? files[0] : null;
        }
    }
}
