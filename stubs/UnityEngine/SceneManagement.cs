// Part of the stand-in for the Unity engine: scene loading (carried out at the end of the frame).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneRec rec;
        public bool isLoaded => rec != null && rec.loaded;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.RequestLoad(sceneName, mode == LoadSceneMode.Additive);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.RequestLoad(sceneName, mode == LoadSceneMode.Additive);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.RequestUnload(sceneName);

        public static Scene GetSceneByName(string name) =>
            new Scene { rec = Engine.scenes.Find(s => s.name == name && s.loaded) };
    }
}
