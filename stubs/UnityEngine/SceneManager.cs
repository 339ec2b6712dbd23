// A stand-in for the Unity engine: scene loading only records the scene asked for; the host builds it.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// For the host: the scene last asked for, until the host takes it and sets this back to null.
        /// </summary>
        public static volatile string sceneAsked;

        public static void LoadScene(string sceneName)
        {
            sceneAsked = sceneName;
        }
    }
}
