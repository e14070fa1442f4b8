// Stand-in for UnityEngine.SceneManagement: the host registers each scene by name with a method that builds
// it; loading destroys the scene objects that are not kept (DontDestroyOnLoad) and runs that method.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public bool isLoaded { get; }

        internal Scene(string name, bool isLoaded) => (this.name, this.isLoaded) = (name, isLoaded);
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builds = new Dictionary<string, Action>();
        static string active = "";

        // Not Unity's: the host's scene, built (with wake-up deferred) each time it is loaded.
        public static void Register(string sceneName, Action build) => builds[sceneName] = build;

        public static void LoadScene(string sceneName)
        {
            if (!builds.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            Engine.UnloadScene();
            bool wasBuilding = Engine.Building;
            Engine.Building = true;
            try
            {
                build();
                active = sceneName;
            }
            finally
            {
                Engine.Building = wasBuilding;
            }
        }

        // The load happens in the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.NextFrame(() =>
            {
                LoadScene(sceneName);
                op.Done();
            });
            return op;
        }

        public static Scene GetActiveScene() => new Scene(active, true);

        public static Scene GetSceneByName(string name) => new Scene(name, name == active);

        internal static void Clear()
        {
            builds.Clear();
            active = "";
        }
    }
}
