// Stands in for UnityEngine.Resources, ResourceRequest and TextAsset: loads data files, prefab files and art placeholders by path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_dataExtensions = { ".xml", ".txt", ".csv", ".json", ".bytes" };
        static readonly string[] s_audioExtensions = { ".wav", ".mp3", ".ogg" };
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        static Resources() { EngineLoop.OnReset += () => s_cache.Clear(); }

        static string Root { get { return EngineLoop.ResourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Root + "|" + path + "|" + type.FullName;
            Object o;
            if (s_cache.TryGetValue(key, out o) && o != null) return o;
            o = LoadUncached(path, type);
            if (o != null) s_cache[key] = o;
            return o;
        }

        static Object LoadUncached(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            bool wantsGo = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsGo && File.Exists(file + ".prefab"))
            {
                GameObject go = type == typeof(GameObject) ? PrefabLoader.Load(File.ReadAllText(file + ".prefab"), path) : Load<GameObject>(path);
                return type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
                foreach (string ext in s_dataExtensions)
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
            // An untyped load finds an audio file as a clip; the file is only a marker (blank placeholder clip).
            if (type == typeof(Object))
                foreach (string ext in s_audioExtensions)
                    if (File.Exists(file + ext)) return Placeholder(typeof(AudioClip), Path.GetFileName(path));
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type)) return null;
            return Placeholder(type, Path.GetFileName(path));
        }

        // Art and audio (Sprite, AudioClip, Texture, Material...) are not in the repo: a blank object named after the path.
        internal static Object Placeholder(Type type, string name)
        {
            Object o = (Object)Serialization.New(type);
            o.name = name;
            return o;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        // Loads at once: the request is already done when returned.
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

        // Nothing is held that can be freed (the prefab cache is kept, as Unity keeps assets still referenced).
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object m_asset;

        internal ResourceRequest(Object asset) { m_asset = asset; }

        public Object asset { get { return m_asset; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return new System.Text.UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_bytes; } }

        public override string ToString() { return text; }
    }
}
