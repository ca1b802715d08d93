/*
 * Runs a wandering NPC that greets the hero, may ask for an item or money, and then drops a random
 * reward, with its state kept in step over Photon and saved to the profile. Talking is the
 * per-interaction entry point: it advances a TalkingState machine each time the dialog box
 * finishes a line, then dispatches to a helper that shows the next sentence or the yes/no
 * selection box. HandleInput toggles the selection, EndTalking stores where the next conversation
 * resumes, and Interaction, on the master client only, charges the hero and later rolls the drop
 * through GiveItem. The shared PassbyNpcStatePun flags are rolled or loaded in Start, streamed to
 * other clients in OnPhotonSerializeView and packed into the saveData integer.
 */
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// NPC behaviour plugged into an npc host that provides the dialog box, focus_hero and the base
	/// talk and interaction hooks used below.
	/// </summary>
	[NoObfuscation]
	public class PasserbyNpcFunction : NpcFunction {
		/// <summary>
		/// The numeric order matters: the value is stored as an int in passerState, used as an
		/// index into m_choiceDiaolog and m_withoutItemDialog, and packed as one digit of saveData.
		/// Start rolls only 0..2, so Null works as the exclusive upper bound there.
		/// </summary>
		public enum GiveItemType
		{
			RequestItem,
			RequestMoney,
			NotRequest,
			Null
		}
		/// <summary>
		/// FirstMeetTalk is value 0, so a fresh instance starts in it by default.
		/// </summary>
		private enum TalkingState
		{
			FirstMeetTalk,
			ChoiceTalk,
			WithoutItemTalk,
			AskedItemEndTalk,
			RefuseTalk,
			GiveItemTalk,
			EndTalk,
			DefaultTalk
		}

		// 第一次见面的对话
		public List<DictionaryOfGameLanguageAndString> m_firstMeetDialog;
		/// <summary>
		/// Read position in m_firstMeetDialog; advanced by NextFirstMeetSentence and rewound to 0
		/// by InterruptTalking.
		/// </summary>
		private int m_firstMeetIndex;

		// 给予道具的对话
		public List<DictionaryOfGameLanguageAndString> m_giveItemDialog;
		/// <summary>
		/// Read position in m_giveItemDialog, advanced and rewound the same way as
		/// m_firstMeetIndex.
		/// </summary>
		private int m_giveItemIndex;
		public DictionaryOfGameLanguageAndString m_AskedItemEndDialog;
		public List<DictionaryOfGameLanguageAndString> m_withoutItemDialog;
		public DictionaryOfGameLanguageAndString m_refuseDialog;
		/// <summary>
		/// Indexed by giveItemType, so entry 0 must be the item request line and entry 1 the money
		/// request line; each is a format string whose {0} receives GetItemName().
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> m_choiceDiaolog;
		/// <summary>
		/// Needs at least two entries: index 0 is the confirm option and index 1 the decline option
		/// of the selection box.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> m_selectionDialog;
		public GameObject choiceObj;

		// 掉落在地图上的道具概率
		public int drop_potion_prob = 20;
		public int drop_active_props_prob = 20;
		public int drop_passive_common_prob = 30;
		public int drop_passive_treature_prob = 30;
		public int drop_equip_prob = 50;
		/// <summary>
		/// Set again in Start from the stage level before any drop is rolled.
		/// </summary>
		private ConditionLevel item_condition = ConditionLevel.StageLevel;
		// 给予道具的概率
		public int give_item_prob = 50;

		// 要求的道具列表
		public List<Item> askedItemList;
		public Item dumpling;


		/// <summary>
		/// True when the confirm option (selection index 0) is highlighted; starts false, so the
		/// decline option is highlighted first and EndTalking resets it.
		/// </summary>
		private bool m_confirm = false;

		// 需要的钱
		public int askedMoneyValue = 10;

		/// <summary>
		/// Once set, every EndTalking forces DefaultTalk, so the NPC no longer runs its scripted
		/// lines.
		/// </summary>
		private bool isShowDefaultDialog = false;

		/// <summary>
		/// Packed progress saved per NPC: 10000 + askItemIndex*1000 + giveItemType*100 +
		/// got-item*10 + dropped-item; see Start for a worked decode.
		/// </summary>
		private int saveData = 10000;

		private PassbyNpcStatePun passerState;

		/// <summary>
		/// m_currentState drives the current conversation; m_lastState is where EndTalking resumes
		/// the next one.
		/// </summary>
		private TalkingState m_currentState;
		private TalkingState m_lastState;

		public PasserbyNpcFunction()
		{
			
		}

		/// <summary>
		/// Returns the sentence for the current language and post-increments the index; callers
		/// must check IsEndFirstMeetDialog first, or the list index runs past the end.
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
			return (m_firstMeetDialog.Count > 0);
		}

		public string NextGiveItemSentence()
		{
			return m_giveItemDialog[m_giveItemIndex++][GameSettingMgr.singleton.language];
		}
		public bool IsEndGiveItemDialog()
		{
			if (m_giveItemIndex >= m_giveItemDialog.Count)
				return true;

			return false;
		}

		public bool IsHasGiveItemDialog()
		{
			return (m_giveItemDialog.Count > 0);
		}

		#region 根据需求不同，要求不同
		/// <summary>
		/// Name used to look the item up in the bag. An empty string comes back when the list slot
		/// holds no live Unity object; a requested "Chicken" becomes "Dumpling" while the supply
		/// manager has dumpling drops on.
		/// </summary>
		private string GetAskItemName()
		{
			string askItemName = string.Empty;
			if(askedItemList[passerState.askItemIndex])
			{
				if (askedItemList[passerState.askItemIndex].itemName == "Chicken" && ddSystem.supplyMgr.isDropDumping == true)
				{
					askItemName = "Dumpling";
				}
				else
				{
					askItemName = askedItemList[passerState.askItemIndex].itemName;
				}
			}

			return askItemName;
		}

		/// <summary>
		/// Display version of the same choice: the localised name wrapped in a red rich-text colour
		/// tag with padding spaces, or the supply manager's dumpling label.
		/// </summary>
		private string GetAskItemNameForShow()
		{
			string askItemName = string.Empty;
			if (askedItemList[passerState.askItemIndex])
			{
				if (askedItemList[passerState.askItemIndex].itemName == "Chicken" &&
				    ddSystem.supplyMgr.isDropDumping == true)
				{
					askItemName = ddSystem.supplyMgr.GetDumplingItemNameForShow();
				}
				else
				{
					askItemName = askedItemList[passerState.askItemIndex].GetItemName();
					askItemName = " <color=#CC0000FF>" + askItemName + "</color> ";
				}
			}

			return askItemName;
		}

		/// <summary>
		/// The write order and read order must match exactly, since Photon reads the stream
		/// positionally: three flags, then askItemIndex, then giveItemType.
		/// </summary>
		protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			if (stream.isWriting)
			{
				stream.SendNext(passerState.isCanDropItem);
				stream.SendNext(passerState.isHadDropItem);
				stream.SendNext(passerState.isHadGetItem);
				stream.SendNext(passerState.askItemIndex, 0, 3, 1f);
				stream.SendNext(passerState.giveItemType, 0, 3, 1f);
			}
			else
			{
				passerState.isCanDropItem = (bool) stream.ReceiveNext();
				passerState.isHadDropItem = (bool) stream.ReceiveNext();
				passerState.isHadGetItem = (bool) stream.ReceiveNext();
				passerState.askItemIndex = (int)stream.ReceiveNext();
				passerState.giveItemType = (int) stream.ReceiveNext();
			}
		}

		/// <summary>
		/// Sent to all clients from Interaction so each one removes the requested item, resolved
		/// again through GetAskItemName, from that player's bag.
		/// </summary>
		[PunRPC]
		void RpcDeleteItem(int player_id, int item_index)
		{
			string playerName = PhotonView.Find(player_id).transform.name;

			BagSystem bag = ddSystem.bagMgr.GetBagSystem(player_id);
			bag.DeleteItem(GetAskItemName());
		}

		#endregion
		public override void Awake()
		{
			base.Awake();
			// Created here, before Start and any network serialization touch passerState.
			passerState = new PassbyNpcStatePun();
		}

		public override void Start()
		{
			base.Start();
			// At level 0 drops use the current stage's level condition; elsewhere they use the
			// general stage level.
			if( ddSystem.stageCtrl.level == 0)
			{
				item_condition = ConditionLevel.CurStageLevel;
			}
			else
			{
				item_condition = ConditionLevel.StageLevel;
			}

			// The name gets the parent name, level and stage index appended, making it the
			// per-stage key under which saveData is stored in the profile.
			if (transform.parent != null)
			{
				transform.name += "_"+transform.parent.name +"_"+ddSystem.stageCtrl.level+"_"+ddSystem.stageCtrl.stageIndex;
			}
			else
			{
				transform.name += "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
			}

			// 开始的时候随机确定对话内容
			if (PhotonNetwork.isMasterClient)
			{
				passerState.isCanDropItem = true;
				passerState.askItemIndex = UnityEngine.Random.Range(0, askedItemList.Count);
				// The int Random.Range excludes its maximum, so this yields 0..2 and never Null.
				passerState.giveItemType = UnityEngine.Random.Range(0,
					(int) GiveItemType.Null);

				// An NPC that requests nothing counts as already paid, so its next step is handing
				// out the reward.
				if (passerState.giveItemType == (int) GiveItemType.NotRequest)
				{
					passerState.isHadGetItem = true;
				}

				// Example: askItemIndex 2, RequestMoney (1), nothing received or dropped gives
				// 10000 + 2000 + 100 + 0 + 0 = 12100.
				saveData = 10000 + passerState.askItemIndex * 1000 +
				           passerState.giveItemType * 100 +
				           (passerState.isHadGetItem ? 1 : 0) * 10 +
				           (passerState.isHadDropItem ? 1 : 0);

				if(GameSettingMgr.singleton.isLoadProfile)
				{
					// A stored value of 0 means no saved entry, and the fresh roll above is kept.
					int data = ddSystem.profileMgr.profileHolder.GetCurStageNPCState(transform.name);
					if(data != 0)
					{
						saveData = data;
						// Digits are peeled from the right. For 12110: the last 0 means not
						// dropped; 1211 ends in 1, so got; 121 ends in 1, so RequestMoney; 12 ends
						// in 2, so askItemIndex 2.
						passerState.isHadDropItem = ((data % 10) == 0) ? false : true;
						data = data / 10;
						passerState.isHadGetItem = ((data % 10) == 0) ? false : true;
						data = data / 10;
						passerState.giveItemType = data % 10;
						data = data / 10;
						passerState.askItemIndex = data % 10;
					}
				}
				// Written back even when freshly rolled, so a later load reproduces the same
				// request.
				ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name, saveData);

				// A drop already made skips all lines; a paid but undropped NPC resumes at the
				// reward lines.
				if (passerState.isHadDropItem)
				{
					isShowDefaultDialog = true;
					m_currentState = TalkingState.DefaultTalk;
				}
				else
				{
					if (passerState.isHadGetItem)
					{
						m_currentState = TalkingState.GiveItemTalk;
					}
				}
			}
		}

		/// <summary>
		/// Transitions run only once the dialog box reports the current line finished, and their
		/// order matters: each check sees states set by the earlier ones in the same call. After
		/// that, the switch plays the state that results. The method always returns true.
		/// </summary>
		public override bool Talking(bool isNeedTurn = false)
		{
			npc.m_isTalking = true;

			if (npc.dialogBox != null && npc.dialogBox.isTalkingEnd)
			{
				// Marks that the prompt line has been shown, so the next ChoiceTalking call opens
				// the selection box.
				if (m_currentState == TalkingState.ChoiceTalk && isHadChoiceDialog)
				{
					endChoiceDialog = true;
				}

				if (m_currentState == TalkingState.AskedItemEndTalk)
				{
					isShowDefaultDialog = true;//第二次，就不会有任何对话了
					m_currentState = TalkingState.EndTalk;
				}

				// 第一次就拿到东西
				if (m_currentState == TalkingState.ChoiceTalk && passerState.isHadGetItem)
				{
					// 然后判断是给接话对话还是末尾对话
					if (passerState.isCanDropItem)
					{
						if(!passerState.isHadDropItem)
						{
							m_currentState = TalkingState.GiveItemTalk;
						}
						else
						{
							isShowDefaultDialog = true;
							m_currentState = TalkingState.DefaultTalk;
						}

					}
					else
					{
						m_currentState = TalkingState.AskedItemEndTalk;
					}
				}

				if (m_currentState == TalkingState.GiveItemTalk && passerState.isHadDropItem)
				{
					isShowDefaultDialog = true;//第二次，就不会有任何对话了
					m_currentState = TalkingState.DefaultTalk;
				}


				//拒绝，然后可以重新对话以后，再说话，可继续对话
				if (m_currentState == TalkingState.RefuseTalk)
				{
					m_lastState = TalkingState.ChoiceTalk;
					m_currentState = TalkingState.EndTalk;
				}

				if (m_currentState == TalkingState.WithoutItemTalk)
				{
					m_lastState = TalkingState.ChoiceTalk;
					m_currentState = TalkingState.EndTalk;
				}

				// After the last reward sentence the conversation ends and the owner's interaction
				// is triggered to collect the drop.
				if (IsEndGiveItemDialog() && m_currentState == TalkingState.GiveItemTalk)
				{
					m_currentState = TalkingState.EndTalk;
					focus_hero.OwnerInteractionWithNpc();//领取道具
				}
			
				// Runs only after the selection box was shown; the box is hidden before m_confirm
				// is read.
				if (m_currentState == TalkingState.ChoiceTalk && isShowChoice)
				{
					HideChoiceDialog();
					if (m_confirm)
					{
						var bag = ddSystem.bagMgr.GetBagSystem(focus_hero.NetId);
						if (passerState.giveItemType == (int)GiveItemType.RequestMoney)
						{
							// Money is only checked here. For example, 7 coins against the default
							// 10 gives WithoutItemTalk; the deduction itself happens in
							// Interaction on the master client.
							if (bag.GetMoney() < askedMoneyValue)
							{
								m_currentState = TalkingState.WithoutItemTalk;
								m_lastState = TalkingState.ChoiceTalk;
							}
							else
							{
								focus_hero.OwnerInteractionWithNpc();//领取道具
								//判断下一步是领取道具还是结束
								if (passerState.isCanDropItem)
								{
									m_currentState = TalkingState.GiveItemTalk;
									m_lastState = TalkingState.GiveItemTalk;
								}
								else
								{
									m_currentState = TalkingState.EndTalk;
									m_lastState = TalkingState.DefaultTalk;
								}
							}
						}
						if (passerState.giveItemType == (int)GiveItemType.RequestItem)
						{
							if (!bag.isHasItemInBagByName(GetAskItemName()))
							{
								m_currentState = TalkingState.WithoutItemTalk;
								m_lastState = TalkingState.ChoiceTalk;
							}
							else
							{
								focus_hero.OwnerInteractionWithNpc();//领取道具
								if (passerState.isCanDropItem)
								{
									m_currentState = TalkingState.GiveItemTalk;
									m_lastState = TalkingState.GiveItemTalk;
								}
								else
								{
									m_currentState = TalkingState.EndTalk;
									m_lastState = TalkingState.DefaultTalk;
								}
							}
						}
					}
					else
					{
						m_currentState = TalkingState.RefuseTalk;
					}
				}
			
				// After the last greeting line the next state depends on the request type and on
				// what was already paid or dropped.
				if (IsEndFirstMeetDialog() && m_currentState == TalkingState.FirstMeetTalk)
				{
					switch ((GiveItemType) passerState.giveItemType)
					{
						case GiveItemType.Null:
						{
							m_currentState = TalkingState.EndTalk;
							m_lastState = TalkingState.DefaultTalk;
							break;
						}
						case GiveItemType.NotRequest:
						{
							//判断下一步是领取道具还是结束
							if (passerState.isCanDropItem && !passerState.isHadDropItem)
							{
								m_currentState = TalkingState.GiveItemTalk;
								m_lastState = TalkingState.GiveItemTalk;
							}
							else
							{
								m_currentState = TalkingState.EndTalk;
								m_lastState = TalkingState.DefaultTalk;
							}

							break;
						}
						case GiveItemType.RequestItem:
						case GiveItemType.RequestMoney:
						{
							//判断下一步是选择对话还是领取道具,再来就是结束
							if (!passerState.isHadGetItem)
							{
								m_currentState = TalkingState.ChoiceTalk;
								m_lastState = TalkingState.ChoiceTalk;
							}
							else
							{
								//判断下一步是领取道具还是结束
								if (passerState.isCanDropItem && !passerState.isHadDropItem)
								{
									m_currentState = TalkingState.GiveItemTalk;
									m_lastState = TalkingState.GiveItemTalk;
								}
								else
								{
									m_currentState = TalkingState.EndTalk;
									m_lastState = TalkingState.DefaultTalk;
								}
							}

							break;
						}
					}
				}
			}

			// Plays the state chosen above; AskedItemEndTalk plays nothing here.
			switch (m_currentState)
			{
				case TalkingState.FirstMeetTalk:
				{
					FirstMeetTalking(isNeedTurn);
					break;
				}
				case TalkingState.ChoiceTalk:
				{
					ChoiceTalking(isNeedTurn);
					break;
				}
				case TalkingState.RefuseTalk:
				{
					RefuseTalking(isNeedTurn);
					break;
				}
				case TalkingState.GiveItemTalk:
				{
					GiveItemTalking(isNeedTurn);
					break;
				}
				case TalkingState.WithoutItemTalk:
				{
					WithoutItemTalking(isNeedTurn);
					break;
				}
				case TalkingState.EndTalk:
				{
					EndTalking();
					break;
				}
				case TalkingState.DefaultTalk:
				{
					npc.Talking(false);
					break;
				}
				case TalkingState.AskedItemEndTalk:
				{
					break;
				}
			}
			
			return true;
			
		}

		/// <summary>
		/// Shows the asked-item closing line when the box is idle; otherwise it cuts the line short
		/// and ends the talk.
		/// </summary>
		private void AskedItemEndTalking(bool isNeedTurn = false)
		{
			if (npc.dialogBox.isTalkingEnd)
			{
				npc.Talking(m_AskedItemEndDialog[GameSettingMgr.singleton.language], false, focus_hero.isUseJoystick, isNeedTurn);
			}
			else
			{
				npc.dialogBox.EndTaking();
				m_currentState = TalkingState.EndTalk;
			}
		}
		
		/// <summary>
		/// Shows the next greeting line when the box is absent or idle; a line still typing is
		/// finished instantly by EndTaking instead.
		/// </summary>
		private void FirstMeetTalking(bool isNeedTurn = false)
		{
			if (IsEndFirstMeetDialog() && npc.dialogBox.isTalkingEnd)
			{
				
			}
			else
			{
				if (null == npc.dialogBox)
				{
					npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
				}
				else
				{
					if (npc.dialogBox.isTalkingEnd)
					{
						npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
					}
					else
					{
						npc.dialogBox.EndTaking();
					}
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
		
		private void WithoutItemTalking(bool isNeedTurn = false)
		{
			if (npc.dialogBox.isTalkingEnd)
			{
				// The line is picked by giveItemType and gets the red item name or the money
				// amount in its {0}.
				npc.Talking(string.Format(m_withoutItemDialog[passerState.giveItemType][GameSettingMgr.singleton.language], GetItemName()), false, focus_hero.isUseJoystick, isNeedTurn);
			}
			else
			{
				npc.dialogBox.EndTaking();
				m_currentState = TalkingState.EndTalk;
			}
		}

		/// <summary>
		/// Same stepping as FirstMeetTalking, over the reward lines.
		/// </summary>
		private void GiveItemTalking(bool isNeedTurn = false)
		{
			if (IsEndGiveItemDialog() && npc.dialogBox.isTalkingEnd)
			{
				//领完以后，就结束对话了
			}
			else
			{
				if (null == npc.dialogBox)
				{
					npc.Talking(NextGiveItemSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
				}
				else
				{
					if (npc.dialogBox.isTalkingEnd)
					{

						npc.Talking(NextGiveItemSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
					}
					else
					{
						npc.dialogBox.EndTaking();
					}
				}
			}
		}

		/// <summary>
		/// Choice flow flags: the prompt is shown, then ended, then the box is shown; EndTalking
		/// clears all three.
		/// </summary>
		private bool endChoiceDialog = false;
		private bool isShowChoice = false;
		private bool isHadChoiceDialog = false;
		private DialogBoxSelection dialogBoxSelection;
		/// <summary>
		/// The first pass shows the prompt line and a second press ends it. The next call opens the
		/// selection box and sets isShowChoice, which Talking waits for before it reads the answer.
		/// </summary>
		private void ChoiceTalking(bool isNeedTurn = false)
		{
			if (!endChoiceDialog)
			{
				isHadChoiceDialog = true;

				if (npc.dialogBox.isTalkingEnd)
				{
					npc.Talking(string.Format(m_choiceDiaolog[passerState.giveItemType][GameSettingMgr.singleton.language], GetItemName()),false, focus_hero.isUseJoystick, isNeedTurn);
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

		#region 选择框
		
		// 显示选择框
		void ShowChoiceDialog()
		{
			if (null == dialogBoxSelection)
			{
				// The prefab is loaded per language from Resources as "UI/" + choiceObj.name + "_"
				// + language, and instantiated only once; later calls reuse it.
				GameObject talkCanvas = Resources.Load("UI/" + choiceObj.name +"_"+GameSettingMgr.singleton.language) as GameObject;
				var dialog = GameObject.Instantiate(talkCanvas);
				dialog.transform.SetParent(UIMgr.Instance.transform);
				dialog.transform.localScale = Vector3.one;
				dialog.transform.localPosition = Vector3.zero;
				// The first sibling draws first, so the box renders behind its UI siblings.
				dialog.transform.SetSiblingIndex(0);
				dialogBoxSelection = dialog.GetComponent<DialogBoxSelection>();
			}
			dialogBoxSelection.SetText(0, m_selectionDialog[0][GameSettingMgr.singleton.language]);
			dialogBoxSelection.SetText(1, m_selectionDialog[1][GameSettingMgr.singleton.language]);

			SelectChange();

			// Converts the NPC's tip point from world to screen through the main camera, then into
			// UI camera space, so the box appears over the NPC.
			var pos = Camera.main.WorldToScreenPoint(npc.tip.position);
			var newPos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(pos);
			newPos.z = 0;
			dialogBoxSelection.transform.position = newPos;
			// Closes the normal dialog line while the selection box is up.
			npc.EndTalking();
		}

		// 上下移动
		void SelectChange()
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

		// 隐藏掉选择框
		void HideChoiceDialog()
		{
			if (dialogBoxSelection != null)
			{
				// Moved off-screen instead of destroyed so ShowChoiceDialog can reuse it;
				// OnDestroy releases it.
				dialogBoxSelection.transform.localPosition = new Vector3(5000,5000,0);
			}
		}
		#endregion

		/// <summary>
		/// Up and Down both flip between the two options, which works because there are exactly
		/// two; other keys are ignored.
		/// </summary>
		public override void HandleInput(InputController.KeyType key)
		{
			switch (key)
			{
				case InputController.KeyType.Up:
				case InputController.KeyType.Down:
				{
					if (isShowChoice)
					{
						m_confirm = !m_confirm;
						
						SelectChange();
					}
					break;
				}
			}
		}

		void OnDestroy()
		{
			if (dialogBoxSelection != null)
			{
				GameObject.Destroy(dialogBoxSelection.gameObject);
			}
		}

		/// <summary>
		/// Restores m_lastState so the next talk resumes there, unless isShowDefaultDialog forces
		/// the default line. The choice flags and the selection are reset for the next
		/// conversation.
		/// </summary>
		public override void EndTalking()
		{
			npc.m_isTalking = false;

			base.EndTalking();
			isHadChoiceDialog = false;
			endChoiceDialog = false;
			isShowChoice = false;
			//重论上次
			m_currentState = m_lastState;
			//回归到初始状态
			m_confirm = false;

			HideChoiceDialog();

			if (isShowDefaultDialog)
			{
				m_currentState = TalkingState.DefaultTalk;
			}
		}

		// 当被触发事件的时候需要做的事儿：
		// 1. 给予一个道具
		public override void Interaction(int hero_id)
		{
			base.Interaction(hero_id);

			// Payment and drops are decided only on the master client, keeping one source of truth
			// for the networked state.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}

			var playerName = PhotonView.Find(hero_id).gameObject.name;

			//第一次拿掉一个东西
			if (!passerState.isHadGetItem)
			{
				passerState.isHadGetItem = true;

				// Adds the got-item digit: 12100 becomes 12110.
				saveData += (passerState.isHadGetItem ? 1 : 0) * 10;
				ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name, saveData);

				//丢掉一个物品
				switch ((GiveItemType)passerState.giveItemType)
				{
					case GiveItemType.RequestItem:
					{
						//如果是一个东西，丢掉
						photonView.RPC("RpcDeleteItem", PhotonTargets.All, hero_id, passerState.askItemIndex);
						break;
					}
					case GiveItemType.RequestMoney:
					{
						//如果是钱，丢掉
						ddSystem.bagMgr.GetBagSystem(hero_id).AddMoneyOnServer(-askedMoneyValue, true);
						break;
					}
				}
			}
			else
			{
				//第二次给一个东西
				if (passerState.isCanDropItem & !passerState.isHadDropItem)
				{
					if(passerState.isCanDropItem & !passerState.isHadDropItem)
					{
						passerState.isHadDropItem = true;
						// Adds the dropped digit: 12110 becomes 12111, so a reload shows the
						// default line.
						saveData += passerState.isHadDropItem ? 1 : 0;
						ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name, saveData);
						GiveItem(playerName);
						// Above difficulty 2 the hero gets a second independent roll.
						if( DDSystem.GameDifficulty >2)
						{
							GiveItem(playerName);
						}
					}
				}
			}
			
		}

		/// <summary>
		/// Draws one weighted category. With the defaults the total is 150: 0-19 potion, 20-39
		/// active prop, 40-69 common passive, 70-99 treasure, 100-149 equipment, so a roll of 45
		/// drops a common passive. The drop spawns at the NPC's position.
		/// </summary>
		private void GiveItem(string playerName)
		{
			int total_prob = drop_potion_prob + drop_active_props_prob + drop_passive_common_prob + drop_passive_treature_prob + drop_equip_prob;
			int lottery_num = UnityEngine.Random.Range(0, total_prob);

			if (lottery_num < drop_potion_prob)
			{
				ddSystem.itemDropSys.potion_dropSys.GetPotion(transform.position);
			}
			else if (lottery_num < drop_potion_prob + drop_active_props_prob)
			{
				ddSystem.itemDropSys.props_dropSys.GetActProps(transform.position);
			}
			else if (lottery_num < drop_potion_prob + drop_active_props_prob + drop_passive_common_prob)
			{
				ddSystem.itemDropSys.props_dropSys.GetCommonProps(transform.position, item_condition);
			}
			else if (lottery_num < drop_potion_prob + drop_active_props_prob + drop_passive_common_prob+ drop_passive_treature_prob)
			{
				ddSystem.itemDropSys.props_dropSys.GetTreasureProps(transform.position, item_condition);
			}
			else
			{
				ddSystem.itemDropSys.equip_dropSys.GetAllEquipment(transform.position, item_condition);
			}
		}

		/// <summary>
		/// Text substituted into the choice and refusal lines: the item name for item requests, the
		/// amount for money requests, otherwise empty.
		/// </summary>
		private string GetItemName()
		{
			string itemName = string.Empty;
			switch ((GiveItemType) passerState.giveItemType)
			{
				case GiveItemType.RequestItem:
				{
					itemName = GetAskItemNameForShow();
					break;
				}
				case GiveItemType.RequestMoney:
				{
					itemName = askedMoneyValue.ToString();
					break;
				}
			}

			return itemName;
		}
		
		// 如果当前在说话的时候，第二次点击，而且需要直接中断当前的话
		public override void InterruptTalking()
		{
			base.InterruptTalking();
			
			// An unfinished greeting restarts from its first line; otherwise reward lines that are
			// still pending restart instead.
			if (!IsEndFirstMeetDialog())
			{
				m_firstMeetIndex = 0;
			}
			else
			{
				// 接话的部分，必须是已完成第一次话，可以接话的角色
				if (passerState.isCanDropItem && !passerState.isHadDropItem && passerState.isHadGetItem)
				{
					m_giveItemIndex = 0;
				}
			}

			// An interrupted ending reopens the choice on the next talk.
			if (m_currentState == TalkingState.EndTalk)
			{
				m_lastState = TalkingState.ChoiceTalk;
			}
			
			HideChoiceDialog();
		}
	}

}
