// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.QueueLoad(sceneName);
        }
    }
}
