/*
 * Fills up to three icon slots with the local daily task list, hiding unused slots, and shows a
 * per-slot tooltip in the current language on hover. Slot i always shows task_list[i], so the
 * hover index maps straight to the task list. The panel is shown or hidden by moving it, which
 * keeps its GameObject active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace Solvenex
{
    /// <summary>
    /// 目标处理项
    /// </summary>
    public class ChallengeTipsUI : MonoBehaviour
    {
        Transform icon_1;
        Image icon_1_icon;
        Transform icon_2;
        Image icon_2_icon;
        Transform icon_3;
        Image icon_3_icon;
        Transform intro;
        TextMeshProUGUI intro_text;
        /// <summary>
        /// Tooltip positions for slots 0, 1 and 2, each 100 units apart on x.
        /// </summary>
        List<Vector3> intro_pos_list = new List<Vector3>();
        Vector3 tarPos = Vector3.zero;
        Vector3 farPos = new Vector3(-10000, -10000, 0);
        void Awake()
        {
            icon_1 = transform.Find("icon_1");
            icon_1_icon = icon_1.Find("icon").GetComponent<Image>();
            icon_2 = transform.Find("icon_2");
            icon_2_icon = icon_2.Find("icon").GetComponent<Image>();
            icon_3 = transform.Find("icon_3");
            icon_3_icon = icon_3.Find("icon").GetComponent<Image>();
            intro = transform.Find("intro");
            intro_text = intro.Find("intro_text").GetComponent<TextMeshProUGUI>();
            intro_pos_list.Add(new Vector3(30, 310, 0));
            intro_pos_list.Add(new Vector3(130, 310, 0));
            intro_pos_list.Add(new Vector3(230, 310, 0));
        }

        void Start()
        {
            // With more than three tasks, only the first three are shown; with none, every icon
            // slot is hidden.
            List<int> task_list = DailyTaskMgr.Instance.GetLocalTaskList();
            if(task_list.Count == 0)
            {
                icon_1.gameObject.SetActive(false);
                icon_2.gameObject.SetActive(false);
                icon_3.gameObject.SetActive(false);
            }
            else if(task_list.Count == 1)
            {
                DailyTaskMgr.DailyTaskInfo info_1 = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[0]];
                icon_1_icon.sprite = info_1.icon;
                icon_1_icon.SetNativeSize();
                icon_2.gameObject.SetActive(false);
                icon_3.gameObject.SetActive(false);
            }
            else if(task_list.Count == 2)
            {
                DailyTaskMgr.DailyTaskInfo info_1 = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[0]];
                icon_1_icon.sprite = info_1.icon;
                icon_1_icon.SetNativeSize();
                DailyTaskMgr.DailyTaskInfo info_2 = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[1]];
                icon_2_icon.sprite = info_2.icon;
                icon_2_icon.SetNativeSize();
                icon_3.gameObject.SetActive(false);
            }
            else
            {
                DailyTaskMgr.DailyTaskInfo info_1 = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[0]];
                icon_1_icon.sprite = info_1.icon;
                icon_1_icon.SetNativeSize();
                DailyTaskMgr.DailyTaskInfo info_2 = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[1]];
                icon_2_icon.sprite = info_2.icon;
                icon_2_icon.SetNativeSize();
                DailyTaskMgr.DailyTaskInfo info_3 = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[2]];
                icon_3_icon.sprite = info_3.icon;
                icon_3_icon.SetNativeSize();
            }
            intro.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moving the panel to the origin or to the far position shows or hides it without
        /// deactivating it.
        /// </summary>
        public void Show()
        {
            transform.localPosition = tarPos;
        }

        public void Hide()
        {
            transform.localPosition = farPos;
        }

        /// <summary>
        /// index must be a slot from 0 to 2 that has a task, since it indexes both the task list
        /// and intro_pos_list.
        /// </summary>
        public void OnMouseEnter(int index)
        {
            intro.gameObject.SetActive(true);
            List<int> task_list = DailyTaskMgr.Instance.GetLocalTaskList();
            DailyTaskMgr.DailyTaskInfo info = DailyTaskMgr.Instance.dailyTaskInfoList[task_list[index]];
            intro_text.text = info.intro[GameSettingMgr.singleton.language];
            intro.transform.localPosition = intro_pos_list[index];
        }

        public void OnMouseExit()
        {
            intro.gameObject.SetActive(false);
        }
    }
}
