/*
 * Once started, checks every second whether the local hero's stats in a multiplayer room shift by
 * more than set margins when PickUpRectfyProper is called. Checks wait until the hero count
 * matches the room's player count and skip scenes whose names contain "chapter". Suspect ticks
 * accumulate, and after 100 a single confirmation is logged and, in Chinese languages, shown as a
 * red tip. The object persists across scenes and is exposed as a static instance.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class CheatChecker : Photon.MonoBehaviour, Observer
    {
        static CheatChecker m_instance;
        public static CheatChecker Instance { get { return m_instance; } }

        DDSystem ddSystem;

        bool isCheatConfirm;

        /// <summary>
        /// Counts suspect ticks cumulatively; only StartCheatCheck resets it.
        /// </summary>
        int cheatConfirmCount;
        const int cheatConfirmMaxCount = 100;

        IEnumerator CheckCheatIEnumerator;

        int pickUpTotalCoin;

        int cheatCoinCount;

        // Use this for initialization
        void Awake()
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        /// <summary>
        /// Resets the counters, then replaces any running check loop, so repeated calls leave one
        /// loop running.
        /// </summary>
        public void StartCheatCheck()
        {
            InitCheatData();
            StopCheatCheck();

            CheckCheatIEnumerator = CheckCheatTimer();
            StartCoroutine(CheckCheatIEnumerator);
        }

        void InitCheatData()
        {
            isCheatConfirm = false;
            cheatConfirmCount = 0;
        }

        public void StopCheatCheck()
        {
            if (CheckCheatIEnumerator != null)
            {
                StopCoroutine(CheckCheatIEnumerator);
            }
        }

        IEnumerator CheckCheatTimer()
        {
            while (true)
            {
                StartCheckCheat();
                yield return new WaitForSeconds(1.0f);
            }
        }

        private void StartCheckCheat()
        {
            // A single hero skips the check, and so does a hero count differing from the room's
            // player count.
            if (ddSystem.heros.Count <= 1)
            {
                // single player ignore
                return;
            }
            else
            {
                if (ddSystem.heros.Count != PhotonNetwork.room.PlayerCount)
                {
                    // maybe not all player joined
                    return;
                }
            }

            string scene_name = SceneManager.GetActiveScene().name;

            Hero localPlayer = ddSystem.GetLocalPlayer();
            if(localPlayer != null)
            {
                bool isSafe = true;
                // Snapshots five stats, calls PickUpRectfyProper and compares. For example, maxHp
                // going from 500 to 540 differs by 40, which exceeds 30, so the tick counts as
                // suspect.
                if (!scene_name.Contains("chapter"))
                {
                    // no use pickup chapter

                    int localMaxHp = localPlayer.propertiesInspector.maxHp;
                    int localCurrentHp = localPlayer.propertiesInspector.CurrentHp;
                    int localAttack = localPlayer.propertiesInspector.attack;
                    int localDefence = localPlayer.propertiesInspector.defence;
                    int localCritical = localPlayer.propertiesInspector.critical;
                    localPlayer.PickUpRectfyProper();
                    int finalMaxHp = localPlayer.propertiesInspector.maxHp;
                    int finalCurrentHp = localPlayer.propertiesInspector.CurrentHp;
                    int finalAttack = localPlayer.propertiesInspector.attack;
                    int finalDefence = localPlayer.propertiesInspector.defence;
                    int finalCritical = localPlayer.propertiesInspector.critical;
                    if (Mathf.Abs(localMaxHp - finalMaxHp) > 30
                        || Mathf.Abs(localCurrentHp - finalCurrentHp) > 30
                        || Mathf.Abs(localAttack - finalAttack) > 20
                        || Mathf.Abs(localDefence - finalDefence) > 10
                        || Mathf.Abs(localCritical - finalCritical) > 10
                        )
                    {
                        isSafe = false;
                    }
                }
                else
                {
                    isSafe = true;
                }

                if (!isSafe)
                {
                    cheatConfirmCount++;
                    Debug.LogError("cheatConfirmCount: " + cheatConfirmCount);
                    // At one tick per second, confirmation needs at least 100 seconds of suspect
                    // ticks.
                    if (cheatConfirmCount >= cheatConfirmMaxCount)
                    {
                        CheatConfirm();
                    }
                }
            }
        }

        void CheatConfirm()
        {
            // Confirms once per StartCheatCheck; later ticks still raise the count but return
            // here.
            if (isCheatConfirm)
            {
                return;
            }
            isCheatConfirm = true;
            Debug.LogWarning("CheatConfirm");
            if (GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese ||
                GameSettingMgr.singleton.language == GameLanguage.Traditional_Chinese)
            {
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.cheat_tips_str[GameSettingMgr.singleton.language], Color.red, 5);
            }
        }

        /// <summary>
        /// Waits 4 seconds, then leaves through the pause menu when one exists, otherwise through
        /// the scene loader.
        /// </summary>
        IEnumerator DelayBackToMainMenu()
        {
            yield return new WaitForSeconds(4);
            if (UIMgr.Instance.pauseMenu != null)
            {
                UIMgr.Instance.pauseMenu.BackToMainMenu();
            }
            else
            {
                UIMgr.Instance.sceneChange.LoadMainMenu();
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch (type)
            {
                case ObEventType.PickUpMoney:
                    {

                    }
                    break;
            }
        }

        public void ClearSelfFromSub()
        {

        }
    }
}
