/*
 * Declares the fields of one invite entry: tips and join labels, a selection image, a runtime-only
 * message object and an input flag that starts true.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class InviteUnit : MonoBehaviour
    {
        public TextMeshProUGUI tips_text;
        public TextMeshProUGUI join_btn_text;
        public Image selected_image;
        [System.NonSerialized] public GameObject sendMsgObj;
        private bool isCanInput = true;
    }
}
