/*
 * Hands out pooled dialog boxes and keeps them ordered under this object. GetDialogBox picks a
 * prefab by text length and language, then reuses a free pooled box with the same name or
 * instantiates a new one. It parents the box here and resets its transform. Every frame, Update
 * re-sorts the child boxes so that a higher DialogBox.index comes earlier among the siblings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class DialogBoxMgr : MonoBehaviour
    {
        /// <summary>
        /// The prefab and count lists run in parallel: a text shorter than nums[i] gets prefab[i].
        /// </summary>
        public List<GameObject> english_dialog_prefab;
        public List<GameObject> chinese_dialog_prefab;

        public List<int> english_dialog_num;
        public List<int> chinese_dialog_num;

        /// <summary>
        /// Every box this manager has created, free or in use; DialogBox.isCanReuse marks the free
        /// ones.
        /// </summary>
        List<DialogBox> using_dialog_list;

        void Start()
        {

            using_dialog_list = new List<DialogBox>();
        }

        /// <summary>
        /// A selection sort over the children. Pass j finds the highest remaining index and moves
        /// it to sibling slot j, so indices 1, 3, 2 end up ordered 3, 2, 1.
        /// </summary>
        void Update()
        {
            DialogBox[] dialog_list_tmp = GetComponentsInChildren<DialogBox>();
            List<DialogBox> dialog_list = new List<DialogBox>(dialog_list_tmp);

            int count = dialog_list.Count;
            for (int j=0; j<count;j++)
            {
                DialogBox max_index_dialogbox = null;
                for (int i = 0; i < dialog_list.Count; i++)
                {
                    if (max_index_dialogbox == null)
                    {
                        if (dialog_list[i] == null)
                        {
                            continue;
                        }
                        max_index_dialogbox = dialog_list[i];
                    }
                    else
                    {

                        DialogBox current_dialogbox = dialog_list[i];

                        if (current_dialogbox == null)
                        {
                            continue;
                        }
                        if (current_dialogbox.index > max_index_dialogbox.index)
                        {
                            max_index_dialogbox = current_dialogbox;
                        }
                    }
                }

                if (max_index_dialogbox != null)
                {
                    max_index_dialogbox.transform.SetSiblingIndex(j);
                }
                dialog_list.Remove(max_index_dialogbox);
            }
        }

        /// <summary>
        /// Boxes are matched by name to their prefab, so only a box made from the same prefab is
        /// reused.
        /// </summary>
        public DialogBox GetDialogBox(string dialog)
        {
            GameObject new_dialog = ChoiceGameObject(dialog);
            DialogBox dialog_box = null;
            for (int i = 0; i < using_dialog_list.Count; i++)
            {
                if (using_dialog_list[i].name.Equals(new_dialog.name))
                {
                    if (using_dialog_list[i].isCanReuse)
                    {
                        dialog_box = using_dialog_list[i];
                        dialog_box.isCanReuse = false;
                        break;
                    }
                }
            }
            if (dialog_box == null)
            {
                GameObject new_go = Instantiate(new_dialog);
                // The "(Clone)" suffix is removed so that the name comparison above matches on
                // later calls.
                new_go.transform.name = new_go.transform.name.Replace("(Clone)", string.Empty);
                dialog_box = new_go.GetComponent<DialogBox>();
                using_dialog_list.Add(dialog_box);
            }
            dialog_box.transform.SetParent(transform);
            dialog_box.transform.localScale = Vector3.one;
            dialog_box.transform.localPosition = Vector3.zero;
            // Reused boxes already had the flag cleared above; new instances are marked busy here.
            dialog_box.isCanReuse = false;
            return dialog_box;
        }

        /// <summary>
        /// Only English and SimplifiedChinese assign the lists; for any other language nums stays
        /// null.
        /// </summary>
        GameObject ChoiceGameObject(string dialog)
        {
            int content_length = dialog.Length;
            List<int> nums = null;
            List<GameObject> dialog_prefab = null;
            

            switch (GameSettingMgr.singleton.language)
            {
                case GameLanguage.English:
                    nums = english_dialog_num;
                    dialog_prefab = english_dialog_prefab;
                    break;
                case GameLanguage.SimplifiedChinese:
                    nums = chinese_dialog_num;
                    dialog_prefab = chinese_dialog_prefab;
                    break;
            }


            GameObject result = null;

            // The first threshold above the length wins. With nums [10, 30, 60], a length of 25
            // picks prefab 1; a length of 70 matches none and falls back to the last prefab.
            for (int i = 0; i < nums.Count; i++)
            {
                if (content_length < nums[i])
                {
                    result = dialog_prefab[i];
                    break;
                }
            }
            if (result == null)
            {
                result = dialog_prefab[nums.Count - 1];
            }
            return result;
        }
    }
}
