/*
 * Runs a merchant NPC's conversation as a state machine: first-meet lines, then a priced
 * buy-or-refuse prompt, then a purchase, refusal or not-enough-money line, then the end. Each call
 * to Talking first moves the state on if the NPC's dialog box has finished its text, then runs the
 * handler for the current state. While the option box is shown, HandleInput flips the highlighted
 * option. On the master client, Interaction charges the hero, raises PriceIndex so later prices
 * climb, saves it under the NPC's stage-specific name and drops a weapon. EndTalking returns to
 * m_lastState, so later visits skip the first-meet lines.
 */
namespace Solvenex{
using UnityEngine;
using System.Collections.Generic;

public class MysteriousSmithNpcFunction : NpcFunction
{
	/// <summary>
	/// Base gold cost; GetPrice multiplies it by the stage level and the purchase count.
	/// </summary>
	public int priceBase = 10;
	public int priceUpBase = 5;
  
  	public List<DictionaryOfGameLanguageAndString> m_firstMeetDialog;
  	/// <summary>
  	/// Index of the next first-meet line; NextFirstMeetSentence advances it and InterruptTalking
  	/// rewinds it if not all lines were shown.
  	/// </summary>
  	private int m_firstMeetIndex;
 
	public List<DictionaryOfGameLanguageAndString> m_buyItemDialog;
	/// <summary>
	/// Index of the next buy line; reset to 0 when the buy lines finish or the talk is interrupted.
	/// </summary>
	private int m_buyItemIndex;

	public DictionaryOfGameLanguageAndString m_notEnoughMoneyDialog;
	
	public DictionaryOfGameLanguageAndString m_refuseDialog;
	
	public DictionaryOfGameLanguageAndString m_choiceDiaolog;
	
	/// <summary>
	/// Index 0 holds the confirm option and index 1 the refuse option, so ShowChoiceDialog needs at
	/// least two entries.
	/// </summary>
	public List<DictionaryOfGameLanguageAndString> m_selectionDialog;
    public GameObject choiceObj = null;
	/// <summary>
	/// True while the confirm option is highlighted; it starts false, so refuse is preselected, and
	/// EndTalking resets it.
	/// </summary>
	private bool m_confirm = false;
	
	/// <summary>
	/// Once set, ChoiceTalking opens the option box instead of repeating the price prompt.
	/// </summary>
	private bool endChoiceDialog = false;
	private bool isShowChoice = false;
    /// <summary>
    /// Lets Talking end the choice prompt only after ChoiceTalking has actually run in this
    /// conversation.
    /// </summary>
    private bool isHadChoiceDialog = false;
	DialogBoxSelection dialogBoxSelection = null;

	private enum TalkingState
	{
	  FirstMeetTalk = 0,
	  ChoiceTalk,
	  NotEnoughMoneyTalk,
	  BuyItemTalk,
	  RefuseTalk,
	  EndTalk
	}

	/// <summary>
	/// EndTalking restores this state; it becomes ChoiceTalk once the first-meet lines finish.
	/// </summary>
	private TalkingState m_currentState = TalkingState.FirstMeetTalk;
	private TalkingState m_lastState = TalkingState.FirstMeetTalk;

	#region UI

	#region 玩家对话
	/// <summary>
	/// Reads the current-language line and post-increments the index; there is no bounds check
	/// here, so callers test IsEndFirstMeetDialog first.
	/// </summary>
	public string NextFirstMeetSentence()
	{
		return m_firstMeetDialog[m_firstMeetIndex++][GameSettingMgr.singleton.language];
	}
	
	public bool IsEndFirstMeetDialog()
	{
		if (m_firstMeetIndex >= m_firstMeetDialog.Count)
			return true;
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
			return true;
		return false;
	}
	
	public bool IsHasBuyItemDialog()
	{
		return m_buyItemDialog.Count > 0;
	}
	#endregion

