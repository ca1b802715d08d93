// Stand-in for the Unity engine (UnityEngine.SceneManagement): Scene (a loaded scene, by name).
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        internal string m_Name;

        public string name => m_Name;
        public int buildIndex => SceneManager.BuildIndexOf(m_Name);
        public bool isLoaded => m_Name != null && SceneManager.IsLoaded(m_Name);
        public bool IsValid() => m_Name != null;

        public static bool operator ==(Scene a, Scene b) => a.m_Name == b.m_Name;
        public static bool operator !=(Scene a, Scene b) => a.m_Name != b.m_Name;
        public override bool Equals(object o) => o is Scene s && s.m_Name == m_Name;
        public override int GetHashCode() => m_Name == null ? 0 : m_Name.GetHashCode();
    }
}
