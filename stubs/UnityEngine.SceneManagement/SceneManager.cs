// Stand-in for UnityEngine.SceneManagement's SceneManager (Unity engine, not served by any registry): scenes are built by factories the host registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> factories = new Dictionary<string, Action>();
        private static readonly List<string> loaded = new List<string>();

        /// <summary>
        /// The host's hook: build creates the scene's objects (as the scene file would). The objects
        /// it creates, and those created later while it is the active scene, belong to it.
        /// </summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            factories[sceneName] = build;
        }

        /// <summary>
        /// As in Unity the load is not immediate: it happens at the end of the current frame (or of
        /// the next frame the engine runs). Single first destroys every root object not kept with
        /// DontDestroyOnLoad, then the new scene becomes the active one; Additive keeps the active scene.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !factories.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Engine.StartCoroutine(LoadAtEndOfFrame(sceneName, mode));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        private static IEnumerator LoadAtEndOfFrame(string sceneName, LoadSceneMode mode)
        {
            yield return new WaitForEndOfFrame();
            Load(sceneName, mode);
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            object active = Engine.CurrentScene;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Engine.RootGameObjects)
                {
                    if (!root.m_DontDestroyOnLoad)
                        Object.DestroyImmediate(root);
                }
                loaded.Clear();
            }
            loaded.Add(sceneName);
            Engine.CurrentScene = sceneName;
            try
            {
                factories[sceneName]();
            }
            finally
            {
                if (mode == LoadSceneMode.Additive && active != null)
                    Engine.CurrentScene = active;
            }
        }

        /// <summary>Destroys the root objects of the loaded scene of that name at once; false if none is loaded.</summary>
        public static bool UnloadScene(string sceneName)
        {
            if (!loaded.Remove(sceneName))
                return false;
            foreach (GameObject root in Engine.RootGameObjects.Where(go => Equals(go.m_Scene, sceneName)))
            {
                if (!root.m_DontDestroyOnLoad)
                    Object.DestroyImmediate(root);
            }
            return true;
        }
    }
}
