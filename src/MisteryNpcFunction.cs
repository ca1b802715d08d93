/*
 * Runs a staged conversation for an NPC beside a gate who asks whether to open it. After game data
 * loads, the NPC is lifted away in rounds above 1. In round 1, if IsFirstDeath is false, the gate
 * opens and only default talk remains. Otherwise Talking steps through first-meet sentences, a
 * choice sentence and a two-option box toggled by HandleInput. It then gives a refuse reply, a
 * without-weapon reply or an open-door reply. Opening goes through an RPC to all clients, and
 * later talks use the default dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex {
    public class MisteryNpcFunction : NpcFunction {
        public List<DictionaryOfGameLanguageAndString> m_withoutWeaponDialog;
        /// <summary>
        /// Index of the next without-weapon sentence. It is reset to 0 when that reply finishes, so
        /// the reply plays in full next time.
        /// </summary>
        int m_withoutWeaponIndex;
        public List<DictionaryOfGameLanguageAndString> m_firstMeetDialog;
        /// <summary>
        /// Index of the next first-meet sentence. NextFirstMeetSentence post-increments it.
        /// </summary>
        int m_firstMeetIndex;
        public DictionaryOfGameLanguageAndString m_openDoorDialog;
        public DictionaryOfGameLanguageAndString m_refuseDialog;
        // choice_dialog
        public DictionaryOfGameLanguageAndString m_choiceDiaolog;
        public List<DictionaryOfGameLanguageAndString> m_selectionDialog;
        public GameObject choiceObj;
	    public Gate gate;

        private bool m_confirm = false; // false = dont
        /// <summary>
        /// Set once the conversation has opened the gate. EndTalking then forces DefaultTalk
        /// whatever m_lastState holds.
        /// </summary>
        private bool isShowDefaultDialog = false;

        // talking state  
        bool endChoiceDialog = false;
        bool isShowChoice = false;
        bool isHadChoiceDialog = false;
        DialogBoxSelection dialogBoxSelection;

        TalkingState m_currentState = TalkingState.FirstMeetTalk; 
        /// <summary>
        /// State restored by EndTalking. The refuse and without-weapon paths set it to ChoiceTalk,
        /// so the next talk offers the choice again.
        /// </summary>
        TalkingState m_lastState;

        enum TalkingState {
            FirstMeetTalk,
            WithoutWeaponTalk,
            ChoiceTalk,
            OpenDoorTalk,
            RefuseTalk,
            DefaultTalk,
            EndTalk,
        }

        public string NextWithoutWeaponSentence() {
            return m_withoutWeaponDialog[m_withoutWeaponIndex++][GameSettingMgr.singleton.language];
        }
        
        public bool IsEndWithoutWeaponDialog() {
            if (m_withoutWeaponIndex >= m_withoutWeaponDialog.Count) {
                return true;
            }
            return false;
        }

        public bool IsHadWithoutWeaponDialog() {
            return m_withoutWeaponDialog.Count > 0;
        }

        public string NextFirstMeetSentence() {
            return m_firstMeetDialog[m_firstMeetIndex++][GameSettingMgr.singleton.language];
        }

        public bool IsEndFirstMeetDialog() {
            if (m_firstMeetIndex >= m_firstMeetDialog.Count) {
                return true;
            }
            return false;
        }

        public bool IsHasFirstMeetDialog() {
            return m_firstMeetDialog.Count > 0;
        }

        public override void Awake() {
            base.Awake();
        }

        public override void Start() {
            base.Start();
            StartCoroutine(Init());
        }

        /// <summary>
        /// Waits 1 s, then checks each second until data has loaded.
        /// </summary>
        IEnumerator Init() {
            yield return new WaitForSeconds(1f);
            while (true) {
                if (ddSystem.gameDataMgr.isLoadDataEnd()) {
                    break;
                }
                yield return new WaitForSeconds(1f);
            }
            // Rounds after the first lift the NPC 1000 units on y and leave the conversation state
            // untouched.
            if (ddSystem.gameDataMgr.GetGameRound() > 1) {
                Vector3 _pos = this.transform.position;
                _pos.y += 1000f;
                this.transform.position = _pos;
            } else {
                // 非首次登场(暴毙)
                if (!ddSystem.gameDataMgr.IsFirstDeath()) {
					// Both states become DefaultTalk, so EndTalking cannot return to the first
					// meeting.
					m_currentState = TalkingState.DefaultTalk;
					m_lastState = TalkingState.DefaultTalk;

                    if (gate != null) {
                        gate.OpenGate();
                    }
                }
            }
        }

        /// <summary>
        /// The transition block runs only when a dialog box exists and has finished its text. The
        /// switch then acts on the resulting state in the same call. Always returns true.
        /// </summary>
        public override bool Talking(bool isNeedTurn = false) {
            npc.m_isTalking = true;
            if (npc.dialogBox != null && npc.dialogBox.isTalkingEnd){
                if ( m_currentState == TalkingState.ChoiceTalk && isHadChoiceDialog) {
                    endChoiceDialog = true;
                }
                if (m_currentState == TalkingState.FirstMeetTalk && IsEndFirstMeetDialog()) {
                    m_currentState = TalkingState.ChoiceTalk;
                }

                if (m_currentState == TalkingState.RefuseTalk) {
                    m_lastState = TalkingState.ChoiceTalk;
                    m_currentState = TalkingState.EndTalk;
                }
                // A finished without-weapon reply resets its index and ends the talk, returning to
                // the choice next time.
                if (IsEndWithoutWeaponDialog()) {
                    if (m_currentState == TalkingState.WithoutWeaponTalk) {
                        m_withoutWeaponIndex = 0;
                        m_lastState = TalkingState.ChoiceTalk;
                        m_currentState = TalkingState.EndTalk;
                    }
                }
                // A finished open-door line opens the gate and ends the talk, with default dialog
                // from then on.
                if (m_currentState == TalkingState.OpenDoorTalk) {
                    OpenDoor();
                    m_currentState = TalkingState.EndTalk;
                    isShowDefaultDialog = true;
                }
                
                // The open selection box is being confirmed. Option 0 checks
                // ddSystem.IsAllHeroHadWeapon(): when it is false the without-weapon reply follows
                // and the gate stays shut, otherwise the open-door reply follows. Option 1 leads
                // to the refuse reply.
                if (m_currentState == TalkingState.ChoiceTalk && isShowChoice) {
                    HideChoiceDialog();

                    if (m_confirm) {
                        if (!ddSystem.IsAllHeroHadWeapon()) {
                            m_currentState = TalkingState.WithoutWeaponTalk;
                        } else {
                            m_currentState = TalkingState.OpenDoorTalk;
                        }
                    } else {
                        m_currentState = TalkingState.RefuseTalk;
                    }
                }
            }

            switch (m_currentState) {
                case TalkingState.FirstMeetTalk:
                    FirstMeetTalking(isNeedTurn);
                    break;
                case TalkingState.ChoiceTalk:
                    ChoiceTalking(isNeedTurn);
                    break;
                case TalkingState.RefuseTalk:
                    RefuseTalking(isNeedTurn);
                    break;
                case TalkingState.OpenDoorTalk:
                    OpenDoorTalking(isNeedTurn);
                    break;
                case TalkingState.WithoutWeaponTalk:
                    WithoutWeaponTalking(isNeedTurn);
                    break;
                case TalkingState.EndTalk:
                    EndTalking();
                    break;
                case TalkingState.DefaultTalk:
                    // Default talk hands over to the NPC's own Talking and changes no state.
                    npc.Talking(isNeedTurn);
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Restores m_lastState, but isShowDefaultDialog overrides it with DefaultTalk. Also clears
        /// the choice flags and m_confirm and hides the box, so a new conversation starts with the
        /// choice sentence.
        /// </summary>
        public override void EndTalking() {
            npc.m_isTalking = false;
            base.EndTalking();
            isHadChoiceDialog = false;
            endChoiceDialog = false;
            isShowChoice = false;
            m_currentState = m_lastState;
            m_confirm = false;
            HideChoiceDialog();
            if (isShowDefaultDialog) {
                m_currentState = TalkingState.DefaultTalk;
            }
        }

        void FirstMeetTalking(bool isNeedTurn = false) {
            // Example with three entries: three calls show entries 0, 1 and 2. Once the index is 3
            // and the box has finished, Talking has already moved to ChoiceTalk before this runs.
            // A call while text is still running calls EndTaking instead of advancing.
            if (!IsEndFirstMeetDialog() || !npc.dialogBox.isTalkingEnd) {
                if (null == npc.dialogBox) {
                    npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick,isNeedTurn);
                } else if (npc.dialogBox.isTalkingEnd) {
                    npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                } else {
                    npc.dialogBox.EndTaking();
                }
            }
        }

        /// <summary>
        /// The first call shows the choice sentence. A call while it still runs ends it and marks
        /// it read. Once it is read, here or through Talking, this method opens the selection box
        /// and sets isShowChoice.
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

        public override void HandleInput(InputController.KeyType key) {
            switch (key) {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                    if (isShowChoice) {
                        // There are only two options, so Up and Down both flip m_confirm.
                        m_confirm = !m_confirm;
                        SelectChange();
                    }
                    break;
            }
        }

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
        /// Built once from a prefab named after choiceObj and the current language, then reused,
        /// and needs at least two m_selectionDialog entries. The box is placed at the NPC's tip by
        /// projecting through the main camera and back through the UI camera.
        /// </summary>
        void ShowChoiceDialog() {
            if (null == dialogBoxSelection) {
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

            Vector3 _pos = Camera.main.WorldToScreenPoint(npc.tip.position);
            Vector3 selectionPos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(_pos);
            selectionPos.z = 0;
            dialogBoxSelection.transform.position = selectionPos;

            npc.EndTalking();
        }

        void HideChoiceDialog() {
            if (dialogBoxSelection != null) {
                // Also clears isShowChoice, so a hidden box stops taking Up or Down input. The box
                // is moved to local (5000, 5000) and kept for reuse.
                isShowChoice = false;
                dialogBoxSelection.transform.localPosition = new Vector3(5000f, 5000f, 0);
            }
        }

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
        /// Does nothing once the gate is open. Otherwise it shows the open-door line. If called
        /// while the line still runs, it ends the line, destroys the selection box, opens the gate
        /// and ends the talk. After Destroy, Unity compares the box equal to null, so
        /// ShowChoiceDialog would build a new one.
        /// </summary>
        void OpenDoorTalking(bool isNeedTurn = false) {
            if (!gate.isOpen) {
                if (npc.dialogBox.isTalkingEnd) {
                    npc.Talking(m_openDoorDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
                } else {
                    npc.dialogBox.EndTaking();
                    Destroy(dialogBoxSelection.gameObject);
                    OpenDoor();
                    m_currentState = TalkingState.EndTalk;
                    isShowDefaultDialog = true;
                }
            }
        }

        void WithoutWeaponTalking(bool isNeedTurn = false) {
            // Works like FirstMeetTalking but has no case for a missing box. Talking resets the
            // sentence index once the reply is finished.
            if (!IsEndWithoutWeaponDialog() || !npc.dialogBox.isTalkingEnd) {
                if (npc.dialogBox.isTalkingEnd) {
                    npc.Talking(NextWithoutWeaponSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                } else {
                    npc.dialogBox.EndTaking();
                }
            }
        }

        public override void InterruptTalking() {
            base.InterruptTalking();
            // Restarts the first-meet sentences only if they were cut short.
            if (!IsEndFirstMeetDialog()) {
                m_firstMeetIndex = 0;
            }
            HideChoiceDialog();
        }

        #region RPC_OpenDoor
        /// <summary>
        /// Runs on every client: opens the gate if one is set and switches to DefaultTalk.
        /// </summary>
        [PunRPC]
        protected void RpcOpenGate() {
            if (gate != null) {
                gate.OpenGate();
            }
            m_currentState = TalkingState.DefaultTalk;
        }

        public void OpenDoor() {
            // Only the client that owns focus_hero sends the RPC, and it goes to all clients.
            if (focus_hero.IsOwner) {
                photonView.RPC("RpcOpenGate", PhotonTargets.All);
            }
        } 
        #endregion
    }

}
