// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager.LoadScene by build index (PhotonNetwork.LoadLevel(int) uses it).
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= order.Count)
            {
                Debug.LogError("Cannot load scene: Invalid scene build index " + sceneBuildIndex);
                return;
            }
            LoadScene(order[sceneBuildIndex], mode);
        }
    }
}
