/*
 * Connects this stage's boss data to the shared boss UI controller and forwards show, hide, skip
 * and painting calls to it. Start activates the controller. The first Update then pushes the
 * painting sprites and builds the boss status panel, so this work happens after the newly
 * activated controller has run its own Start.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solvenex
{
    public class BossStageUI : MonoBehaviour
    {
        public Vector2 boss_portrait_pos_list;
        public Sprite boss_portrait_list;
        public List<Monster> boss_list;
        public Sprite boss_intro;
        public DictionaryOfGameLanguageAndSprite boss_intro_sprite_dict;
        public Sprite boss_painting;
        private bool isInit = false;

        private void Start()
        {
            UIMgr.Instance.bossUICtrl.gameObject.SetActive(true);
        }
        private void Update()
        {
            if (!isInit)
            {
                Init();
            }
        }

        //Start이후에 실행됨.
        private void Init()
        {
            isInit = true;
            // The intro sprite is chosen by the current game language.
            UIMgr.Instance.bossUICtrl.SetBossPainting(boss_painting, boss_intro_sprite_dict[GameSettingMgr.singleton.language]);
            UIMgr.Instance.bossUICtrl.SetBossStatus(boss_list, boss_portrait_list, boss_portrait_pos_list);
        }

        public void HideBossUI()
        {
            if (UIMgr.Instance.bossUICtrl == null)
            {
                return;
            }
            // The hide call is repeated once per boss; with an empty boss_list nothing is hidden.
            for (int i = 0; i < boss_list.Count; i++)
            {
                UIMgr.Instance.bossUICtrl.HideBossStatus();
            }
        }

        public void HideBossStatusUI()
        {
            if (UIMgr.Instance.bossUICtrl == null)
            {
                return;
            }
            for (int i = 0; i < boss_list.Count; i++)
            {
                UIMgr.Instance.bossUICtrl.HideBossStatusUI();
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public void ShowTips()
        {
            UIMgr.Instance.bossUICtrl.ShowSkipTips();
        }

        /// <summary>
        /// The status panel is rebuilt and shown only if at least one boss is still alive.
        /// SetBossStatus may replace the panel when the boss count has changed.
        /// </summary>
        public void ReShowBossStatus()
        {
            bool isStatusShow = false;
            foreach (Monster enemy in boss_list)
            {
                if (enemy.IsAlive)
                    isStatusShow = true;
            }
            if (isStatusShow)
            {
                UIMgr.Instance.bossUICtrl.SetBossStatus(boss_list, boss_portrait_list, boss_portrait_pos_list);
                UIMgr.Instance.bossUICtrl.ShowBossStatus();
            }
        }
        public void StartBossPainting()
        {
            UIMgr.Instance.bossUICtrl.StartBossPainting();
        }

        public void StopBossPainting()
        {
            UIMgr.Instance.bossUICtrl.StopPainting();
        }
    }
}