	#region npc对话
	/// <summary>
	/// Transitions run only when a dialog box exists and has finished its text: refusal and
	/// not-enough-money go to EndTalk, finished buy lines go to EndTalk and notify the hero, an
	/// open option box is resolved, and finished first-meet lines lead to ChoiceTalk. The handler
	/// for the resulting state then runs, and the method returns true in every case.
	/// </summary>
	public override bool Talking(bool isNeedTurn = false)
	{
		npc.m_isTalking = true;
		if(null != npc.dialogBox && npc.dialogBox.isTalkingEnd == true)
		{
			if(m_currentState == TalkingState.ChoiceTalk && (isHadChoiceDialog == true))
			{
				endChoiceDialog = true;
			}
			
			if(m_currentState == TalkingState.RefuseTalk)
			{
				m_lastState = TalkingState.ChoiceTalk;
				m_currentState = TalkingState.EndTalk;
			}

			if(m_currentState == TalkingState.NotEnoughMoneyTalk)
			{
				m_lastState = TalkingState.ChoiceTalk;
				m_currentState = TalkingState.EndTalk;
			}

			if(IsEndBuyItemDialog() && m_currentState == TalkingState.BuyItemTalk)
			{
				// Rewinds the buy lines so the next purchase replays them.
				m_buyItemIndex = 0;
				m_currentState = TalkingState.EndTalk;
				m_lastState = TalkingState.ChoiceTalk;
				
				focus_hero.OwnerInteractionWithNpc();
			}
			
			// Confirm is routed by money against the current price and refuse goes to RefuseTalk;
			// for example, 40 gold against a price of 50 leads to NotEnoughMoneyTalk.
			if(m_currentState == TalkingState.ChoiceTalk && (isShowChoice == true))
			{
				HideChoiceDialog();
				if(m_confirm == true)
				{
					if( ddSystem.bagMgr.GetBagSystem(focus_hero.NetId).GetMoney() < GetPrice() ) 
					{
						m_currentState = TalkingState.NotEnoughMoneyTalk;
					}
					else
						m_currentState = TalkingState.BuyItemTalk;
				}
				else
				{
					m_currentState = TalkingState.RefuseTalk;
				}
			}
			
			if(IsEndFirstMeetDialog() && m_currentState == TalkingState.FirstMeetTalk)
			{
				m_currentState = TalkingState.ChoiceTalk;
				m_lastState = TalkingState.ChoiceTalk;
			}
		} 
		
		switch(m_currentState)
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
			BuyItemTalking(isNeedTurn);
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
		// Steps while lines remain or the box is still showing one; a new line appears only when
		// no box exists or the previous one finished, otherwise EndTaking is called on the running
		// box.
		if(IsEndFirstMeetDialog() == false || npc.dialogBox.isTalkingEnd == false)//对话没结束
		{
			if(null == npc.dialogBox)
			{
				npc.Talking(NextFirstMeetSentence(),false,focus_hero.isUseJoystick,isNeedTurn);
			}
			else if(npc.dialogBox.isTalkingEnd)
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
		// A finished box means the refusal line is shown now; on the next call the box is still
		// running, so it is ended and the state moves to EndTalk.
		if(npc.dialogBox.isTalkingEnd)
		{
			npc.Talking(m_refuseDialog[GameSettingMgr.singleton.language],false,focus_hero.isUseJoystick,isNeedTurn); 
		}
		else
		{
			npc.dialogBox.EndTaking();
			m_currentState = TalkingState.EndTalk;
		}
	}
	
	private void NotEnoughMoneyTalking(bool isNeedTurn = false)
	{
		if(npc.dialogBox.isTalkingEnd)
		{
			npc.Talking(m_notEnoughMoneyDialog[GameSettingMgr.singleton.language],false,focus_hero.isUseJoystick,isNeedTurn);
		}
		else
		{
			npc.dialogBox.EndTaking();
			m_currentState = TalkingState.EndTalk;
		}
	}
	
	private void BuyItemTalking(bool isNeedTurn = false)
	{
		// Same stepping as FirstMeetTalking, over the buy lines.
		if(IsEndBuyItemDialog() == false || npc.dialogBox.isTalkingEnd == false)//对话没结束
		{ 
			if(null == npc.dialogBox)
			{
				npc.Talking(NextBuyItemSentence(),false,focus_hero.isUseJoystick,isNeedTurn);
			}
			else if(npc.dialogBox.isTalkingEnd)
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
		if (endChoiceDialog == false) 
		{
			isHadChoiceDialog = true;//已经进入过此对话
			if(null == npc.dialogBox || npc.dialogBox.isTalkingEnd)
			{
				int price = GetPrice();
				string priceText = price.ToString();
				
				if(focus_hero.vip_card != null)
				{
					// With a VIP card the price is shown in green with the saved share, e.g.
					// discount_percent 80 gives "(-20%)".
					priceText = "<color=green>" + price + "(-" + (100-focus_hero.vip_card.discount_percent) + "%)</color>";
				}
				
				// The choice text is a format string whose {0} receives the price text.
				npc.Talking(string.Format(m_choiceDiaolog[GameSettingMgr.singleton.language],priceText),false,focus_hero.isUseJoystick,isNeedTurn);
			}
			else
			{
				// The prompt is still running, so it is ended and the option box opens on the next
				// call.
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
		// The option box is built once from the language-specific prefab under the UI root and
		// reused afterwards.
		if(null == dialogBoxSelection)
		{
			GameObject template1 = Resources.Load("UI/"+choiceObj.name+"_"+GameSettingMgr.singleton.language) as GameObject;
			GameObject dialog1 = (GameObject)GameObject.Instantiate(template1);
			dialog1.transform.SetParent(UIMgr.Instance.transform);
			dialog1.transform.localScale = Vector3.one; 
			dialog1.transform.localPosition = Vector3.zero;
			dialog1.transform.SetSiblingIndex(0);
			dialogBoxSelection = dialog1.GetComponent<DialogBoxSelection>();
		}
		
		dialogBoxSelection.SetText(0,m_selectionDialog[0][GameSettingMgr.singleton.language]);
		dialogBoxSelection.SetText(1,m_selectionDialog[1][GameSettingMgr.singleton.language]);
		
		SelectChange();

		// The tip point is projected to screen by the main camera and back into the UI camera's
		// world space, with z set to 0.
		Vector3 wtos_tip_pos  = Camera.main.WorldToScreenPoint(npc.tip.position);
		Vector3 wtow_tip_pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(wtos_tip_pos);
		wtow_tip_pos.z = 0.0f;
		dialogBoxSelection.transform.position = wtow_tip_pos;
			
		// Hides the speech bubble while the options are shown.
		npc.EndTalking();
	}
	
	private void SelectChange()
	{
		if(null != dialogBoxSelection)
		{
			if(true == m_confirm)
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
		if(dialogBoxSelection != null)
		{
			// Moved to a far local position rather than destroyed, so ShowChoiceDialog can reuse
			// it.
			dialogBoxSelection.transform.localPosition = new Vector3(5000,5000,0);
		}
	}

	public override void HandleInput(InputController.KeyType key)
	{
		switch(key)
		{
		// Up and Down both flip between the two options, but only while the option box is shown.
		case InputController.KeyType.Up:
		case InputController.KeyType.Down:
			if(isShowChoice == true)
			{
				m_confirm = !m_confirm;
				SelectChange();
			}
			break;
		}
	}

	private void OnDestroy()
	{
		// The option box is parented to the UI root, not to this NPC, so it is destroyed
		// explicitly.
		if(dialogBoxSelection != null)
		{
			Destroy(dialogBoxSelection.gameObject);
		}
	}
	#endregion

	public override void EndTalking()
	{
		npc.m_isTalking = false;
		base.EndTalking();
		
		isHadChoiceDialog = false;
		endChoiceDialog = false;
		isShowChoice = false;
		m_currentState = m_lastState;
		m_confirm = false;
		
		HideChoiceDialog();

		// If a MonsterData component is present, its manual name is recorded through
		// AddKilledMonster.
		MonsterData monsterData = GetComponent<MonsterData>();
		if(monsterData != null)
		{
			ddSystem.manualDataMgr.AddKilledMonster(monsterData.Manual_Name);
		}
	}
	
	public override void InterruptTalking()
	{
		base.InterruptTalking();
		// Unfinished first-meet lines replay from the start; an interrupted EndTalk resumes at the
		// choice.
		if(IsEndFirstMeetDialog() == false)
		{
			m_firstMeetIndex = 0;
		}
		if(m_currentState == TalkingState.EndTalk)
		{
			m_lastState = TalkingState.ChoiceTalk;
		}
		m_buyItemIndex = 0;
		HideChoiceDialog();
	}
	#endregion


	public override void Awake(){
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.WeaponMaster))
		{
			Vector3 tempPos = this.transform.localPosition;
			tempPos.y = tempPos.y + 1000.0f;
			this.transform.localPosition = tempPos;
		}

		// Without first-meet lines, talks open directly on the price prompt.
		if(false == IsHasFirstMeetDialog())
		{
			m_currentState = TalkingState.ChoiceTalk;
		}

		// Appends the parent name, stage level and stage index; the result is the key for saving
		// and loading PriceIndex, e.g. "Smith" under "Room" at level 2, stage 3 becomes
		// "Smith_Room_2_3".
		if(transform.parent!=null)
			transform.name = transform.name + "_" +transform.parent.name + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
		else
			transform.name = transform.name + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
			// 对话读存档
			if(GameSettingMgr.singleton.isLoadProfile)
			{
				PriceIndex = ddSystem.profileMgr.profileHolder.GetCurStageNPCState(transform.name);
			}
		}

		#region 购买物品结算

	public override void Interaction (int hero_id)
	{
		base.Interaction (hero_id);

		// Only the master client settles the purchase.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		Hero hero = PhotonView.Find(hero_id).GetComponent<Hero>();

		BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(hero.NetId);
		int heroMoney = bagSystem.GetMoney();
		int price = GetPrice ();

		if (price <= heroMoney) {
			if(hero.gold_tooth != null){
				// Example: maxHp 250 gives min_hp 25, so the gold tooth makes the item free only
				// while current HP exceeds 25.
				int min_hp = (int)(hero.propertiesInspector.maxHp * 0.1f);
				if(hero.propertiesInspector.CurrentHp > min_hp && hero.gold_tooth.CanFreeToGet_NPC())
				{
					price = 0 ;
					hero.gold_tooth.TakeEffects();
				}
			}
			// The cost is sent as a negative amount to the hero owner's RpcAddMoney.
			hero.photonView.RPC ("RpcAddMoney", hero.photonView.owner, -price,true);
	
			PriceIndex ++;
			// 买物品存档
			ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name,PriceIndex);
			
			ddSystem.itemDropSys.equip_dropSys.GetEquipment(Equipment.EquipType.WEAPON, this.transform.position, ConditionLevel.StageLevel);

			Random.Range(0, 10); 
		}
	}
	#endregion

	/// <summary>
	/// price = priceBase × (level + 1) + PriceIndex × priceBase × level, then the focused hero's
	/// VIP discount. For example, priceBase 10, level 2 and PriceIndex 1 give 30 + 20 = 50; at
	/// level 0 the result is priceBase whatever PriceIndex is.
	/// </summary>
	private int GetPrice()
	{
		int currentStageLevel = (int)ddSystem.stageCtrl.level;

		int tempGold = priceBase * (currentStageLevel + 1) + PriceIndex * priceBase * (currentStageLevel);
		if(focus_hero!=null && focus_hero.vip_card != null)
			tempGold = focus_hero.vip_card.Discount(tempGold);
		return tempGold;
	}
}
}
