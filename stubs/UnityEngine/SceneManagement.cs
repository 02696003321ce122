// Stand-in for UnityEngine.SceneManagement: scenes are built by the code that UnityHost registered.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // As in Unity, the scene loads at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            UnityHost.Current.RequestScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = UnityHost.Current.ActiveScene };
        }
    }
}
