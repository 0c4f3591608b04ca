// Engine stand-in: SceneManager destroys what the old scene held and asks the host to build the named scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(EngineHost.s_ActiveScene);
        }

        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return EngineHost.RequestScene(sceneName);
        }
    }

    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name { get { return m_Name; } }
    }
}
