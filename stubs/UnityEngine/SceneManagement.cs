// Plain stand-in for the Unity engine: scene loading. LoadScene completes at the end of the frame:
// the objects not kept by DontDestroyOnLoad are destroyed, the active scene changes, then
// sceneLoaded is raised, where the host builds the scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string activeScene = string.Empty;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            Host.pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeScene };
        }

        internal static void SetActive(string sceneName)
        {
            activeScene = sceneName;
            if (sceneLoaded != null)
            {
                sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
            }
        }

        internal static void Reset()
        {
            activeScene = string.Empty;
            sceneLoaded = null;
        }
    }
}
