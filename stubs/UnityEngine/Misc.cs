// Part of the stand-in for the Unity engine: time, input, screen, application, logging, JSON, PlayerPrefs, camera, animator, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Time and input advance only as the engine's Frame and EnginePlayer move them, the screen
    /// size is fixed, and prefs live in a JSON file.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        internal static bool down, held;
        public static bool GetMouseButton(int button) => button == 0 && (held || down);
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = "save";
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("EXCEPTION: " + exception);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills properties and dictionaries, which Unity's JsonUtility skips.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteAll() => Prefs.Clear();

        public static void Save()
        {
            if (prefs == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFrom)));
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(prefs, Formatting.Indented));
        }
    }

    public class Camera : Behaviour
    {
        static Camera main_;

        public static Camera main
        {
            get
            {
                // Unity gives null when no camera is tagged MainCamera; here one is made at z -10
                // on first use.
                if (main_ == null)
                {
                    main_ = new GameObject("Main Camera", null).AddComponent<Camera>();
                    main_.transform.localPosition = new Vector3(0, 0, -10);
                }
                return main_;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            new Vector3((position.x - 0.5f) * Screen.width / 100f, (position.y - 0.5f) * Screen.height / 100f, position.z);
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Stop() { }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.Timeline
{
    internal static class Placeholder { }
}
