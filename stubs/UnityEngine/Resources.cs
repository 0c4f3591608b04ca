// Engine stand-in: Resources reads text assets from the Resources folder beside the program. No prefab
// or art ships, so those load as null, unless the host has put a blank placeholder at that path
// (EngineHost.AddResource) because a job needs the object.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        internal static readonly System.Collections.Generic.Dictionary<string, Object> s_Placed = new System.Collections.Generic.Dictionary<string, Object>();

        private static Object Load(string path, Type type)
        {
            if (s_Placed.TryGetValue(path, out var placed)) return type.IsInstanceOfType(placed) ? placed : null;
            if (type != typeof(TextAsset) && type != typeof(Object)) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var ext in TextExtensions)
                if (File.Exists(basePath + ext))
                    return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
            return null;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest { m_Asset = Load(path, type), m_IsDone = true, m_Progress = 1f };
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_IsDone = true, m_Progress = 1f };
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }
}
