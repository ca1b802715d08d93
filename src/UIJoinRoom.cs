/*
 * Runs the join-room popup, which has a room name field (menu_list[0]) and two buttons: back
 * (menu_list[1]) and join (menu_list[2]). UILobbyRoomList opens it through Show and forwards keys
 * to HandleInput while it is open. It receives the outcome through JoinRoomConfirmEnd once Confirm
 * hides the popup. Mouse events reach it through MouseOver and MouseClick. current_index is the
 * one cursor shared by all these paths. Key moves, MouseOver and Show run HideSelected on the old
 * entry before ShowSelected on the new one.
 */
namespace Solvenex
{
	using System.Collections.Generic;
	using UnityEngine;
	using TMPro;
	using UnityEngine.UI;
	
	public class UIJoinRoom : MonoBehaviour
	{
		public TMP_InputField room_name_inputField;
		public List<GameObject> menu_list;
		/// <summary>
		/// Cursor over menu_list: 0 is the name field, 1 is back, 2 is join.
		/// </summary>
		private int current_index = 0;
		private bool isCanInput = true;
		
		private DDSystem ddSystem;
		public UILobbyRoomList uiLobbyRoomList;
		
		void Start(){
			if(ddSystem == null){
				ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			}
			
			// Labels come from UITextCtrl string tables indexed by the current language setting;
			// the button labels are looked up under each button's parent rather than on the list
			// entries.
			menu_list[0].GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.room_name_str[GameSettingMgr.singleton.language];
			menu_list[1].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
			menu_list[2].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.join_str[GameSettingMgr.singleton.language];
		}

		/// <summary>
		/// Keys move the cursor over a fixed layout. Left and Right swap between back and join and
		/// do nothing on the name field. Up jumps to the field from either button, and Down goes
		/// from the field to back. PickUp confirms the current entry. EXIT moves to the field and
		/// confirms there, which refocuses the field. Returns the cursor after the key.
		/// </summary>
		public int HandleInput(InputController.KeyType input)
		{
			switch(input)
			{
				case InputController.KeyType.Left:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), 
						loop: false, ignorePause: false, isCover: true);
						
					HideSelected();
					if(current_index == 1)
						current_index = 2;
					else if(current_index == 2)
						current_index = 1;
					
					ShowSelected();
					break;
				case InputController.KeyType.Right:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), 
						loop: false, ignorePause: false, isCover: true);
						
					HideSelected();
					if(current_index == 1)
					    current_index = 2;
					else if(current_index == 2)
						current_index = 1;
					ShowSelected();
					break;
				case InputController.KeyType.Up:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), 
						loop: false, ignorePause: false, isCover: true);
						
					if(current_index != 0)
					{
						HideSelected();
						current_index = 0;
						ShowSelected();
					}
					break;
				case InputController.KeyType.Down:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), 
						loop: false, ignorePause: false, isCover: true);
						
					if(current_index == 0)
					{
						HideSelected();
						current_index = 1;
						ShowSelected();
					}
					break;
				case InputController.KeyType.PickUp:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), 
						loop: false, ignorePause: false, isCover: true);
						
					Confirm();
					break;
				case InputController.KeyType.EXIT:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), 
						loop: false, ignorePause: false, isCover: true);
						
					current_index = 0;
					Confirm();
					break;
			}
			
			return current_index;
		}

		private void HideSelected()
		{
			// An entry with a TextColorTransition is highlighted by colour; one without it is a
			// marker shown or hidden with SetActive.
			var transition = menu_list[current_index].GetComponent<TextColorTransition>();
			if(transition != null)
				transition.HideSelected();
			else
				menu_list[current_index].SetActive(false);

			// Leaving the name field drops keyboard focus so later keys navigate instead of
			// typing.
			if(current_index == 0){
				room_name_inputField.MoveTextEnd(false);
				room_name_inputField.DeactivateInputField();
			}
		}

		private void ShowSelected()
		{
			var transition = menu_list[current_index].GetComponent<TextColorTransition>();
			if(transition != null)
				transition.BeSelected();
			else
				menu_list[current_index].SetActive(true);
		}

		/// <summary>
		/// Index 0 focuses the field for typing. Index 1 closes the popup as a cancel, and any
		/// other index closes it as a join. Both pass the current text to the room list, which
		/// clears its popup flag and forwards the result to the lobby.
		/// </summary>
		private void Confirm()
		{
			if(current_index == 0)
			{
				menu_list[current_index].GetComponent<TextColorTransition>().BeSelected();
				room_name_inputField.ActivateInputField();
				room_name_inputField.MoveTextEnd(true);
			}
			else
			{
				bool isConfirm = false;
				if(current_index == 1)
					isConfirm = false;
				else
					isConfirm = true;
				
				string room_name = room_name_inputField.text;
				if(isConfirm){
					// An empty name keeps the popup open and shows a red tip instead of reporting.
					if(room_name == string.Empty)
					{
						UIMgr.Instance.gameLobbyUI.ShowTipsAndHide(UITextCtrl.Instance.enter_room_str[GameSettingMgr.singleton.language], Color.red);
						return;
					}else{
						Hide();
						uiLobbyRoomList.JoinRoomConfirmEnd(isConfirm, room_name);
					}
				}
				else{
					Hide();
					uiLobbyRoomList.JoinRoomConfirmEnd(isConfirm, room_name);
				}
			}
		}
		
		
		/// <summary>
		/// Show runs right after activation, before Start has had a frame, so ddSystem is looked up
		/// here too.
		/// </summary>
		public void Show(string room_name)
		{
			this.gameObject.SetActive(true);
			
			if(ddSystem == null){
				ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			}
				
			room_name_inputField.text = room_name;
			room_name_inputField.ActivateInputField();

			// Example: Show("") puts the cursor on the field, while Show("abc") puts it on join so
			// one press joins the listed room.
			HideSelected();
			if(room_name == string.Empty)
				current_index = 0;
			else
				current_index = 2;
				
			ShowSelected();
		}
		
		// 检查是否有重名房间
		bool CheckIsHadRoom(string room_name)
		{
			RoomInfo[] r = PhotonNetwork.GetRoomList();
			foreach(RoomInfo info in r)
			{
			    if (info.Name == room_name)
					return true;
			}
			return false;
		}
		
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public void MouseOver(int index)
		{
			if(!isCanInput)return;
			
			ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), 
				loop: false, ignorePause: false, isCover: true);
				
			HideSelected();
			current_index = index;
			ShowSelected();
		}

		public void MouseClick(int index)
		{
			if(!isCanInput)return;
			
			ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), 
				loop: false, ignorePause: false, isCover: true);
				
			ShowSelected();
			current_index = index;
			ShowSelected();
			
			Confirm();
		}
	}
}
