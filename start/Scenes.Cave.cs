using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// A hall of the spider cave (GameStageCtrl sorts a scene named "LevelCave" into the third level's
    /// stages), as a saved run may stand in: the heroes walk in from the left, and a tumour spider waits
    /// right of them.
    /// </summary>
    public static partial class Scenes
    {
        public const string CaveStageName = "LevelCave_hall_1";

        static void CaveStage()
        {
            StageCamera();
            GameStage stage = Stage(CaveStageName, "Spider Cave");
            stage.level = StageLevel.level_3;
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            Play.CaveStage(stage);
        }
    }
}
