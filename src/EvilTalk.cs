/*
 * Shows a random line from a shared dialog table in the current language. On first use, if no
 * label was assigned, it finds the label under the child named "Text".
 */
using UnityEngine;
using TMPro;

namespace Solvenex
{
    public class EvilTalk : MonoBehaviour
    {
        public TextMeshProUGUI talking_text;

        public void Talking()
        {
            if(null == talking_text)
            {
                talking_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
            }
            int _randomNum = UnityEngine.Random.Range(0,NpcDialogCtrl.Instance.death_spirit_4_sacrifice_dialog.Count);
            talking_text.text = NpcDialogCtrl.Instance.death_spirit_4_sacrifice_dialog[_randomNum][GameSettingMgr.singleton.language];
        }
    }
}
