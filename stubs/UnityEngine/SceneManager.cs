// Stand-in for Unity's SceneManager: a load takes effect at the end of the frame, through the builders the host added to Engine.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return Engine.m_ActiveScene;
        }

        public static void LoadScene(int a_Index)
        {
            Engine.m_PendingScene = a_Index;
        }

        public static void LoadScene(string a_Name)
        {
            Engine.m_PendingScene = Engine.m_SceneNames.IndexOf(a_Name);
        }
    }
}
