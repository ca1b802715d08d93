using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// A lost connection in an online run: the master's choice when another player drops (continue without him,
    /// or everyone back to the room), and the scene the room's restart loads to take the run up again.
    /// </summary>
    public static partial class Scenes
    {
        static void RegisterReconnect()
        {
            SceneManager.Register("ReconnectScene", ReconnectScene);
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Resources.Register("UI/Disconnect/TipBox_Disconnect_" + (GameLanguage)i, Prefabs.DisconnectTipBox);
        }

        /// <summary>Where the players of a dropped run meet again: a stage the heroes can be made in, and the
        /// controller (a scene view) that gathers the records and loads where the run goes on.</summary>
        static void ReconnectScene()
        {
            StageCamera();
            Stage("ReconnectScene", "");
            View(Obj("ReconnectCtrl"), 90).AddComponent<ReconnectCtrl>();
        }
    }

    public static partial class Prefabs
    {
        /// <summary>The tip shown when another player drops: its text and the two choices (continue, return to
        /// the room), each with the highlight of the selected one.</summary>
        public static GameObject DisconnectTipBox()
        {
            GameObject go = Obj("TipBox_Disconnect");
            Text("tips_str", go.transform);
            foreach (string choice in new[] { "no_text", "yes_text" })
                Text("Text", Obj(choice, go.transform, typeof(Image)).transform);
            go.AddComponent<DisconnectTip>();
            return go;
        }
    }
}
