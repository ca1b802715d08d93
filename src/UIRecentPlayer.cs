/*
 * Lists recent players stored by GameDataPersistance as JSON, with a back button after them. Show
 * destroys the old units and builds one RecentPlayerUnit per entry whose UniqueId passes the lobby
 * check. It then rewrites the stored list without the rejected entries. current_index runs from 0
 * to the unit count, where the count stands for the back button. Keys, hover and clicks move it,
 * and Confirm either sends a friend invite or closes the panel and returns control to the lobby.
 */
namespace Solvenex
{
	using System.Collections.Generic;
	using UnityEngine;
	using TMPro;
	using MiniJSON;
	using UnityEngine.UI;
	
	public class UIRecentPlayer : MonoBehaviour
	{
		public GameObject player_unit_prefab;
		private List<RecentPlayerUnit> recentPlayer_list;
		private int current_index;
		public TextMeshProUGUI back_text;
		public Image back_image;
		
		private UIGameLobby uiGameLobby;

		public void Show()
		{
			uiGameLobby = transform.parent.GetComponent<UIGameLobby>();
			
			// The list is rebuilt on every Show; units from earlier Shows are destroyed first.
			if(recentPlayer_list != null)
				foreach(RecentPlayerUnit old_unit in recentPlayer_list)
					Destroy(old_unit.gameObject);
			recentPlayer_list = new List<RecentPlayerUnit>();
			
			gameObject.SetActive(true);
			gameObject.transform.localPosition = new Vector3(0, 0, 0);
			
			string recentPlayer = GameDataPersistance.GetRecentPlayerList();
			if(recentPlayer != string.Empty)
			{
				Dictionary<string, object> dic = Json.Deserialize(recentPlayer) as Dictionary<string, object>;
				// This local shadows the field: here recentPlayer_list is the parsed JSON list,
				// while this.recentPlayer_list holds the created units.
				List<object> recentPlayer_list = dic["RecentPlayerList"] as List<object>;
				
				List<object> removeList = new List<object>();
				
				for(int i = 0;i < recentPlayer_list.Count;i++)
				{
					Dictionary<string, object> seed = recentPlayer_list[i] as Dictionary<string, object>;
					string nick_name = System.Convert.ToString(seed["NickName"]);
					string unique_id = System.Convert.ToString(seed["UniqueId"]);
					if(!NetworkMgr.gameLobbyCtrl.IsLegalUniqueId(unique_id))
					{
						removeList.Add(seed);
						continue;
					}

					// The slot and y position come from the entry's index in the stored list, 70
					// units apart starting at 280, so entry 2 sits at 140. A rejected entry leaves
					// its slot empty.
					GameObject unit = (GameObject)Instantiate(this.player_unit_prefab);
					RecentPlayerUnit obj = unit.GetComponent<RecentPlayerUnit>();
					obj.Show(i, nick_name, unique_id);
					obj.transform.SetParent(this.transform);
					obj.transform.localPosition = new Vector3(0, 280-i*70, 0);
					obj.transform.localScale = Vector3.one;
					
					this.recentPlayer_list.Add(obj);
				}
				
				if(removeList.Count > 0)
				{
					for(int i = removeList.Count - 1;i >= 0; i--){
						// Removing from the parsed list also prunes dic, so serializing dic saves
						// only the kept entries.
						recentPlayer_list.Remove(removeList[i]);
					}

					recentPlayer = Json.Serialize(dic);
					GameDataPersistance.SaveRecentPlayerList(recentPlayer);
				}
			}
			
			// Selection starts on the back button.
			current_index = this.recentPlayer_list.Count;
			
			back_text.text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
		}
		
		#region ²Ù×÷
		public void HandleInput(InputController.KeyType input)
		{
			switch(input)
			{
				case InputController.KeyType.Up:
					HideSeleceted();
					if(this.current_index > 0)
					this.current_index--;
					ShowSeleceted();
					break;
				case InputController.KeyType.Down:
					HideSeleceted();
					// Down stops at the count, which is the back button.
					if(this.current_index < this.recentPlayer_list.Count)
					this.current_index++;
					ShowSeleceted();
					break;
				case InputController.KeyType.PickUp:
					Confirm();
					break;
			}
		}
		
		void ShowSeleceted()
		{
			if(this.current_index < this.recentPlayer_list.Count)
				this.recentPlayer_list[this.current_index].ShowSelected();
			else
				this.back_image.enabled = true;
		}
		
		void HideSeleceted()
		{
			if(this.current_index < this.recentPlayer_list.Count)
				this.recentPlayer_list[this.current_index].HideSelected();
			else
				this.back_image.enabled = false;
		} 
		
		void Confirm()
		{
			if(current_index < recentPlayer_list.Count)
				NetworkMgr.gameLobbyCtrl.SendAddFriendInvite(recentPlayer_list[current_index].m_unique_id);
			else{
				Hide();
				uiGameLobby.SetControl();
			}
		}

		/// <summary>
		/// Besides deactivating, the panel moves to x = -10000; Show puts it back at the origin.
		/// </summary>
		void Hide()
		{
			this.gameObject.SetActive(false);
			gameObject.transform.localPosition = new Vector3(-10000, 0, 0);
		}
		#endregion

		#region ´¥·¢Esp
		/// <summary>
		/// Hover and click handlers take the index from the caller; a click also confirms it.
		/// </summary>
		void ItemBeSelected(int index)
		{
			HideSeleceted();
			this.current_index = index;
			ShowSeleceted();
		}

		void ItemBeClick(int index)
		{
			HideSeleceted();
			this.current_index = index;
			ShowSeleceted();
			Confirm();
		}
		
		public void BackBtnOver()
		{
			HideSeleceted();
			this.current_index = this.recentPlayer_list.Count;
			ShowSeleceted();
		}
		
		public void BackBtnClick()
		{
			HideSeleceted();
			this.current_index = this.recentPlayer_list.Count;
			ShowSeleceted();
			Confirm();
		}
		#endregion
	}
}
