// Stand-in for the Unity engine (UnityEngine.SceneManagement): Scene (a loaded scene, by name).
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        internal string m_Name;

        public string name => m_Name;
        public int buildIndex => SceneManager.BuildIndexOf(m_Name);
    }
}
