using UnityEngine.SceneManagement;

namespace Solvenex
{
    /// <summary>
    /// The active scene's name and build index, compared with the scene a room records.
    /// </summary>
    public static class SceneManagerHelper
    {
        public static string ActiveSceneName
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public static int ActiveSceneBuildIndex
        {
            get { return SceneManager.GetActiveScene().buildIndex; }
        }
    }
}
