/*
 * One talent tree. Its active state means unlocked, and its children are talents addressed by
 * sibling index. It builds and reads the per-tree part of the manager's save data, storing each
 * active talent's index, level and cap, restoring talents by that index, and summing their soul
 * refunds. Round changes are forwarded to every child talent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class GeniusTree : MonoBehaviour
    {
        public object GetTreeInfo()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // A locked tree saves an empty genius_list.
            dict.Add("isUnLock", gameObject.activeSelf);

            List<object> genius_list = new List<object>();
            if (gameObject.activeSelf)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    GameObject ge = transform.GetChild(i).gameObject;
                    if (ge.activeSelf)
                    {
                        // Inactive talents are left out, so their level is not saved.
                        genius_list.Add(ge.GetComponent<Genius>().GetGeniusInfo());
                    }
                }
            }
            dict.Add("genius_list", genius_list);
            return dict;
        }

        public int RecoverGeniusToSoul(object tree_obj)
        {
            int soul_num = 0;
            Dictionary<string, object> dict = tree_obj as Dictionary<string, object>;
            List<object> genius_list = dict["genius_list"] as List<object>;
            for (int i = 0; i < genius_list.Count; i++)
            {
                Dictionary<string, object> ge = genius_list[i] as Dictionary<string, object>;
                // The saved index is the talent's sibling position in this tree; indices outside
                // the tree are skipped, as in SetTreeInfo.
                int index = Convert.ToInt32(ge["index"]);
                if (transform.childCount > index)
                {
                    soul_num += transform.GetChild(index).GetComponent<Genius>().RecoverToSoul(genius_list[i]);
                }
            }

            return soul_num;
        }

        public void SetTreeInfo(object tree_obj)
        {
            // Activates the tree, then restores each saved talent by index. Talents missing from
            // the save keep their current state, and indices beyond the child count are skipped.
            gameObject.SetActive(true);

            Dictionary<string, object> dict = tree_obj as Dictionary<string, object>;

            List<object> genius_list = dict["genius_list"] as List<object>;

            for (int i = 0; i < genius_list.Count; i++)
            {
                Dictionary<string, object> ge = genius_list[i] as Dictionary<string, object>;
                int index = Convert.ToInt32(ge["index"]);
                if (transform.childCount > index)
                {
                    transform.GetChild(index).GetComponent<Genius>().SetGenuisInfo(genius_list[i]);
                }
            }
        }

        public void GameRoundUp(int gameRound)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Inactive talents receive the round too, so a cap such as LifeStealGenius's can
                // rise before the talent is learned.
                transform.GetChild(i).GetComponent<Genius>().GameRoundUp(gameRound);
            }
        }
    }
}
