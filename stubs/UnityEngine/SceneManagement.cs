// Stand-in for UnityEngine.SceneManagement (the engine is not available here): scenes are not files;
// the start registers a builder per scene name (Engine.RegisterScene) and loading runs it at the end
// of the frame, after destroying the objects not kept with DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            Engine.LoadScene(sceneName, operation);
            return operation;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}
