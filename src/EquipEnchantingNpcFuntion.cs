/*
 * Runs an NPC that enchants the focused hero's weapon for a price that rises with each purchase.
 * Talking is a state machine: once the dialog box finishes a line it moves m_currentState on, then
 * speaks first-meet lines, the price prompt, a Yes/No box, a not-enough-money or refuse line, or
 * the enchant result. A confirmed choice with enough money calls the hero's
 * OwnerInteractionWithNpc. Interaction on the master client then charges the price, advances and
 * saves PriceIndex, and broadcasts RpcEnchantEquip so the hero's owner enchants the weapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class EquipEnchantingNpcFuntion : NpcFunction
    {
        private enum TalkingState
        {
            FirstMeetTalk,
            ChoiceTalk,
            NotEnoughMoneyTalk,
            EnchantingTalk,
            RefuseTalk,
            EndTalk,
            None,
        }

        public List<DictionaryOfGameLanguageAndString> m_firstMeetDialog;
        /// <summary>
        /// Index of the next first-meet line. Only InterruptTalking resets it to 0, and only when
        /// those lines were not all spoken.
        /// </summary>
        private int m_firstMeetIndex = 0;
        public DictionaryOfGameLanguageAndString m_notEnoughMoneyDialog;
        public DictionaryOfGameLanguageAndString m_refuseDialog;
        public DictionaryOfGameLanguageAndString m_enchantDiaolog;
        public DictionaryOfGameLanguageAndString m_enchantEndDialog;
        public List<DictionaryOfGameLanguageAndString> m_selectionDialog;
        public GameObject choiceObj;

        /// <summary>
        /// Price of each enchant, indexed by PriceIndex. Purchases past the end of the list keep
        /// paying the last entry.
        /// </summary>
        public List<int> m_priceList;

        private bool endChoiceDialog = false;
        private bool isShowChoice = false;
        private bool isHadChoiceDialog = false;

        /// <summary>
        /// Selection in the Yes/No box, where true is the first option. EndTalking clears it, so
        /// each choice starts on the second option.
        /// </summary>
        private bool m_confirm;
        private DialogBoxSelection dialogBoxSelection;

        /// <summary>
        /// m_lastState is where EndTalking returns. Once the first-meet lines are done it becomes
        /// ChoiceTalk, so later talks open on the price prompt.
        /// </summary>
        private TalkingState m_currentState;
        private TalkingState m_lastState;

        public string NextFirstMeetSentence()
        {
            return m_firstMeetDialog[m_firstMeetIndex++][GameSettingMgr.singleton.language];
        }
        public bool IsEndFirstMeetDialog()
        {
            if (m_firstMeetIndex >= m_firstMeetDialog.Count)
            {
                return true;
            }
            return false;
        }
        public bool IsHasFirstMeetDialog()
        {
            return m_firstMeetDialog.Count > 0;
        }

        [PunRPC]
        protected void RpcEnchantEquip(int playe_id) //照理来说 只要调用一次 所有 客户端 服务器都会调用的
        {
            // Resolves the hero from its view id on each client that receives the call.
            // EnchantEquip then acts only where that hero is owned locally.
            Hero h = PhotonView.Find(playe_id).GetComponent<Hero>();
            EnchantEquip(h);
        }

        public override void Start()
        {
            base.Start();
            // With no first-meet lines, the conversation opens directly on the price prompt.
            if (!IsHasFirstMeetDialog())
            {
                m_currentState = TalkingState.ChoiceTalk;
            }

            // The name is extended with the parent name, level and stage index to serve as this
            // NPC's profile key. A saved PriceIndex is therefore restored only for the same NPC in
            // the same stage.
            if (null != transform.parent)
            {
                transform.name += "_" + transform.parent.name + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
            }
            else
            {
                transform.name += "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
            }

            if (GameSettingMgr.singleton.isLoadProfile)
            {
                PriceIndex = ddSystem.profileMgr.profileHolder.GetCurStageNPCState(transform.name);
            }
        }

        public override bool Talking(bool isNeedTurn = false)
        {
            // While the SuperBomber daily task is active, the NPC gives only its default talk and
            // offers no enchanting.
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber))
            {
                npc.Talking(isNeedTurn);
                return true;
            }
            npc.m_isTalking = true;
            // Transitions happen only once the box has finished its line. The refuse,
            // not-enough-money and enchant-result states all go to EndTalk, with ChoiceTalk as the
            // return point.
            if (null != npc.dialogBox && npc.dialogBox.isTalkingEnd)
            {
                if (m_currentState == TalkingState.ChoiceTalk && isHadChoiceDialog)
                {
                    endChoiceDialog = true;
                }

                if (m_currentState == TalkingState.RefuseTalk)
                {
                    m_lastState = TalkingState.ChoiceTalk;
                    m_currentState = TalkingState.EndTalk;
                }

                if (m_currentState == TalkingState.NotEnoughMoneyTalk)
                {
                    m_lastState = TalkingState.ChoiceTalk;
                    m_currentState = TalkingState.EndTalk;
                }

                if (m_currentState == TalkingState.EnchantingTalk)
                {
                    m_currentState = TalkingState.EndTalk;
                    m_lastState = TalkingState.ChoiceTalk;
                }

                if (m_currentState == TalkingState.ChoiceTalk && isShowChoice)
                {
                    HideChoiceDialog();
                    if (m_confirm)
                    {
                        // The price is checked against the focused hero's bag here, and the master
                        // client checks it again before charging.
                        if (ddSystem.bagMgr.GetBagSystem(focus_hero.NetId).GetMoney() < GetPrice())
                        {
                            m_currentState = TalkingState.NotEnoughMoneyTalk;
                        }
                        else
                        {
                            // None has no case in the dispatch below, so nothing is spoken until
                            // EnchantEquip sets EnchantingTalk.
                            m_currentState = TalkingState.None;
                            focus_hero.OwnerInteractionWithNpc();
                        }
                    }
                    else
                    {
                        m_currentState = TalkingState.RefuseTalk;
                    }
                }

                // This check runs last, so on the call that finishes the first-meet lines, the
                // dispatch below already speaks the price prompt.
                if (IsEndFirstMeetDialog() && m_currentState == TalkingState.FirstMeetTalk)
                {
                    m_currentState = TalkingState.ChoiceTalk;
                    m_lastState = TalkingState.ChoiceTalk;
                }
            }

            switch (m_currentState)
            {
                case TalkingState.FirstMeetTalk:
                    FirstMeetTalking(isNeedTurn);
                    break;
                case TalkingState.ChoiceTalk:
                    ChoiceTalking(isNeedTurn);
                    break;
                case TalkingState.RefuseTalk:
                    RefuseTalking(isNeedTurn);
                    break;
                case TalkingState.EnchantingTalk:
                    EnchantingEndTalking(isNeedTurn);
                    break;
                case TalkingState.NotEnoughMoneyTalk:
                    NotEnoughMoneyTalking(isNeedTurn);
                    break;
                case TalkingState.EndTalk:
                    EndTalking();
                    break;
            }

            return true;
        }

        private void FirstMeetTalking(bool isNeedTurn = false)
        {
            // A busy box is only told to end its line; the next call then speaks the next
            // first-meet line.
            if (!IsEndFirstMeetDialog() || !npc.dialogBox.isTalkingEnd)
            {
                if (null == npc.dialogBox)
                {
                    npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else if (npc.dialogBox.isTalkingEnd)
                {
                    npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
                    npc.dialogBox.EndTaking();
                }
            }
        }

        private void RefuseTalking(bool isNeedTurn = false)
        {
            if (npc.dialogBox.isTalkingEnd)
            {
                npc.Talking(m_refuseDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
            }
            else
            {
                npc.dialogBox.EndTaking();
                m_currentState = TalkingState.EndTalk;
            }
        }

        private void NotEnoughMoneyTalking(bool isNeedTurn = false)
        {
            if (npc.dialogBox.isTalkingEnd)
            {
                npc.Talking(m_notEnoughMoneyDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
            }
            else
            {
                npc.dialogBox.EndTaking();
                m_currentState = TalkingState.EndTalk;
            }
        }


        private void EnchantingEndTalking(bool isNeedTurn = false)
        {
            if (npc.dialogBox.isTalkingEnd)
            {
                // The end line is a format string whose {0} receives the weapon's enchant
                // description.
                string tmpStr = string.Format(m_enchantEndDialog[GameSettingMgr.singleton.language], focus_hero.Weapon.GetEnchantAttributeIntro());
                npc.Talking(tmpStr, false, focus_hero.isUseJoystick, isNeedTurn);
            }
            else
            {
                npc.dialogBox.EndTaking();
                m_currentState = TalkingState.EndTalk;
            }
        }
        private void ChoiceTalking(bool isNeedTurn = false)
        {
            if (!endChoiceDialog)
            {
                isHadChoiceDialog = true;
                // With no first-meet lines the first talk has no dialog box yet.
                if (null == npc.dialogBox || npc.dialogBox.isTalkingEnd)
                {
                    // The prompt's {0} receives the current price, with any VIP discount already
                    // applied.
                    npc.Talking(string.Format(m_enchantDiaolog[GameSettingMgr.singleton.language], GetPrice()), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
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

        private void ShowChoiceDialog()
        {
            if (null == dialogBoxSelection)
            {
                // The Yes/No box is created once, from a prefab named after choiceObj plus the
                // language, and is parented to the UI root.
                GameObject prefab = Resources.Load("UI/" + choiceObj.name + "_" + GameSettingMgr.singleton.language) as GameObject;
                GameObject obj = GameObject.Instantiate(prefab);
                obj.transform.SetParent(UIMgr.Instance.transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.SetSiblingIndex(0);
                dialogBoxSelection = obj.GetComponent<DialogBoxSelection>();
            }
            // m_selectionDialog needs at least two entries: index 0 is the accept option and 1 is
            // the refuse option, matching SelectChange.
            dialogBoxSelection.SetText(0, m_selectionDialog[0][GameSettingMgr.singleton.language]);
            dialogBoxSelection.SetText(1, m_selectionDialog[1][GameSettingMgr.singleton.language]);
            SelectChange();
            // Places the box at the NPC's tip point. The world position goes to screen space
            // through the main camera, then to the UI camera's world space, with z flattened to 0.
            Vector3 world_position = Camera.main.WorldToScreenPoint(npc.tip.position);
            Vector3 pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(world_position);
            pos.z = 0;
            dialogBoxSelection.transform.position = pos;
            npc.EndTalking();
        }

        private void SelectChange()
        {
            if (null != dialogBoxSelection)
            {
                if (m_confirm)
                {
                    dialogBoxSelection.ShowSelected(0, focus_hero.isUseJoystick);
                }
                else
                {
                    dialogBoxSelection.ShowSelected(1, focus_hero.isUseJoystick);
                }
            }
        }

        private void HideChoiceDialog()
        {
            if (dialogBoxSelection != null)
            {
                // The box is only moved far off-screen, not deactivated, and ShowChoiceDialog
                // places it back at the tip.
                dialogBoxSelection.transform.localPosition = new Vector3(5000, 5000, 0);
            }
        }

        public override void HandleInput(InputController.KeyType key)
        {
            switch (key)
            {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                    // Up and Down both flip the selection, and only while the box is shown.
                    if (isShowChoice)
                    {
                        m_confirm = !m_confirm;
                        SelectChange();
                    }
                    break;
            }
        }

        private void OnDestroy()
        {
            // The box is parented to the UI root rather than to this NPC, so it is destroyed here
            // explicitly.
            if (dialogBoxSelection != null)
            {
                Destroy(dialogBoxSelection.gameObject);
            }
        }

        public override void EndTalking()
        {
            npc.m_isTalking = false;
            base.EndTalking();
            isHadChoiceDialog = false;
            endChoiceDialog = false;
            isShowChoice = false;
            m_currentState = m_lastState;
            m_confirm = false;
            // If this object carries MonsterData, ending a talk records its manual entry through
            // AddKilledMonster.
            MonsterData tmpData = GetComponent<MonsterData>();
            if (tmpData != null)
            {
                ddSystem.manualDataMgr.AddKilledMonster(tmpData.Manual_Name);
            }
            HideChoiceDialog();
        }
        public override void InterruptTalking()
        {
            base.InterruptTalking();

            // An interrupted first meet starts over from its first line the next time.
            if (!IsEndFirstMeetDialog())
            {
                m_firstMeetIndex = 0;
            }

            if (m_currentState == TalkingState.EndTalk)
            {
                m_lastState = TalkingState.ChoiceTalk;
            }
            HideChoiceDialog();
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void Interaction(int hero_id)
        {
            base.Interaction(hero_id);
            // Only the master client checks the money and charges it, so the money and PriceIndex
            // change once per purchase.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            EnchantEquipCheck(hero_id);
        }

        private void EnchantEquipCheck(int hero_id)
        {
            Hero h = PhotonView.Find(hero_id).GetComponent<Hero>();
            BagSystem bag_system = ddSystem.bagMgr.GetBagSystem(hero_id);
            int my_money = bag_system.GetMoney();
            int need_price = GetPrice();
            // If the hero has too little money, nothing happens here.
            if (need_price <= my_money)
            {
                // With a gold tooth, the enchant is free when current HP is above 10% of max HP
                // and the tooth allows it; the tooth's effect is then applied. For example, maxHp
                // 250 gives a threshold of 25, so 26 HP or more qualifies.
                if (null != h.gold_tooth)
                {
                    int max_get_hp = (int)(h.propertiesInspector.maxHp * 0.1f);
                    if (h.propertiesInspector.CurrentHp > max_get_hp)
                    {
                        if (h.gold_tooth.CanFreeToGet_NPC())
                        {
                            need_price = 0;
                            h.gold_tooth.TakeEffects();
                        }
                    }
                }

                // The charge is sent to the hero's owner as a negative amount. The new PriceIndex
                // is saved under this NPC's name before every client is told to enchant.
                h.photonView.RPC("RpcAddMoney", h.photonView.owner, -need_price, true);
                PriceIndex++;
                ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name, PriceIndex);
                photonView.RPC("RpcEnchantEquip", PhotonTargets.All, hero_id);
            }
        }

        private void EnchantEquip(Hero h)
        {
            // Only the hero's owner enchants the weapon, refreshes the picked-up properties and
            // speaks the result. The state then becomes EnchantingTalk, so the next Talking call
            // moves to EndTalk.
            if (h.IsOwner)
            {
                h.Weapon.EnchantEquip();
                h.PickUpRectfyProper();
                EnchantingEndTalking();
                m_currentState = TalkingState.EnchantingTalk;
            }
        }
        private int GetPrice()
        {
            int price = 0;
            // Example with prices {100, 200, 300}: PriceIndex 1 costs 200, and PriceIndex 3 or
            // more stays at 300. A VIP card then discounts the result.
            if (PriceIndex >= m_priceList.Count)
            {
                price = m_priceList[m_priceList.Count - 1];
            }
            else
            {
                price = m_priceList[PriceIndex];
            }
            if (focus_hero != null && focus_hero.vip_card != null)
            {
                price = focus_hero.vip_card.Discount(price);
            }
            return price;
        }
    }
}
