/*
 * Runs a staged conversation for an NPC that offers a switch to Nightmare difficulty. Once game
 * data has loaded, the NPC is removed unless ddSystem.gameDataMgr.IsHadGameRoundUp() is true. Each
 * Talking call first advances m_currentState when the dialog box has finished its text, then runs
 * the helper for the resulting state. The states go in order: intro sentences, a choice sentence,
 * a two-option selection box, the Nightmare or refuse reply, and then EndTalk. HandleInput toggles
 * m_confirm while the box is shown, and the next Talking call applies that choice to focus_hero's
 * difficulty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex {
    public class EvilMageNpcFunction : NpcFunction {
        
        public List<DictionaryOfGameLanguageAndString> m_introDialog;
        /// <summary>
        /// Index of the next intro sentence. NextIntroSentence post-increments it, so it always
        /// equals the number of sentences already shown.
        /// </summary>
        int m_introIndex;
        public DictionaryOfGameLanguageAndString m_nightmareDialog;
        public DictionaryOfGameLanguageAndString m_refuseDialog;
        // choice_dialog
        public DictionaryOfGameLanguageAndString m_choiceDiaolog;
        public List<DictionaryOfGameLanguageAndString> m_selectionDialog;
        public GameObject choiceObj;

        /// <summary>
        /// The current selection. True highlights option 0 and leads to Nightmare; false highlights
        /// option 1 and leads to the refuse reply. EndTalking resets it, so each selection starts
        /// on option 1.
        /// </summary>
        private bool m_confirm = false; // false = dont

        // talking state  
        bool endChoiceDialog = false;
        /// <summary>
        /// Set once the selection box is up. It gates HandleInput and tells Talking that its next
        /// call applies the choice.
        /// </summary>
        bool isShowChoice = false;
        /// <summary>
        /// Set when ChoiceTalking has run, so the next finished dialog box means the choice
        /// sentence has been read and the selection box should open.
        /// </summary>
        bool isHadChoiceDialog = false;
        DialogBoxSelection dialogBoxSelection;

        TalkingState m_currentState = TalkingState.IntroTalk;
        /// <summary>
        /// State restored by EndTalking. Only the refuse path assigns it (ChoiceTalk); otherwise it
        /// keeps the enum default IntroTalk, which the next Talking call turns into ChoiceTalk once
        /// the intro index is at the end.
        /// </summary>
        TalkingState m_lastState;

        enum TalkingState {
            IntroTalk,
            ChoiceTalk,
            NightmareTalk,
            RefuseTalk,
            EndTalk,
        }

        /// <summary>
        /// Returns the current-language text of the next intro entry and advances the index. It is
        /// only valid while IsEndIntroDialog is false, because an index at Count is out of range
        /// for the list.
        /// </summary>
        public string NextIntroSentence() {
            return m_introDialog[m_introIndex++][GameSettingMgr.singleton.language];
        }

        public bool IsEndIntroDialog() {
            if (m_introIndex >= m_introDialog.Count) {
                return true;
            }
            return false;
        }

        public bool IsHasIntroDialog() {
            return m_introDialog.Count > 0;
        }

        public override void Start() {
            base.Start();
            StartCoroutine(InitDelay());
        }

        void Init() {
            // When IsHadGameRoundUp is false, the NPC is lifted 1000 units on y and its Entity, if
            // it has one, destroys itself. Otherwise nothing changes.
            if (!ddSystem.gameDataMgr.IsHadGameRoundUp()) {
                Vector3 _pos = transform.position;
                _pos.y += 1000f;
                transform.position = _pos;
                if (GetComponent<Entity>()) {
                    GetComponent<Entity>().DestorySelf();
                }
                return;
            }
        }

        /// <summary>
        /// Waits 1 s, then polls every 0.5 s until game data has loaded, and calls Init once before
        /// leaving the loop.
        /// </summary>
        IEnumerator InitDelay() {
            yield return new WaitForSeconds(1f);
            while (true) {
                yield return new WaitForSeconds(0.5f);
                if (ddSystem.gameDataMgr.isLoadDataEnd()) {
                    Init();
                    break;
                }
            }
        }

        /// <summary>
        /// The transition block runs only when a dialog box exists and has finished its text. The
        /// switch then acts on the resulting state in the same call, so one press can both change
        /// state and show that state's first line. Always returns true.
        /// </summary>
        public override bool Talking(bool isNeedTurn = false) {
            npc.m_isTalking = true;
            if (npc.dialogBox != null && npc.dialogBox.isTalkingEnd) {
                // The choice sentence was shown on an earlier call and has now been read, so
                // ChoiceTalking opens the selection box instead of repeating the sentence.
                if (m_currentState == TalkingState.ChoiceTalk && isHadChoiceDialog) {
                    endChoiceDialog = true;
                }
                if (m_currentState == TalkingState.IntroTalk && IsEndIntroDialog()) {
                    m_currentState = TalkingState.ChoiceTalk;
                }

                // The refuse and Nightmare replies have been read, so the state moves to EndTalk
                // and the switch below closes the conversation in this same call. Only the refuse
                // path also makes the next conversation start at the choice.
                if (m_currentState == TalkingState.RefuseTalk) {
                    m_lastState = TalkingState.ChoiceTalk;
                    m_currentState = TalkingState.EndTalk;
                }
                if (m_currentState == TalkingState.NightmareTalk) {
                    m_currentState = TalkingState.EndTalk;
                }

                // The open selection box is confirmed on this call: hide it, apply the difficulty
                // to focus_hero and pick the reply state, which the switch below shows at once.
                if (m_currentState == TalkingState.ChoiceTalk && isShowChoice) {
                    HideChoiceDialog();

                    if (m_confirm) {
                        focus_hero.ChangeDifficultyModeInGame(GameDifficultyMode.DifficultyMode.Nightmare);
                        m_currentState = TalkingState.NightmareTalk;
                    } else {
                        focus_hero.ChangeDifficultyModeInGame(GameDifficultyMode.DifficultyMode.Normal);
                        m_currentState = TalkingState.RefuseTalk;
                    }
                }
            }

            switch (m_currentState) {
                case TalkingState.IntroTalk:
                    // The intro state is served by NightmareTalking, which steps through
                    // m_introDialog.
                    NightmareTalking(isNeedTurn);
                    break;
                case TalkingState.ChoiceTalk:
                    ChoiceTalking(isNeedTurn);
                    break;
                case TalkingState.RefuseTalk:
                    RefuseTalking(isNeedTurn);
                    break;
                case TalkingState.NightmareTalk:
                    NightmareTalk(isNeedTurn);
                    break;
                case TalkingState.EndTalk:
                    EndTalking();
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Clears the choice flags and m_confirm, so a new conversation shows the choice sentence
        /// before the box, then restores m_lastState.
        /// </summary>
        public override void EndTalking() {
            npc.m_isTalking = false;
            base.EndTalking();
            isHadChoiceDialog = false;
            endChoiceDialog = false;
            isShowChoice = false;
            m_currentState = m_lastState;
            m_confirm = false;
        }

        void NightmareTalking(bool isNeedTurn = false) {
            // Acts while sentences remain or the current text is still running. With no box, or a
            // finished box, it shows the next sentence; otherwise it calls EndTaking on the
            // running box. Example with two entries: two calls show entries 0 and 1, and on a
            // third call with a finished box Talking has already switched to ChoiceTalk.
            if (!IsEndIntroDialog() || !npc.dialogBox.isTalkingEnd) {
                if (null == npc.dialogBox) {
                    npc.Talking(NextIntroSentence(), false, focus_hero.isUseJoystick,isNeedTurn);
                } else if (npc.dialogBox.isTalkingEnd) {
                    npc.Talking(NextIntroSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                } else {
                    npc.dialogBox.EndTaking();
                }
            }
        }

        /// <summary>
        /// If the box has finished, shows the refuse line. If called while that line still runs,
        /// ends it and goes straight to EndTalk with ChoiceTalk as the state to return to.
        /// </summary>
        void RefuseTalking(bool isNeedTurn = false) {
            if (npc.dialogBox.isTalkingEnd) {
                npc.Talking(m_refuseDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
            } else {
                npc.dialogBox.EndTaking();
                m_lastState = TalkingState.ChoiceTalk;
                m_currentState = TalkingState.EndTalk;
            }
        }

        /// <summary>
        /// Same shape as RefuseTalking, but m_lastState is left unchanged.
        /// </summary>
        void NightmareTalk(bool isNeedTurn = false) {
            if (npc.dialogBox.isTalkingEnd) {
                npc.Talking(m_nightmareDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
            } else {
                npc.dialogBox.EndTaking();
                m_currentState = TalkingState.EndTalk;
            }
        }

        /// <summary>
        /// Highlights option 0 when m_confirm is true and option 1 otherwise. Does nothing before
        /// the selection box exists.
        /// </summary>
        void SelectChange() {
            if (null != dialogBoxSelection) {
                if (m_confirm) {
                    dialogBoxSelection.ShowSelected(0, focus_hero.isUseJoystick);
                } else {
                    dialogBoxSelection.ShowSelected(1, focus_hero.isUseJoystick);
                }
            }
        }

        /// <summary>
        /// While endChoiceDialog is false, it shows the choice sentence, or ends it if it is still
        /// running, which also marks it read. Once the sentence is read, it opens the selection box
        /// and sets isShowChoice so the next Talking call applies the selection.
        /// </summary>
        void ChoiceTalking(bool isNeedTurn = false) {
            if (!endChoiceDialog) {
                isHadChoiceDialog = true;
                if (npc.dialogBox.isTalkingEnd) {
                    npc.Talking(m_choiceDiaolog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                } else { 
                    npc.dialogBox.EndTaking();
                    endChoiceDialog = true;

                }
            } else {
                endChoiceDialog = true;
                ShowChoiceDialog();
                isShowChoice = true;
            }
        }

        /// <summary>
        /// There are only two options, so Up and Down both just flip m_confirm.
        /// </summary>
        public override void HandleInput(InputController.KeyType key) {
            switch (key) {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                    if (isShowChoice) {
                        m_confirm = !m_confirm;
                        SelectChange();
                    }
                    break;
            }
        }

        void ShowChoiceDialog() {
            if (null == dialogBoxSelection) {
                // The prefab is loaded by choiceObj's name plus the current language, instantiated
                // once and then reused. m_selectionDialog must hold at least two entries.
                GameObject obj = Resources.Load("UI/" + choiceObj.name + "_" + GameSettingMgr.singleton.language) as GameObject;

                GameObject _selection = Instantiate(obj) as GameObject;
                _selection.transform.SetParent(UIMgr.Instance.transform);
                _selection.transform.localScale = Vector3.one;
                _selection.transform.localPosition = Vector3.zero;
                _selection.transform.SetSiblingIndex(0);
                dialogBoxSelection = _selection.GetComponent<DialogBoxSelection>();
            }

            dialogBoxSelection.SetText(0, m_selectionDialog[0][GameSettingMgr.singleton.language]);
            dialogBoxSelection.SetText(1, m_selectionDialog[1][GameSettingMgr.singleton.language]);

            SelectChange();

            // Projects the NPC's tip from the main camera into screen space, then back into the UI
            // camera's world space, so the box sits at the tip. z is set to 0.
            Vector3 _pos = Camera.main.WorldToScreenPoint(npc.tip.position);
            Vector3 selectionPos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(_pos);
            selectionPos.z = 0;
            dialogBoxSelection.transform.position = selectionPos;

            npc.EndTalking();
        }

        void HideChoiceDialog() {
            if (dialogBoxSelection != null) {
                // Hides the box by moving it to local (5000, 5000) instead of destroying it, so
                // ShowChoiceDialog reuses the same instance.
                dialogBoxSelection.transform.localPosition = new Vector3(5000f, 5000f, 0);
            }
        }

        /// <summary>
        /// The box is parented under UIMgr, not this NPC, so destroying the NPC does not remove it
        /// and it is destroyed here.
        /// </summary>
        void OnDestroy() {
            if (dialogBoxSelection != null) {
                Destroy(dialogBoxSelection.gameObject);
            }
        }

        /// <summary>
        /// Resets the intro only if it was cut short. A finished intro stays finished, so the next
        /// talk goes to the choice.
        /// </summary>
        public override void InterruptTalking() {
            base.InterruptTalking();
            if (!IsEndIntroDialog()) {
                m_introIndex = 0;
            }
            HideChoiceDialog();
        }

    }
}
