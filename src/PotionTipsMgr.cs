/*
 * Routes tip messages to one of two child tip boxes and places the chosen box at a left or right
 * position.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class PotionTipsMgr : MonoBehaviour
    {
        private PotionTipsBox tipBox_1;
        private PotionTipsBox tipBox_2;

        private Vector3 left_pos = new Vector3(-770, -368, 0);
        private Vector3 right_pos = new Vector3(660, -368, 0);
        /// <summary>
        /// The boxes come from the first two children, so child order decides which box goes left
        /// and which goes right.
        /// </summary>
        private void Start()
        {
            tipBox_1 = transform.GetChild(0).GetComponent<PotionTipsBox>();
            tipBox_2 = transform.GetChild(1).GetComponent<PotionTipsBox>();
        }

        /// <summary>
        /// In local multiplayer, player 0 uses the first box at left_pos and player 1 the second
        /// box at right_pos; any other index shows nothing. Other game types always use the first
        /// box. The position is set after ShowTip because the box does not place itself.
        /// </summary>
        [DoNotRename]
        public void ShowTips(Hero h, string tips)
        {
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                if (h.PlayerIndex == 0)
                {
                    tipBox_1.ShowTip(tips);
                    tipBox_1.transform.localPosition = left_pos;
                }
                else if (h.PlayerIndex == 1)
                {
                    tipBox_2.ShowTip(tips);
                    tipBox_2.transform.localPosition = right_pos;
                }
            }
            else
            {
                tipBox_1.ShowTip(tips);
                tipBox_1.transform.localPosition = left_pos;
            }
        }

        public void HideAll()
        {
            tipBox_1.Hide();
            tipBox_2.Hide();
        }
    }

}
