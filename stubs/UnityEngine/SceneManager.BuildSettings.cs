// Stand-in for the Unity engine (UnityEngine.SceneManagement): the scenes in the build (the registered scenes, in order) and SceneUtility.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static int sceneCountInBuildSettings => order.Count;

        internal static string NameAt(int buildIndex) => buildIndex >= 0 && buildIndex < order.Count ? order[buildIndex] : null;
    }

    public static partial class SceneUtility
    {
        /// <summary>Unity's path form, "Assets/Scenes/name.unity"; empty for an index outside the build.</summary>
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            string name = SceneManager.NameAt(buildIndex);
            return name == null ? string.Empty : "Assets/Scenes/" + name + ".unity";
        }
    }
}
