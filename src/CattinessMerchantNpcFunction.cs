/*
 * Runs a merchant NPC through a talk state machine: first-meeting lines, a price offer, a yes/no
 * selection box, then purchase, refusal or not-enough-money lines, and an end state. Each press
 * goes to Talking. When the dialog box has finished its text, Talking first moves to the next
 * state, then calls the handler for the current state. Money is taken only on the master client,
 * in BuyItem through Interaction. Each purchase moves PriceIndex forward, saves it in the profile
 * under a name unique to this stage, and rolls a weighted table to choose what drops. GetPrice
 * gives the price from a list indexed by purchase count, with a daily-task price and VIP discount
 * applied on top.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class CattinessMerchantNpcFunction : NpcFunction
    {
        /// <summary>
        /// Each entry maps a game language to text and is read with
        /// GameSettingMgr.singleton.language.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> m_firstMeetDialog;
        /// <summary>
        /// Index of the next first-meeting line; InterruptTalking sets it back to 0 if the lines
        /// were not all shown.
        /// </summary>
        private int m_firstMeetIndex;
        public List<DictionaryOfGameLanguageAndString> m_buyItemDialog;
        private int m_buyItemIndex;
        public DictionaryOfGameLanguageAndString m_notEnoughMoneyDialog;
        public DictionaryOfGameLanguageAndString m_refuseDialog;
        public DictionaryOfGameLanguageAndString m_choiceDiaolog;
        public List<DictionaryOfGameLanguageAndString> m_selectionDialog;
        public GameObject choiceObj;

        /// <summary>
        /// Price of each purchase in order; once PriceIndex passes the end, the last price is
        /// reused, so [10, 20, 30] with PriceIndex 5 gives 30.
        /// </summary>
        public List<int> m_itemPriceList;
        
        /// <summary>
        /// These six values are relative weights, not percentages: by default they add up to 170,
        /// so a potion drops with chance 20/170.
        /// </summary>
        public int drop_potion_prob = 20;
        public int drop_supply_prob = 20;
        public int drop_passive_common_prob = 30;
        public int drop_passive_treature_prob = 30;
        public int drop_equip_prob = 50;
        public int drop_active_props_prob = 20;

        /// <summary>
        /// Replaces the whole price, VIP discount included, while the KindMerchant daily task check
        /// passes.
        /// </summary>
        public int itemKindPrice;

        enum TalkingState
        {
            FirstMeetTalk,
            ChoiceTalk,
            NotEnoughMoneyTalk,
            BuyItemTalk,
            RefuseTalk,
            EndTalk
        }
        /// <summary>
        /// Starts as FirstMeetTalk, the enum's default value, unless Start finds no first-meeting
        /// lines.
        /// </summary>
        private TalkingState m_currentState;
        /// <summary>
        /// EndTalking copies this into m_currentState, so setting it to ChoiceTalk makes later
        /// talks skip the first meeting.
        /// </summary>
        private TalkingState m_lastState;
        /// <summary>
        /// True selects option 0 and false selects option 1; it is false at the start of every
        /// talk, so option 1 is highlighted first.
        /// </summary>
        private bool m_confirm;

        /// <summary>
        /// Set once the price line has been shown or skipped; the next ChoiceTalking call then
        /// opens the selection box.
        /// </summary>
        private bool endChoiceDialog;
        /// <summary>
        /// True while the selection box is up; it lets Up/Down input through and makes the next
        /// finished press read m_confirm.
        /// </summary>
        private bool isShowChoice;
        private bool isHadChoiceDialog;

        private DialogBoxSelection dialogBoxSelection;
        public string NextFirstMeetSentence()
        {
            // The index is incremented after it is read; calling this past the end of the list
            // throws, so callers check IsEndFirstMeetDialog first.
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
        public string NextBuyItemSentence()
        {
            return m_buyItemDialog[m_buyItemIndex++][GameSettingMgr.singleton.language];
        }
        public bool IsEndBuyItemDialog()
        {
            if (m_buyItemIndex >= m_buyItemDialog.Count)
            {
                return true;
            }
            return false;
        }
        public bool IsHasBuyItemDialog()
        {
            return m_buyItemDialog.Count > 0;
        }

        ConditionLevel item_condition = ConditionLevel.StageLevel;

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();

            // Normal levels draw drop items with CurStageLevel, all other levels with StageLevel.
            if (ddSystem.stageCtrl.level == LevelType.Normal)
            {
                item_condition = ConditionLevel.CurStageLevel;
            }
            else
            {
                item_condition = ConditionLevel.StageLevel;
            }

            // With no first-meeting lines the NPC starts straight at the price offer.
            if (false == IsHasFirstMeetDialog())
            {
                m_currentState = TalkingState.ChoiceTalk;
            }

            if (null!=transform.parent)
            {
                // Builds the profile key from the name, the parent's name if there is one, the
                // level and the stage index, in the form name_parent_level_stageIndex; running
                // this a second time would add the suffix again and change the key.
                transform.name = transform.name+"_"+ transform.parent.name + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
            }
            else
            {
                transform.name = transform.name + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
            }

            if (GameSettingMgr.singleton.isLoadProfile)
            {
                // Restores the purchase count from the profile, so a reloaded game keeps the
                // raised price.
                PriceIndex = ddSystem.profileMgr.profileHolder.GetCurStageNPCState(transform.name);
            }
        }

        public override bool Talking(bool isNeedTurn = false)
        {

            npc.m_isTalking = true;
            if (null!=npc.dialogBox)
            {
                // State changes only happen once the box has finished its current text; a press
                // during typing only goes to the handler, which finishes the text.
                if (npc.dialogBox.isTalkingEnd)
                {
                    if (m_currentState == TalkingState.ChoiceTalk && true == isHadChoiceDialog)
                    {
                        endChoiceDialog = true;
                    }
                    //拒绝对话结束，跳到结束对话
                    if (m_currentState == TalkingState.RefuseTalk)
                    {
                        m_lastState = TalkingState.ChoiceTalk;
                        m_currentState = TalkingState.EndTalk;
                    }
                    //没足够钱对话结束，跳到结束对话
                    if (m_currentState == TalkingState.NotEnoughMoneyTalk)
                    {
                        m_lastState = TalkingState.ChoiceTalk;
                        m_currentState = TalkingState.EndTalk;
                    }
                    //买完物品对话完成，跳到结束对话
                    if (IsEndBuyItemDialog() && m_currentState == TalkingState.BuyItemTalk)
                    {
                        m_buyItemIndex = 0;
                        m_currentState = TalkingState.EndTalk;
                        m_lastState = TalkingState.ChoiceTalk;

                        // The hero is told to interact only after all buy-item lines have been
                        // shown.
                        focus_hero.OwnerInteractionWithNpc();
                    }
                    if (m_currentState == TalkingState.ChoiceTalk && true == isShowChoice)
                    {
                        HideChoiceDialog();

                        if (m_confirm)
                        {
                            // Uses the same discounted GetPrice that the offer line showed, so a
                            // hero exactly at the price can buy.
                            if (ddSystem.bagMgr.GetBagSystem(focus_hero.NetId).GetMoney() < GetPrice())
                            {
                                m_currentState = TalkingState.NotEnoughMoneyTalk;
                            }
                            else
                            {
                                m_currentState = TalkingState.BuyItemTalk;
                            }

                        }
                        else
                        {
                            m_currentState = TalkingState.RefuseTalk;
                        }

                    }
                    // After the last first-meeting line, m_lastState is also set to ChoiceTalk, so
                    // the meeting is never repeated.
                    if (IsEndFirstMeetDialog()&&m_currentState==TalkingState.FirstMeetTalk)
                    {
                        m_currentState = TalkingState.ChoiceTalk;
                        m_lastState = TalkingState.ChoiceTalk;
                    }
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
                case TalkingState.BuyItemTalk:
                    BuyItemEndTalking(isNeedTurn);
                    break;
                case TalkingState.NotEnoughMoneyTalk:
                    NotEnoughMoneyTalking(isNeedTurn);
                    break;
                case TalkingState.EndTalk:
                    EndTalking();
                    break;
            }

            // Always reports the talk as handled, whatever state it is in.
            return true;
        }
        private void FirstMeetTalking(bool isNeedTurn = false)
        {
            // Runs while lines remain, or after the last line while it is still typing; a press
            // during typing finishes the text instead of moving on.
            if (false == IsEndFirstMeetDialog() || (true == IsEndFirstMeetDialog() && false == npc.dialogBox.isTalkingEnd))
            {
                if (null == npc.dialogBox)
                {
                    npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else if (npc.dialogBox.isTalkingEnd)
                {
                    npc.Talking(NextFirstMeetSentence(),false,focus_hero.isUseJoystick,isNeedTurn);
                }
                else
                {
                    npc.dialogBox.EndTaking();
                }
            }
        }
        private void RefuseTalking(bool isNeedTurn = false)
        {
            // The first press shows the refusal line; a press while it is typing finishes it and
            // goes to EndTalk.
            if (npc.dialogBox.isTalkingEnd)
            {
                npc.Talking(m_refuseDialog[GameSettingMgr.singleton.language],false,focus_hero.isUseJoystick, isNeedTurn);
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
                npc.Talking(m_notEnoughMoneyDialog[GameSettingMgr.singleton.language],false,focus_hero.isUseJoystick,isNeedTurn);
            }
            else
            {
                npc.dialogBox.EndTaking();
                m_currentState = TalkingState.EndTalk;
            }
        }
        private void BuyItemEndTalking(bool isNeedTurn = false)
        {
            // Same scheme as FirstMeetTalking, over the buy-item lines.
            if (false == IsEndBuyItemDialog() || (true == IsEndBuyItemDialog() && false == npc.dialogBox.isTalkingEnd))
            {
                if (null == npc.dialogBox)
                {
                    npc.Talking(NextBuyItemSentence(),false,focus_hero.isUseJoystick,isNeedTurn);
                }
                else if (npc.dialogBox.isTalkingEnd)
                {
                    npc.Talking(NextBuyItemSentence(),false,focus_hero.isUseJoystick,isNeedTurn);
                }
                else
                {
                    npc.dialogBox.EndTaking();
                }
            }
        }
        private void ChoiceTalking(bool isNeedTurn = false)
        {
            if (false == endChoiceDialog)
            {
                // Lets Talking set endChoiceDialog once the price line has finished typing.
                isHadChoiceDialog = true;
                if (null == npc.dialogBox || npc.dialogBox.isTalkingEnd)
                {
                    int price = GetPrice();
                    string priceStr = price.ToString();
                    if (null!=focus_hero.vip_card)
                    {
                        // A VIP card shows the discounted price in green with the saving:
                        // discount_percent 80 with price 40 gives "40(-20%)".
                        priceStr = "<color=green>" + price + "(-" + (100 - focus_hero.vip_card.discount_percent) + "%)</color>";
                    }
                    // The language's text needs a {0} slot for the price.
                    npc.Talking(string.Format(m_choiceDiaolog[GameSettingMgr.singleton.language], priceStr), false, focus_hero.isUseJoystick, isNeedTurn);
                }
                else
                {
                    // A press during typing finishes the price line and marks it done, so the next
                    // press opens the selection box.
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
                // The prefab is loaded once per NPC from "UI/" + choiceObj.name + "_" + language,
                // then reused.
                GameObject dialogBoxSelectionAsset = Resources.Load("UI/" + choiceObj.name + "_" + GameSettingMgr.singleton.language) as GameObject;
                GameObject dialogBoxSelectionObj = Instantiate(dialogBoxSelectionAsset);
                dialogBoxSelectionObj.transform.SetParent(UIMgr.Instance.transform);
                dialogBoxSelectionObj.transform.localScale = Vector3.one;
                dialogBoxSelectionObj.transform.localPosition = Vector3.zero;
                // Sibling index 0 puts the box first among the children of the UI root.
                dialogBoxSelectionObj.transform.SetSiblingIndex(0);
                dialogBoxSelection = dialogBoxSelectionObj.GetComponent<DialogBoxSelection>();
            }
            // m_selectionDialog needs at least two entries, one for each option.
            dialogBoxSelection.SetText(0, m_selectionDialog[0][GameSettingMgr.singleton.language]);
            dialogBoxSelection.SetText(1, m_selectionDialog[1][GameSettingMgr.singleton.language]);
            SelectChange();
            // Maps the NPC's tip point from the main camera's world to the screen, then into the
            // UI camera's world, so the box shows above the NPC.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(npc.tip.position);
            Vector3 worldPos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPos);
            worldPos.z = 0;
            dialogBoxSelection.transform.position = worldPos;
            // Closes the NPC speech box while the selection box is up.
            npc.EndTalking();
        }
        private void SelectChange()
        {
            if (null != dialogBoxSelection)
            {
                if (m_confirm == true)
                {
                    dialogBoxSelection.ShowSelected(0,focus_hero.isUseJoystick);
                }
                else
                {
                    dialogBoxSelection.ShowSelected(1,focus_hero.isUseJoystick);
                }
            }
        }
        private void HideChoiceDialog()
        {
            if (null != dialogBoxSelection)
            {
                // Hidden by moving it far off screen, so the same instance can be shown again.
                dialogBoxSelection.transform.localPosition = new Vector3(5000, 5000, 0);
            }
        }
        public override void HandleInput(InputController.KeyType key)
        {
            switch (key)
            {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                    if (isShowChoice)
                    {
                        // There are exactly two options, so Up and Down both flip the selection.
                        m_confirm = !m_confirm;
                        SelectChange();
                    }
                    break;
            }
        }
        private void OnDestroy()
        {
            if (null != dialogBoxSelection)
            {
                // The box is a child of the UI root, not of this NPC, so it has to be destroyed
                // here by hand.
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
            // Goes back to the remembered state, normally ChoiceTalk, so the next talk starts with
            // a fresh price offer.
            m_currentState = m_lastState;
            m_confirm = false;

            MonsterData data = GetComponent<MonsterData>();
            if (null!=data)
            {
                // Talking to an NPC that carries MonsterData adds its Manual_Name to the manual's
                // killed-monster data.
                ddSystem.manualDataMgr.AddKilledMonster(data.Manual_Name);
            }

            HideChoiceDialog();
        }

        public override void InterruptTalking()
        {
            base.InterruptTalking();
            if (false == IsEndFirstMeetDialog())
            {
                m_firstMeetIndex = 0;
            }
            if (m_currentState == TalkingState.EndTalk)
            {
                // A talk cut off in its end state still starts from the offer next time.
                m_lastState = TalkingState.ChoiceTalk;
            }
            m_buyItemIndex = 0;
            HideChoiceDialog();
        }
        protected override void Update()
        {
            base.Update();
        }
        public override void Interaction(int hero_id)
        {
            base.Interaction(hero_id);

            // Only the master client runs the purchase, so money and drops happen once for the
            // whole room.
            if(PhotonNetwork.isMasterClient)
            {
                BuyItem(hero_id);
            }
        }
        void BuyItem(int hero_id)
        {
            if (false==PhotonNetwork.isMasterClient)
            {
                return;
            }

            PhotonView photon = PhotonView.Find(hero_id);
            
            BagSystem bag = ddSystem.bagMgr.GetBagSystem(hero_id);
            Hero h = photon.GetComponent<Hero>();
            // Money and price are checked again here, since they may have changed after the
            // client's own check.
            int hero_money = bag.GetMoney();
            int price = GetPrice();
            if (price <= hero_money)
            {

                if (h.gold_tooth != null)
                {
                    // The cost is 10% of max HP, cut down to an int: maxHp 95 gives 9.
                    int cost_hp = (int)(h.propertiesInspector.maxHp * 0.1f);
                    if (h.propertiesInspector.CurrentHp > cost_hp && h.gold_tooth.CanFreeToGet_NPC())
                    {
                        // If the hero has more HP than that and the gold tooth allows it, the item
                        // is free and its effect is applied.
                        price = 0;
                        h.gold_tooth.TakeEffects();
                    }
                }

                // Sent only to the hero's owner with a negative amount, so the owner's client
                // takes away the money.
                photon.RPC("RpcAddMoney", photon.owner, -price, true);
                // The price step goes up even for a free purchase, and the new count is saved at
                // once.
                PriceIndex++;

                ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name, PriceIndex);

                int all_drop_prob = drop_potion_prob +
                    drop_supply_prob + drop_passive_common_prob + drop_passive_treature_prob + drop_equip_prob + drop_active_props_prob;

                // Range over ints excludes the top, so with default weights the roll is 0 to 169.
                // The running totals are 20, 40, 70, 100 and 150: a roll of 85 lands in treasure
                // props, and 150 or more in active props.
                int drop_prob = UnityEngine.Random.Range(0, all_drop_prob);

                if (drop_prob < drop_potion_prob)
                {
                    ddSystem.itemDropSys.potion_dropSys.GetPotion(base.transform.position);
                }
                else if (drop_prob < drop_potion_prob + drop_supply_prob)
                {
                    ddSystem.itemDropSys.supply_dropSys.GetSupply(base.transform.position);
                }
                else if (drop_prob < drop_potion_prob + drop_supply_prob + drop_passive_common_prob)
                {
                    ddSystem.itemDropSys.props_dropSys.GetCommonProps(base.transform.position,item_condition);
                }
                else if (drop_prob < drop_potion_prob + drop_supply_prob + drop_passive_common_prob + drop_passive_treature_prob)
                {
                    ddSystem.itemDropSys.props_dropSys.GetTreasureProps(base.transform.position, item_condition);
                }
                else if (drop_prob < drop_potion_prob + drop_supply_prob + drop_passive_common_prob + drop_passive_treature_prob + drop_equip_prob)
                {
                    ddSystem.itemDropSys.equip_dropSys.GetAllEquipment(base.transform.position, item_condition);
                }
                else
                {
                    ddSystem.itemDropSys.props_dropSys.GetActProps(base.transform.position);
                }
                //随机中一个丢在地上


                int rng = UnityEngine.Random.Range(0, 10);
            }
        }

        int GetPrice()
        {
            // The daily-task price comes before both the price list and the VIP discount.
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.KindMerchant))
            {
                return itemKindPrice;
            }
            int p = 0;
            if (PriceIndex >= m_itemPriceList.Count)
            {
                p = m_itemPriceList[m_itemPriceList.Count - 1];
            }
            else
            {
                p = m_itemPriceList[PriceIndex];
            }

            // The discount needs a focused hero, so BuyItem, which has no focus check, can price
            // without one.
            if (null!=focus_hero&&null!=focus_hero.vip_card)
            {
                p = focus_hero.vip_card.Discount(p);
            }
            return p;
        }

    }
}
