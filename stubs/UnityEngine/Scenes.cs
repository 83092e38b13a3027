// Stand-in for UnityEngine.SceneManagement and UnityEngine.Rendering, which are not available here: scenes are build
// actions registered with EngineHost.RegisterScene and loaded at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
        public string path => "Assets/Scenes/" + name + ".unity";
        public bool isLoaded => !string.IsNullOrEmpty(sceneName);
        public bool IsValid() => isLoaded;
        /// <summary>
        /// Always -1 in this stub; Unity gives the scene's index in the build settings, and -1 only
        /// for a scene not listed there.
        /// </summary>
        public int buildIndex => -1;
        public GameObject[] GetRootGameObjects()
        {
            var l = new System.Collections.Generic.List<GameObject>();
            foreach (var g in Engine.LiveObjects()) if (g.transform.parent == null && !g.dontDestroy && sceneName == Engine.activeScene) l.Add(g);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name.GetHashCode();
    }

    public sealed class LoadSceneAsyncOperation : AsyncOperation
    {
        internal string scene;
        public override bool isDone => Engine.activeScene == scene && Engine.pendingScene == null;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        /// <summary>
        /// Fixed at 1 here; Unity returns the number of scenes that are currently loaded.
        /// </summary>
        public static int sceneCount => 1;
        internal static void RaiseLoaded(string name)
        {
            var s = new Scene(name);
            activeSceneChanged?.Invoke(default, s);
            sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        }
        internal static void ClearHandlers() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static Scene GetSceneByName(string name) => name == Engine.activeScene ? new Scene(name) : default;
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so an Additive load replaces the active scene just as Single does;
        /// Unity keeps the already loaded scenes for Additive.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) { Engine.RequestScene(sceneName); return new LoadSceneAsyncOperation { scene = sceneName }; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
    }
    public static class SplashScreen
    {
        public static bool isFinished => true;
        public static void Begin() { }
        public static void Stop(StopBehavior stopBehavior) { }
        public enum StopBehavior { StopImmediate, FadeOut }
    }
}
