/*
 * On start, randomly picks hide_num indices, keeps the hide_list objects at those indices and
 * network-destroys the rest, and destroys show_list objects at those indices plus those past the
 * player count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class PVP_Pedestal_Choice : MonoBehaviour
    {
        public List<GameObject> show_list;
        public List<GameObject> hide_list;

        public int hide_num = 1;
        
        // Start is called before the first frame update
        void Start()
        {
            List<int> hide_ids = new List<int>();

            //先随机选几个物体做隐藏
            for (int i = 0; i < hide_num; i++)
            {
                // Picks can repeat, and the same indices are also applied to show_list.
                int idx = Random.Range(0, hide_list.Count);
                hide_ids.Add(idx);
            }

            int show_count = 0;
            //先销毁多余的物体
            for (int i = 0; i < show_list.Count; i++)
            {
                if (hide_ids.Contains(i))
                {
                    PhotonNetwork.Destroy(show_list[i]);
                }
                else
                {
                    show_count++;
                    // With player_num 3, four show objects and hidden index 1: i=0 count 1 kept,
                    // i=1 destroyed, i=2 count 2 kept, i=3 count 3 destroyed.
                    if (show_count >= GameSettingMgr.singleton.player_num)
                    {
                        PhotonNetwork.Destroy(show_list[i]);
                    }
                }
            }

            for (int i = 0; i < hide_list.Count; i++)
            {
                if (!hide_ids.Contains(i))
                {
                    PhotonNetwork.Destroy(hide_list[i]);
                }
            }
        }
    }

}
