/*
 * Holds inspector references and state for an offline menu: menu objects with a current index and
 * count, input and continue flags, lobby member slots, key tips, and name and tip texts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Networking;
using TMPro;
namespace Solvenex
{
    public class OffLineUI : MonoBehaviour
    {
        public List<GameObject> menu_list;
        private int current_index = 0;
        private int menu_count;
        private bool isCanInput = true;

        [System.NonSerialized]
        public bool isCanContinues = true;

        public List<LobbyMemberUnit> member_list;
        private DDSystem ddSystem;
        private UIMgr uiMgr;
        public KeyTipsUI keyTipsUI;

        public TextMeshProUGUI tips_text;
        public TextMeshProUGUI name_text;
    }
}
