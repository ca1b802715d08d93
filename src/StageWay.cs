/*
 * Runs on the master client to decide when every hero has gathered at this exit, and then tells
 * all clients to move on. Trigger callbacks on colliders tagged hero_shadow set or clear each
 * hero's focusStageWay. After each update, RpcToNextStage broadcasts the activation if every hero
 * in ddSystem.heros points here. In online multiplayer a strict majority starts a wait timer; once
 * it has run WaitChangeSceneInterval seconds, everyone is shown a tip and the interval shrinks.
 * re_active_timer and isStartWaitToChangeScene keep one exit from firing repeatedly.
 */
using UnityEngine;

namespace Solvenex
{
    public class StageWay : MonoBehaviour
    {
        /// <summary>
        /// Static, so the wait is shared by every StageWay and keeps its value between scenes. Each
        /// tip cuts it by 10 seconds, from 180 down to the floor of 30 after 15 tips.
        /// </summary>
        [System.NonSerialized]
        public static int WaitChangeSceneInterval = 180;
        // 使用场景
        public StageWayType wayType;

        public DIR inputToMove;

        // one common way:
        // Next Stage On other layer or Change to special path On this layer
        public bool isToNextLayer;

        // 无尽的dlc
        public bool isToDLCLayer;

        [System.NonSerialized]
        public bool isRoomWay;
        [System.NonSerialized]
        public string to_scene_name;

        [System.NonSerialized]
        public int to_scene_InstanceId;

        // Server Side
        DDSystem ddSystem;

        /// <summary>
        /// Cooldown in seconds set by RpcToNextStage; while it is positive, enter and stay events
        /// are ignored.
        /// </summary>
        float re_active_timer;
        /// <summary>
        /// Holds the realtimeSinceStartup value from when a majority began to gather, or -1 while
        /// no wait is running.
        /// </summary>
        float WaitChangeSceneTimer;
        /// <summary>
        /// Set once this exit fires. Nothing in this class clears it, so the majority wait then
        /// stays off for this exit.
        /// </summary>
        bool isStartWaitToChangeScene;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            WaitChangeSceneTimer = -1;
        }

        void Update()
        {
            if (re_active_timer > 0)
            {
                re_active_timer -= Time.deltaTime;
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Server
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (re_active_timer > 0)
            {
                return;
            }

            if (ddSystem.stageCtrl.IsStageChanging)
            {
                return;
            }

            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                // Hero Has Weapon
                // Ready
                if (hero.IsCanChangeStage() && hero.Weapon != null)
                {
                    // A hero counts as ready if it has a weapon and IsCanChangeStage is true, or
                    // if it has no weapon and the SuperBomber daily task check passes.
                    hero.focusStageWay = this;
                }
                else if (hero.Weapon == null && DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber))
                {
                    hero.focusStageWay = this;
                }
                else
                {
                    if (hero.Weapon == null && !DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber))
                    {
                        // A hero without a weapon or that task gets a dialog line in the current
                        // language, broadcast to all clients. A hero with a weapon who can't
                        // change stage is just unfocused.
                        hero.photonView.RPC("RpcTalking", PhotonTargets.All, NpcDialogCtrl.Instance.get_out_secret_room[0][GameSettingMgr.singleton.language]);
                    }

                    hero.focusStageWay = null;
                }

                // All Focust Stage Way To This
                // Then Start Change Scene Progress
                bool isChangeScene = true;
                // All heroes, not only those inside the trigger, must point at this exit, so one
                // hero elsewhere blocks the change.
                foreach (Hero h in ddSystem.heros)
                {
                    if (h.focusStageWay != this)
                    {
                        isChangeScene = false;
                        break;
                    }
                }

