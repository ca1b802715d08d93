/*
 * Tracks stage changes for the challenge flow. On Start it caches the DDSystem found on the
 * "system" object, starts the daily task one second later and subscribes to StageChangedSub.
 * OnDestroy unsubscribes, so the singleton subject stops notifying a destroyed component. On a
 * stage-changed event it shows a language-specific challenge tips prefab if the daily task was
 * agreed to; otherwise it resets the run and restarts it.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class ChallegenStageCtrl : MonoBehaviour,Observer
    {
        private DDSystem ddSystem;

        

        // Use this for initialization
        void Start ()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            StartCoroutine(DelayStartTask());
            StageChangedSub.getSingleton().addObserver(this);
        }

        IEnumerator DelayStartTask()
        {
            yield return new WaitForSeconds(1f);
            DailyTaskMgr.Instance.StartDailyTask();
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        #region observer

        /// <summary>
        /// Only StageChanged events are handled; any other event type falls through the switch and
        /// is ignored.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch (type)
            {
                case ObEventType.StageChanged:
                    {
                        StageChangeCallback();
                        break;
                    }
            }
        }

        public void ClearSelfFromSub()
        {
            StageChangedSub.getSingleton().removeObserver(this);
        }

        #endregion

        private void StageChangeCallback()
        {
            if(DailyTaskMgr.Instance.IsAgree)
            {
                // The prefab path ends with the current language setting, so each language needs
                // its own ChallengeTips prefab under Resources/UI/Challenge.
                GameObject obj = Resources.Load("UI/Challenge/ChallengeTips_" + GameSettingMgr.singleton.language) as GameObject;

                GameObject level_settle = Instantiate(obj) as GameObject;

                level_settle.transform.SetParent(UIMgr.Instance.gameUICanvas);

                // Scale and local position are reset after SetParent because reparenting keeps the
                // world transform, which would leave the tips scaled or offset on the canvas.
                level_settle.transform.localScale = Vector3.one;

                level_settle.transform.localPosition = Vector3.zero;
            }
            else
            {
                // Resets run state in sequence before the restart: bag, props, equipment, potion
                // identification, on-screen character status (only when the game UI exists),
                // statistics and setup time.
                ddSystem.bagMgr.ClearBagList();
                ddSystem.propsMgr.ResetAllData();
                ddSystem.equipMgr.ResetAllData();
                ddSystem.potionMgr.UnIdentifyAllPotion();
                if (UIMgr.Instance.gameUI != null)
                {
                    UIMgr.Instance.gameUI.RemoveCharacterStatus();
                }
                StatisticsData.Instance.ClearData();
                ddSystem.InitSetupTime();
                //游戏模式是PVE，会重置stageCtrl,这个过程会执行stageCtrl.pass_way_count
                //如果不是PVE需要保留StageControl.pass，下次跳转使用。
                //这一步必须在stageCtrl.RestartGame()，才能获得准确的无尽模式场景
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    ddSystem.stageCtrl.setupGameScenesHolder();
                }


                //重新开始游戏会被认为切换guide stage from ddsystem
                ddSystem.stageCtrl.RestartGame();

                //梦魇蘑菇权重的全局种子。
                GameSettingMgr.singleton.ReStartResetSeed();

                // Heroes still in the list are destroyed immediately rather than at frame end;
                // null entries are skipped.
                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    var hero = ddSystem.heros[i];
                    if (hero != null)
                    {
                        DestroyImmediate(hero.gameObject);
                    }

                }
            }

        }
    }
}
