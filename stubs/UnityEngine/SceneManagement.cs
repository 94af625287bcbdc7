// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the host registers
// with Engine.AddScene; LoadScene takes effect at the start of the next frame, as in Unity.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        static int loads;
        internal Scene(string name) { this.name = name; handle = ++loads; }
        public string name { get; }
        public int handle { get; }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object obj) => obj is Scene s && this == s;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => Engine.ActiveScene;

        /// <summary>
        /// Unity accepts only root objects here, but this stub takes any object and sets the scene
        /// of it and its children, leaving its parent's scene unchanged.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            go.scene = scene;
            foreach (Transform child in go.transform) MoveGameObjectToScene(child.gameObject, scene);
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
            activeSceneChanged = null;
        }

        internal static void RaiseLoaded(Scene old, Scene loaded)
        {
            activeSceneChanged?.Invoke(old, loaded);
            sceneLoaded?.Invoke(loaded, LoadSceneMode.Single);
        }
    }
}