                if (isChangeScene)
                {
                    RpcToNextStage();
                }
                else if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer && !isStartWaitToChangeScene)
                {
                    int count = 0;
                    foreach (Hero h in ddSystem.heros)
                    {
                        if (h.focusStageWay == this)
                        {
                            count++;
                        }
                    }

                    // A majority is floor(n / 2) + 1: 2 of 2, 2 of 3, 3 of 4. Only entering starts
                    // the timer, and a running timer keeps its first start time.
                    if (count >= Mathf.Floor(ddSystem.heros.Count / 2f) + 1)
                    {
                        if (WaitChangeSceneTimer == -1)
                        {
                            WaitChangeSceneTimer = Time.realtimeSinceStartup;
                        }
                    }
                    else
                    {
                        WaitChangeSceneTimer = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Runs locally on the master. It arms a 0.5 s cooldown and turns off the majority wait. It
        /// then sends RpcStageWayActivate to all clients with this object's name and the direction
        /// as an int.
        /// </summary>
        public void RpcToNextStage()
        {
            re_active_timer = 0.5f;
            isStartWaitToChangeScene = true;

            FPSChecker.Instance.StopChecker();

            ddSystem.photonView.RPC("RpcStageWayActivate", PhotonTargets.All, transform.name, (int)inputToMove);
        }

        void OnTriggerStay2D(Collider2D other)
        {
            // Server
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (re_active_timer > 0)
            {
                return;
            }

            if (ddSystem.stageCtrl.IsStageChanging)
            {
                return;
            }

            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                // Hero Has Weapon
                // Ready
                if (hero.IsCanChangeStage() && hero.Weapon != null)
                {
                    // Each branch assigns this exit, so facing doesn't change the result. Heroes
                    // that aren't ready keep whatever focus they had, unlike OnTriggerEnter2D,
                    // which clears it.
                    if (inputToMove == DIR.RIGHT && hero.getDir() == 1)
                    {
                        hero.focusStageWay = this;
                    }
                    else if (inputToMove == DIR.LEFT && hero.getDir() == -1)
                    {
                        hero.focusStageWay = this;
                    }
                    else
                    {
                        hero.focusStageWay = this;
                    }
                }

                // All Focust Stage Way To This
                // Then Start Change Scene Progress
                bool isChangeScene = true;
                foreach (Hero h in ddSystem.heros)
                {
                    if (h.focusStageWay != this)
                    {
                        isChangeScene = false;
                        break;
                    }
                }

                if (isChangeScene)
                {
                    RpcToNextStage();
                }
                else if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer && !isStartWaitToChangeScene)
                {
                    int count = 0;
                    foreach (Hero h in ddSystem.heros)
                    {
                        if (h.focusStageWay == this)
                        {
                            count++;
                        }
                    }

                    if (count >= Mathf.Floor(ddSystem.heros.Count / 2f) + 1)
                    {
                        // Example: a timer started at 100 s with an interval of 180 shows the tip
                        // at 280 s or later. The timer then resets to -1, and only a new entry
                        // restarts it.
                        if (WaitChangeSceneTimer != -1 && Time.realtimeSinceStartup - WaitChangeSceneTimer >= WaitChangeSceneInterval)
                        {
                            ddSystem.photonView.RPC("RpcShowSceneChangeTip", PhotonTargets.All, transform.name);

                            WaitChangeSceneTimer = -1;
                            WaitChangeSceneInterval -= 10;
                            if (WaitChangeSceneInterval < 30)
                            {
                                WaitChangeSceneInterval = 30;
                            }
                        }
                    }
                    else
                    {
                        WaitChangeSceneTimer = -1;
                    }
                }
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            // Server
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                // Exit skips the cooldown and stage-change checks, so leaving clears a hero's
                // focus even during either.
                hero.focusStageWay = null;
            }

            int count = 0;
            foreach (Hero h in ddSystem.heros)
            {
                if (h.focusStageWay == this)
                {
                    count++;
                }
            }

            // Any collider leaving re-checks the count, and dropping below a majority cancels the
            // wait.
            if (count < Mathf.Floor(ddSystem.heros.Count / 2f) + 1)
            {
                WaitChangeSceneTimer = -1;
            }
        }
    }
}
