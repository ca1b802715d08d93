using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
    /// <summary>
    /// The arena run (on system/PVPMgr): the order of the matches (a PVP game mode and its scene),
    /// drawn from the run's seed, and the mode of the match being played (pvpMode, set by the mode
    /// itself when its scene starts). A match scene is a scene of the build whose name has "pvp"
    /// and the mode's name without "PVP_" (e.g. "pvp_wealthy_1"), else any arena scene.
    /// </summary>
    public class PVPMgr : MonoBehaviour
    {
        [NonSerialized]
        public PVPMode pvpMode;

        /// <summary>
        /// False in the adventure (PVE), which reads it too.
        /// </summary>
        public bool getIsPVPMode
        {
            get { return GameSettingMgr.singleton.gameMode != GameMode.PVE; }
        }

        private List<GameMode> match_mode_list = new List<GameMode>();
        private List<string> match_scene_list = new List<string>();
        private int match_index;

        private static readonly string[] not_match_scenes = { "LoadPVPScene", "LocalPVPStatisticUI" };

        public void RestartGame()
        {
            pvpMode = null;
            match_index = 0;
            match_mode_list.Clear();
            match_scene_list.Clear();
        }

        /// <summary>
        /// Every PVP mode that has a scene, in an order drawn from seed.
        /// </summary>
        public void StartGame(int seed)
        {
            // Drawn with the engine's random, which DDSystem seeds with the master's seed around
            // this call (System.Random's first draws follow near seeds closely).
            UnityEngine.Random.InitState(seed);
            List<GameMode> modes = new List<GameMode>();
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
            {
                if (mode != GameMode.PVE && !modes.Contains(mode))
                {
                    modes.Add(mode);
                }
            }
            match_mode_list.Clear();
            match_scene_list.Clear();
            while (modes.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, modes.Count);
                List<string> scenes = GetModeScenes(modes[index], false);
                if (scenes.Count > 0)
                {
                    match_mode_list.Add(modes[index]);
                    match_scene_list.Add(scenes[UnityEngine.Random.Range(0, scenes.Count)]);
                }
                modes.RemoveAt(index);
            }
            match_index = 0;
        }

        /// <summary>
        /// Test runs play the mode set in the settings.
        /// </summary>
        public void StartGameTest(int seed)
        {
            UnityEngine.Random.InitState(seed);
            GameMode mode = GameSettingMgr.singleton.gameMode;
            List<string> scenes = GetModeScenes(mode, true);
            match_mode_list.Clear();
            match_scene_list.Clear();
            if (scenes.Count > 0)
            {
                match_mode_list.Add(mode);
                match_scene_list.Add(scenes[UnityEngine.Random.Range(0, scenes.Count)]);
            }
            match_index = 0;
        }

        private List<string> GetModeScenes(GameMode mode, bool anyArena)
        {
            List<string> scenes = new List<string>();
            List<string> arenas = new List<string>();
            string key = mode.ToString().Replace("PVP_", string.Empty).ToLower();
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                string scene_name = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
                string lower = scene_name.ToLower();
                if (!lower.Contains("pvp") || Array.IndexOf(not_match_scenes, scene_name) >= 0)
                {
                    continue;
                }
                arenas.Add(scene_name);
                if (lower.Contains(key))
                {
                    scenes.Add(scene_name);
                }
            }
            return scenes.Count == 0 && anyArena ? arenas : scenes;
        }

        /// <summary>
        /// The master sends every client to the next match (after the last, the first again).
        /// </summary>
        public void ChangeToNextMatchScene()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            if (match_mode_list.Count == 0)
            {
                Debug.LogError("No PVP match to play");
                return;
            }
            int index = match_index % match_mode_list.Count;
            match_index++;
            DDSystem.Instance.photonView.RPC("RpcPVPSetCurrentMode", PhotonTargets.All, match_mode_list[index], match_scene_list[index]);
        }

        public void RpcSetCurrentMode(GameMode cur_mode, string scene_name)
        {
            GameSettingMgr.singleton.gameMode = cur_mode;
            pvpMode = null;
            DDSystem.Instance.stageCtrl.ResetEveryClientsLoadSceneOverTag();
            PhotonNetwork.LoadLevel(scene_name);
        }

        /// <summary>
        /// The team with the best score in the match; Enemy when nobody scored.
        /// </summary>
        public Creature.TeamType GetWinnerTeam()
        {
            if (pvpMode == null)
            {
                return Creature.TeamType.Enemy;
            }
            return pvpMode.GetWinnerTeam();
        }

        public void EndGame()
        {
            pvpMode = null;
            match_index = 0;
        }
    }
}
