/*
 * Boss health panel that copies each boss's hit points into an image fill and can flash a shaking
 * dialog. SetBossStatus stores the boss list, count and portrait, and Update then sets every bar
 * each frame. StateChange, also reached through ChangeBoss, shows a randomly chosen dialog sprite
 * and shakes it for one second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class BossStatusUI : MonoBehaviour
    {
        public List<Image> hpBar_list;
        public Image head_portrait;

        private List<Monster> boss_list;
        /// <summary>
        /// Set only in SetBossStatus; ChangeBoss replaces the list but keeps this count.
        /// </summary>
        private int boss_count;

        //for check change boss
        public List<Sprite> change_stage_dialog;
        private Image dialog;
        private Transform dialog_bg;

        private bool isShake = false;
        private Vector3 origin_pos;
        private float shakeTimer = 0.0f;

        private void Start()
        {
            dialog = transform.Find("dialog_bg/dialog").GetComponent<Image>();
            dialog_bg = transform.Find("dialog_bg");
            origin_pos = dialog_bg.transform.localPosition;
        }

        private void Update()
        {
            if (boss_count > 0)
            {
                for (int i = 0; i < boss_count; i++)
                {
                    Monster boss = boss_list[i];
                    // Example: CurrentHp 250 of maxHp 1000 gives a fill of 0.25. Bosses without a
                    // matching bar in hpBar_list are skipped.
                    float progress = (float)boss.propertiesInspector.CurrentHp / (float)boss.propertiesInspector.maxHp;
                    if (i < hpBar_list.Count)
                        hpBar_list[i].fillAmount = progress;
                }
            }

            if (isShake)
            {
                UpdateShakeDialog();
            }
        }
        public void SetBossStatus(List<Monster> boss, Sprite portrait, Vector2 portrait_pos)
        {
            boss_list = boss;
            boss_count = boss.Count;
            head_portrait.sprite = portrait;
            head_portrait.GetComponent<RectTransform>().anchoredPosition = portrait_pos;
            head_portrait.SetNativeSize();
        }

        public void ChangeBoss(List<Monster> boss)
        {
            boss_list = boss;
            StateChange();
        }

        public void StateChange()
        {
            dialog_bg.gameObject.SetActive(true);
            // The integer overload excludes the upper bound, so any index of change_stage_dialog
            // can be picked.
            int random = Random.Range(0, change_stage_dialog.Count);
            dialog.sprite = change_stage_dialog[random];
            shakeTimer = 1f;
            isShake = true;
        }

        private void UpdateShakeDialog()
        {
            if (!isShake)
            {
                return;
            }
            shakeTimer -= Time.deltaTime;
            if (shakeTimer > 0.0f)
            {
                // Each frame the panel jumps to a random point within 7 units of its start
                // position.
                Vector3 offset = Random.insideUnitCircle * 7.0f;
                dialog_bg.localPosition = origin_pos + offset;
            }
            else
            {
                // Once the second has run out, the panel is hidden and put back at its start
                // position.
                dialog_bg.gameObject.SetActive(false);
                dialog_bg.localPosition = origin_pos;
            }
        }


        //use for ui status 
        public int getBossListCount()
        {
            return boss_count;
        }
    }
}
