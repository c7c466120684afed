// Part of the stand-in for the Unity engine: assets read from folders (Resources, asset bundles, the servers through WWW).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Assets are plain files under Resources or www beside the program, their extension choosing
    /// the kind, each loaded once and cached, with no real image or sound data read; WWW reads
    /// local folders synchronously instead of downloading.
    /// </summary>
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored and the sprite takes the texture's name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, name = texture.name };
    }

    public class RuntimeAnimatorController : Object { }

    // Reads the placeholder files whose extension says their kind, one object per file and kind.
    internal static class AssetFiles
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static Object Load(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            bool sprite = type == typeof(Sprite);
            string key = file + (sprite ? "|sprite" : "");
            if (cache.TryGetValue(key, out var o)) return o;
            switch (ext)
            {
                case ".txt": case ".json": o = new TextAsset { text = File.ReadAllText(file) }; break;
                // Every image is 256 by 256, whatever the file holds.
                case ".png": o = new Texture2D(256, 256); break;
                case ".wav": o = new AudioClip(); break;
                case ".prefab": o = new GameObject(name, null); break;
                case ".controller": o = new RuntimeAnimatorController(); break;
                default: return null;
            }
            o.name = name;
            if (sprite && o is Texture2D t) o = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            return cache[key] = o;
        }

        internal static Object Find(string folder, string path, Type type)
        {
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(f, type)).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)AssetFiles.Find(Root, path, typeof(T));

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => AssetFiles.Load(f, systemTypeInstance)).Where(systemTypeInstance.IsInstanceOfType).ToArray();
        }
    }

    public class AssetBundle : Object
    {
        internal string folder;
        public Object LoadAsset(string name) => AssetFiles.Find(folder, name, typeof(Object));
    }

    public class WWW : CustomYieldInstruction
    {
        public static string ServerRoot = Path.Combine(AppContext.BaseDirectory, "www");
        static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public WWW(string url)
        {
            int host = url.IndexOf("://", StringComparison.Ordinal);
            int slash = host < 0 ? -1 : url.IndexOf('/', host + 3);
            string path = Path.Combine(ServerRoot, slash < 0 ? "" : Uri.UnescapeDataString(url.Substring(slash + 1)));
            if (Directory.Exists(path))
            {
                if (!bundles.TryGetValue(path, out var b)) bundles[path] = b = new AssetBundle { folder = path, name = Path.GetFileName(path) };
                assetBundle = b;
                text = "";
            }
            else if (File.Exists(path)) text = File.ReadAllText(path);
            else error = "404 Not Found";
        }

        /// <summary>
        /// The version is ignored, so nothing is cached by version as in Unity.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public bool isDone => true;
        public string text { get; }
        public string error { get; }
        public AssetBundle assetBundle { get; }
        public override bool keepWaiting => !isDone;
        public void Dispose() { }
    }

    public static class Caching
    {
        public static bool ready => true;
    }
}
