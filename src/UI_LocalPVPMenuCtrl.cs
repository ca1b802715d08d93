/*
 * Awake spawns the lobby prefab whose list index equals the current language value, then lifts the
 * scene-change cover.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class UI_LocalPVPMenuCtrl : MonoBehaviour
    {
        public List<GameObject> ui_lobby_list;

        #region UnityMessage
        // Use this for initialization
        void Awake()
        {
            Instantiate(ui_lobby_list[(int)GameSettingMgr.singleton.language]);
            UIMgr.Instance.sceneChange.UnCover();
        }
        #endregion UnityMessage
    }
}
