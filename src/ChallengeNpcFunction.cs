/*
 * Runs an NPC conversation that offers a daily challenge, as a state machine advanced by repeated
 * Talking calls. Each call first moves m_currentState on once the dialog box has finished its
 * line, then runs the handler for that state: intro lines, the choice prompt and then a separate
 * choice panel, a confirm or refuse line, and EndTalking. The answer is kept in isConfirm, which
 * Left or Right flips and Confirm or Cancle sets; confirming agrees the daily task. After a
 * confirm, ending or interrupting the talk either switches to the challenge stage or restarts at
 * the start stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class ChallengeNpcFunction : NpcFunction
    {
        private enum TalkingState
        {
            IntroTalk,
            ChoiceTalk,
            ConfirmTalk,
            RefuseTalk,
            EndTalk
        }

        [HideInInspector]
        public List<DictionaryOfGameLanguageAndString> m_introDialog;
        /// <summary>
        /// Index of the next intro line to speak. Reaching m_introDialog.Count ends the intro. It
        /// is reset to 0 when a talk begins with no dialog box, or when an unfinished intro is
        /// interrupted.
        /// </summary>
        private int m_introIndex = 0;
        [HideInInspector]
        public DictionaryOfGameLanguageAndString m_refuseDialog;
        [HideInInspector]
        public DictionaryOfGameLanguageAndString m_agreeDialog;
        [HideInInspector]
        public DictionaryOfGameLanguageAndString m_choiceDiaolog;
        [HideInInspector]
        public DictionaryOfGameLanguageAndString m_backDialog;

        /// <summary>
        /// Answer selected on the choice panel, where true means accept. It starts false, so refuse
        /// is the default, and EndTalking does not clear it.
        /// </summary>
        private bool isConfirm = false;

        private Animator anim;

        private StageWay startStageWay;

        /// <summary>
        /// endChoiceDialog means the prompt line is over, so the next ChoiceTalking call opens the
        /// panel. isHadChoiceDialog means the prompt has been spoken, so a finished dialog box
        /// during ChoiceTalk marks the prompt as done.
        /// </summary>
        private bool endChoiceDialog = false;
        private bool isHadChoiceDialog = false;

        private bool isShowChoice = false;
        private NpcChallengeIntroUI challengeIntroUI;

        /// <summary>
        /// m_currentState starts at IntroTalk, the enum default, unless Start finds the daily task
        /// already agreed. m_lastState is the state EndTalking returns to; the confirm and refuse
        /// paths set it to ChoiceTalk, so later talks skip the intro.
        /// </summary>
        private TalkingState m_currentState;
        private TalkingState m_lastState;

        /// <summary>
        /// True until the first Talking call of a conversation, so talk_start is cross-faded only
        /// once. It is set again whenever a talk ends without the daily task agreed.
        /// </summary>
        private bool isTalkStart = true;

        public string NextIntroSentence()
        {
            // Reads the current line in the game's language, then advances the index. Callers must
            // check IsEndIntroDialog first, or the list index runs past the end.
            return m_introDialog[m_introIndex++][GameSettingMgr.singleton.language];
        }
        public bool IsEndIntroDialog()
        {
            if (m_introIndex >= m_introDialog.Count)
            {
                return true;
            }
            return false;
        }
        public bool IsHasIntroDialog()
        {
            return m_introDialog.Count > 0;
        }

        public override void Start()
        {
            base.Start();
            anim = GetComponent<Animator>();

            // InitDelay runs in the background, so the state and animation below are set at once,
            // before the game data has loaded.
            StartCoroutine(InitDelay());

            // With the task already agreed, the intro is skipped and the next talk opens on the
            // choice prompt.
            if (DailyTaskMgr.Instance.IsAgree)
            {
                m_currentState = TalkingState.ChoiceTalk;
                anim.Play("active", 0, 0.0f);
            }
            else
            {
                anim.Play("challenge_cancel", 0, 0.0f);
            }
        }

        private void Init()
        {
            int nowR = ddSystem.gameDataMgr.GetGameRound();

            Debug.Log("gameround : " + ddSystem.gameDataMgr.GetGameRound());

            // The NPC stays in place only in a single-player room from game round 1 onward.
            // Otherwise it is lifted 1000 units above its position instead of being disabled.
            if ((1 == PhotonNetwork.playerList.Length) && (nowR >= 1))
            {
                gameObject.SetActive(true);
            }
            else
            {
                Vector3 vec = transform.position;
                vec.y += 1000;
                transform.position = vec;
            }
        }

        /// <summary>
        /// Waits 1 second, then polls every 0.5 seconds until the game data is loaded. Init
        /// therefore runs once, at the earliest 1.5 seconds after Start.
        /// </summary>
        private IEnumerator InitDelay()
        {
            yield return new WaitForSeconds(1f);

            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                if (ddSystem.gameDataMgr.isLoadDataEnd())
                {
                    Init();
                    break;
                }
            }
        }


        public override bool Talking(bool isNeedTurn = false)
        {
            if (isTalkStart)
            {
                isTalkStart = false;
                anim.CrossFade("talk_start", 0.1f);
            }
            npc.m_isTalking = true;
            // Transitions happen only once the box has finished its line, and their order matters.
            // RefuseTalk and ConfirmTalk are moved to EndTalk before the choice check can set
            // them, so a freshly chosen answer is spoken in this same call rather than skipped.
            if (null != npc.dialogBox && npc.dialogBox.isTalkingEnd)
            {
                if (m_currentState == TalkingState.ChoiceTalk && isHadChoiceDialog)
                {
                    endChoiceDialog = true;
                }

                // Example with three intro lines: after the third line the index is 3, so this
                // call switches to ChoiceTalk and the dispatch below speaks the prompt.
                if (m_currentState == TalkingState.IntroTalk && IsEndIntroDialog())
                {
                    m_currentState = TalkingState.ChoiceTalk;
                }

                if (m_currentState == TalkingState.RefuseTalk)
                {
                    m_lastState = TalkingState.ChoiceTalk;
                    m_currentState = TalkingState.EndTalk;
                }

                if (m_currentState == TalkingState.ConfirmTalk)
                {
                    m_lastState = TalkingState.ChoiceTalk;
                    m_currentState = TalkingState.EndTalk;
                }

                // The panel is open and the player has answered. Confirming agrees the daily task
                // here, before ConfirmTalking picks its line from IsAgree.
                if (m_currentState == TalkingState.ChoiceTalk && isShowChoice)
                {
                    HideChoiceDialog();
                    if (isConfirm)
                    {
                        m_currentState = TalkingState.ConfirmTalk;
                        DailyTaskMgr.Instance.AgreeDailyTask();
                    }
                    else
                    {
                        m_currentState = TalkingState.RefuseTalk;
                    }
                }


            }

            switch (m_currentState)
            {
                case TalkingState.IntroTalk:
                    IntroTalking(isNeedTurn);
                    break;
                case TalkingState.ChoiceTalk:
                    ChoiceTalking(isNeedTurn);
                    break;
                case TalkingState.RefuseTalk:
                    RefuseTalking(isNeedTurn);
                    break;
                case TalkingState.ConfirmTalk:
                    ConfirmTalking(isNeedTurn);
                    break;
                case TalkingState.EndTalk:
                    EndTalking();
                    break;
            }

            return true;
        }

        public override void EndTalking()
        {
            npc.m_isTalking = false;
            base.EndTalking();
            isHadChoiceDialog = false;
            endChoiceDialog = false;
            isShowChoice = false;
            // After a confirm or refuse this restores ChoiceTalk, so the next conversation starts
            // at the prompt.
            m_currentState = m_lastState;

            if (!DailyTaskMgr.Instance.IsAgree)
            {
                isTalkStart = true;
                anim.Play("challenge_cancel", 0, 0.0f);
            }

            // isConfirm still holds the last panel answer, so a talk ended after confirming leaves
            // the stage. It goes to the challenge stage if the task is agreed, and back to the
            // start stage otherwise.
            if (isConfirm)
            {
                if (DailyTaskMgr.Instance.IsAgree)
                {
                    ChangeToChallengeStage();
                }
                else
                {
                    ChangeToStartStage();
                }
            }
        }

        private void IntroTalking(bool isNeedTurn = false)
        {
            // Speaks the next line while lines remain or the box is still busy; with no box yet,
            // the intro restarts at its first line. A busy box is only told to end its line, so
            // each call either finishes a line or starts the next one.
            if (!IsEndIntroDialog() || null == npc.dialogBox || !npc.dialogBox.isTalkingEnd)
            {
                if (null == npc.dialogBox)
                {
                    m_introIndex = 0;
                    npc.Talking(NextIntroSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else if (npc.dialogBox.isTalkingEnd)
                {
                    npc.Talking(NextIntroSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
                    npc.dialogBox.EndTaking();
                }
            }
        }

        private void RefuseTalking(bool isNeedTurn = false)
        {
            // Expects npc.dialogBox to exist. If the task is already agreed, the back line
            // replaces the refuse line. A press while the line is still showing ends it and goes
            // straight to EndTalk, with ChoiceTalk as the return point.
            if (npc.dialogBox.isTalkingEnd)
            {
                if (DailyTaskMgr.Instance.IsAgree)
                {
                    npc.Talking(m_backDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
                    npc.Talking(m_refuseDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                }
            }
            else
            {
                npc.dialogBox.EndTaking();
                m_lastState = TalkingState.ChoiceTalk;
                m_currentState = TalkingState.EndTalk;
            }
        }

        private void ConfirmTalking(bool isNeedTurn = false)
        {
            // Speaks the agree line if AgreeDailyTask took effect, otherwise the refuse line. A
            // press while it is showing ends the line and moves to EndTalk, and the EndTalking
            // that follows performs the stage change.
            if (npc.dialogBox.isTalkingEnd)
            {
                if (DailyTaskMgr.Instance.IsAgree)
                {
                    npc.Talking(m_agreeDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
                    npc.Talking(m_refuseDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                }
            }
            else
            {
                npc.dialogBox.EndTaking();
                m_currentState = TalkingState.EndTalk;
            }
        }

        private void ChangeToChallengeStage()
        {
            // Redirects the current stage's first exit to the challenge scene, so exit_ways must
            // hold at least one entry. The way is then activated as a room way.
            startStageWay = ddSystem.stageCtrl.cur_stage.exit_ways[0];
            startStageWay.to_scene_name = "ChallengeStage";
            startStageWay.isRoomWay = true;
            ddSystem.stageCtrl.stageIndex = -1;
            ddSystem.stageCtrl.StageWayActive(startStageWay);
        }

        private void ChangeToStartStage()
        {
            // Clears the stage objects before the restart, then covers the screen while the start
            // stage loads.
            ddSystem.stageCtrl.DestroyStageListObj();

            ddSystem.RestartGame();
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.StartStage);

        }

        private void ChoiceTalking(bool isNeedTurn = false)
        {
            // Works in two phases. First the prompt line is spoken; once it is over, the next call
            // opens the choice panel and marks it shown, so the following Talking call resolves
            // the answer.
            if (!endChoiceDialog)
            {
                isHadChoiceDialog = true;
                if (null == npc.dialogBox)
                {
                    npc.Talking(m_choiceDiaolog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else if (npc.dialogBox.isTalkingEnd)
                {
                    npc.Talking(m_choiceDiaolog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
                    // A press while the prompt is still showing ends the prompt and arms the panel
                    // for the next call.
                    npc.dialogBox.EndTaking();
                    endChoiceDialog = true;
                }
            }
            else
            {
                endChoiceDialog = true;
                ShowChoiceDialog();
                isShowChoice = true;
            }
        }


        private void ChangeChoice()
        {
            if (null != challengeIntroUI)
            {
            }
        }

        public override void HandleInput(InputController.KeyType key)
        {
            switch (key)
            {
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    // Left and Right both flip the answer, and only while the panel is open.
                    if (isShowChoice)
                    {
                        isConfirm = !isConfirm;
                        ChangeChoice();
                    }
                    break;
            }
        }

        private void ShowChoiceDialog()
        {
            if (null == challengeIntroUI)
            {
                // The panel is created once per NPC from a per-language prefab under the dialog
                // layer. Sibling index 0 puts it first among that layer's children, which Unity UI
                // draws beneath the later ones.
                GameObject prefab = Resources.Load("UI/Challenge/ChallengeIntroUI_" + GameSettingMgr.singleton.language) as GameObject;
                GameObject obj = GameObject.Instantiate(prefab);
                obj.transform.SetParent(UIMgr.Instance.dialog_layer);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.SetSiblingIndex(0);
                challengeIntroUI = obj.GetComponent<NpcChallengeIntroUI>();
                challengeIntroUI.talker = gameObject;
            }
            // The position is reset to the centre because HideChoiceDialog parks the panel far
            // off-screen. The NPC's own dialog box is then closed, leaving only the panel.
            challengeIntroUI.gameObject.SetActive(true);
            challengeIntroUI.Show();
            challengeIntroUI.transform.localPosition = Vector3.zero;
            npc.EndTalking();

            ChangeChoice();
        }

        private void ClickDialog(int index)
        {
            if (index == 0)
            {
                Confirm();
            }
            else
            {
                Cancle();
            }
        }

        private void HideChoiceDialog()
        {
            if (null != challengeIntroUI)
            {
                isShowChoice = false;
                // isShowChoice is cleared only when a panel exists. Hiding both moves the panel
                // away and deactivates it.
                challengeIntroUI.transform.localPosition = new Vector3(5000, 5000, 0);
                challengeIntroUI.gameObject.SetActive(false);
            }

        }

        private void OnDestroy()
        {
            // The panel is parented to the UI layer rather than to this NPC, so it is destroyed
            // here explicitly.
            if (null != challengeIntroUI)
            {
                Destroy(challengeIntroUI.gameObject);
            }
        }

        /// <summary>
        /// Ignored unless the panel is open. Otherwise it sets the answer and calls Talking to
        /// resolve it, the same way a key press would.
        /// </summary>
        private void Confirm()
        {
            if (isShowChoice)
            {
                isConfirm = true;
                Talking();
            }
        }

        private void Cancle()
        {
            if (isShowChoice)
            {
                isConfirm = false;
                Talking();
            }
        }

        public override void InterruptTalking()
        {
            // Runs when a conversation is cut off. It resets the flags without calling EndTalking,
            // except in the cases below.
            npc.m_isTalking = false;
            base.EndTalking();
            isHadChoiceDialog = false;
            endChoiceDialog = false;
            isShowChoice = false;

            // A talk cut off during the confirm line still performs the stage change that
            // EndTalking would have done.
            if (m_currentState == TalkingState.ConfirmTalk)
            {
                if (DailyTaskMgr.Instance.IsAgree)
                {
                    ChangeToChallengeStage();
                }
                else
                {
                    ChangeToStartStage();
                }
            }
            else if (m_currentState == TalkingState.EndTalk)
            {
                EndTalking();
            }
            else
            {

                // In every other state the talk is rolled back: an unfinished intro restarts from
                // its first line, a restored EndTalk gets ChoiceTalk as its return point, and the
                // panel is hidden.
                m_currentState = m_lastState;
                if (!IsEndIntroDialog())
                {
                    m_introIndex = 0;
                }
                if (m_currentState == TalkingState.EndTalk)
                {
                    m_lastState = TalkingState.ChoiceTalk;
                }
                HideChoiceDialog();

                if (!DailyTaskMgr.Instance.IsAgree)
                {
                    isTalkStart = true;
                    anim.Play("challenge_cancel", 0, 0.0f);
                }
            }
        }
    }
}
