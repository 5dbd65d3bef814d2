// Plain stand-in for the Unity engine: Time, Application, Debug and Resources.
// Host-only members: Application.persistentDataPath is settable, Application.openedURL and
// Application.quitRequested remember OpenURL and Quit, and Resources.Register names a prefab that
// Resources.Load returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
        public static string openedURL { get; private set; }
        public static bool quitRequested { get; private set; }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        // Nothing opens: the address is logged and remembered.
        public static void OpenURL(string url)
        {
            openedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void Reset()
        {
            openedURL = null;
            quitRequested = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void DrawRay(Vector3 start, Vector3 direction, Color color)
        {
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        // A placeholder file under Resources/ beside the assemblies, typed by its ending, else a
        // prefab the host registered, else null.
        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset) || prefabs.TryGetValue(path, out asset))
            {
                return asset;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
            {
                return null;
            }
            asset = Path.GetExtension(file) == ".physicsMaterial2D" ? (Object)new PhysicsMaterial2D() : new Material((Shader)null);
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return asset;
        }

        public static void Register(string path, Object prefab)
        {
            prefabs[path] = prefab;
        }

        internal static void Reset()
        {
            loaded.Clear();
            prefabs.Clear();
        }
    }
}
