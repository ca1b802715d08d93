/*
 * Declares the fields of an online co-op menu panel: highlights, tip and dialog labels,
 * per-language strings, InviteListCtrl and DialogListCtrl links, cursor, count and input flag.
 */
using System.Collections.Generic;
using Opsive.ThirdPersonController;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class OnlineCoopUI : MonoBehaviour
    {
        public List<GameObject> menu_list;
        public TextMeshProUGUI tipsText;
        public TextMeshProUGUI dialog_tips_title_text;
        public TextMeshProUGUI dialog_tips_text;
        private List<DictionaryOfGameLanguageAndString> menu_name_str_list;
        private DictionaryOfGameLanguageAndString tips_str;
        private DDSystem ddSystem;
        private int current_index = 0;
        public InviteListCtrl inviteListCtrl;
        public DialogListCtrl dialogListCtrl;
        private int menu_count = 0;
        private bool isCanInput = true;
    }
}
