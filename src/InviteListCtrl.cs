/*
 * Declares the fields of an invite list panel: a grid transform, a name label, a unit prefab, a
 * selection index and a list of InviteUnit entries.
 */
using System.Collections.Generic;
using Opsive.ThirdPersonController;
using PathologicalGames;
using TMPro;
using UnityEngine;

namespace Solvenex
{
    public class InviteListCtrl : MonoBehaviour
    {
        public Transform grid;
        public TextMeshProUGUI name_text;
        private int m_selected_index;
        public GameObject inviteUnitPrefab;
        private List<InviteUnit> invite_list;
    }
}
