/*
 * Shows the Photon room list in a scrolling grid whose child cells are recycled by GridAndLoop,
 * and lets the player pick a room by keys, mouse or wheel. UpdateRoomList copies and sorts the
 * rooms into room_list, which UpdateItem and the selection code read by data row. current_index is
 * a data row, but the grid has only total_unit_num cells, so a row maps to cell current_index %
 * total_unit_num. top_row and last_row track the page window that drives the scrollbar. Opening a
 * room hands input to the UIJoinRoom popup via isOtherInput until it reports back and the request
 * goes to UIGameLobby.
 */
namespace Solvenex 
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Networking;
	using System.Collections;
	using System.Collections.Generic;
	
	public class UILobbyRoomList : MonoBehaviour
	{
		public RectTransform grid;
		private int current_index = 0;
		private int total_unit_num;  // 页单元数量
		private int top_row = 0;     // 当前页第一个单元序号
		private int last_row = 0;    // 当前页最后一个单元序号
		private int total_row;       // 列表总数
		/// <summary>
		/// Rows per visible page; with item_size 50 a page is 700 units tall, matching buttom_y.
		/// </summary>
		private int page_row_num = 14;
		private float item_size = 50F;
		
		/// <summary>
		/// top_y is not assigned in this class, so it stays 0; together with buttom_y it bounds the
		/// visible band that ResetScroll checks against.
		/// </summary>
		private float top_y;
		private float buttom_y = -700f;
		private Scrollbar scrollBar;
		
		private GridAndLoop gridAndLoop;
		private bool isInit = false;
		
		private List<RoomInfo> room_list = null;
		private UIGameLobby gameLobby;
		
		/// <summary>
		/// True while the join popup owns input; keys then go to uiJoinRoom and mouse item events
		/// are ignored.
		/// </summary>
		private bool isOtherInput = false;
		
		private UIJoinRoom uiJoinRoom;

		void Start ()
		{
			if(room_list == null)
				room_list = new List<RoomInfo>();
				
			total_unit_num = grid.childCount;
			gameLobby = transform.parent.GetComponent<UIGameLobby>();
			gridAndLoop = grid.GetComponent<GridAndLoop>();
			scrollBar = transform.Find("ScrollBar").GetComponent<Scrollbar>();
			
			uiJoinRoom = transform.parent.Find("join_room_tips").GetComponent<UIJoinRoom>();
			
			// The initial page window covers rows 0 to 13.
			last_row = page_row_num - 1;

			// GridAndLoop calls UpdateItem to refill a recycled cell with the data row it now
			// represents.
			gridAndLoop.onInitializeItem = UpdateItem;
			
		}
		
        public void UpdateRoomList()
        {
			// When disconnected the list becomes empty, so the grid shows no rooms.
			if(PhotonNetwork.connected){
				room_list.Clear();
				RoomInfo[] r = PhotonNetwork.GetRoomList();
				foreach(RoomInfo info in r)
				{
					room_list.Add(info);
				}
				
				total_row = room_list.Count;
				gridAndLoop.maxIndex = total_row;
			}
			else{
				room_list.Clear();
				
				total_row = 0;
				gridAndLoop.maxIndex = 0;
			}
			
			isInit = true;
			
			total_row = room_list.Count;
			gridAndLoop.maxIndex = total_row;

			// 对房间列表进行排序
			for(int i = 0;i < total_row;i++){
				ExitGames.Client.Photon.Hashtable properties  = room_list[i].CustomProperties;
				int p = System.Convert.ToInt32(properties["s_p"]);

				// Selection sort into ascending order of the room property "s_p", which
				// UILobbyRoomUnit shows as ping. Pass i finds the smallest value from i onward and
				// swaps it to i. Example: 120, 40, 80 becomes 40, 120, 80 after pass 0 and 40, 80,
				// 120 after pass 1. max_index holds the position of the smallest value, and only a
				// strictly smaller value replaces it.
				int max_index = i;
				for(int j = i;j < total_row;j++){
					ExitGames.Client.Photon.Hashtable next_properties  = room_list[j].CustomProperties;
					int next_p = System.Convert.ToInt32(next_properties["s_p"]);
					if(next_p < p){
						p = next_p;
						max_index = j;
					}
				}

				RoomInfo temp = room_list[i];
				room_list[i] = room_list[max_index];
				room_list[max_index] = temp;
			}

			// Fills cells directly only for as many rooms as there are children; later rows are
			// filled by UpdateItem as the grid wraps.
			for(int i = 0;i < room_list.Count;i++){
				if(i < grid.childCount){
					var unit = grid.GetChild(i).GetComponent<UILobbyRoomUnit>();
					unit.broadcast_obj = this.gameObject;
					unit.SetRoomInfo(room_list[i], i);
				}
			}
			
			// The highlight is cleared on the old cell before the index resets to the top.
			HideSelectedItem();
			
			current_index = 0;
			top_row = 0;
			last_row = page_row_num - 1;
			if(total_row > 0)
				ShowSelectedItem();
			
			// With fewer rooms than a page, the grid keeps a full page height (14 × 50 = 700) and
			// the scrollbar hides. Otherwise the height covers every room, so 30 rooms give 1500.
			if(total_row < page_row_num){
				scrollBar.gameObject.SetActive(false);
				grid.sizeDelta = new Vector2(740f, page_row_num * item_size);
			}
			else{
				scrollBar.gameObject.SetActive(true);
				grid.sizeDelta = new Vector2(740f, total_row * item_size);
			}
			
			gridAndLoop.WrapContent();
		}
		
		// 根据index设置选择隐藏状态
		private void HideSelectedItem()
		{
			// Maps the data row to its recycled cell; with 16 cells, row 18 is cell 2.
			int index = current_index % total_unit_num;
			grid.GetChild(index).GetComponent<UILobbyRoomUnit>().UnSelected();
		}

		private void ShowSelectedItem()
		{
			// Clamps to the last room after the list shrinks. With an empty list there is nothing
			// to select, so the index goes back to 0 and nothing is shown.
			if(current_index >= room_list.Count)
				current_index = room_list.Count - 1;
			if(current_index < 0){
				current_index = 0;
				return;
			}

			int index = current_index % total_unit_num;
			grid.GetChild(index).GetComponent<UILobbyRoomUnit>().Selected();
			
			RoomInfo r = room_list[current_index];
			
			int row = current_index;
			
			// Only a list of at least a full page scrolls. When the selection steps one row
			// outside the window, the window slides one row in that direction, so single steps
			// keep the selection on the window's edge.
			if(total_row > page_row_num -1)
			{
				scrollBar.gameObject.SetActive(true);
				
				// 重新设置top_row和last_row的值
				if(row < top_row || row > last_row)
				{
					if(row < top_row){
						top_row--;
						last_row--;
					}
					else{
						top_row++;
						last_row++;
					}
				}
				
				// cur_y is the selected row's position shifted by the grid's current scroll. The
				// scrollbar value maps the window to 1 at the top and 0 at the bottom. With 30
				// rooms and last_row 20 it is 1 − 7/16 = 0.5625.
				float cur_y = -current_index * item_size + grid.anchoredPosition.y;
				
				// 计算当前top_row和last_row在滚动条的位置
				scrollBar.value = 1 - (last_row + 1 - page_row_num)/(float)Mathf.Max(1, total_row - page_row_num);
				
				ResetScroll(cur_y);
				
			}else
			{
				scrollBar.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Works like ShowSelectedItem but moves the window a whole page and clamps it to the list
		/// ends. Example: with 30 rooms and a window of 14–27, paging down gives 28–41, which is
		/// clamped to 16–29.
		/// </summary>
		private void ShowSelectedItemPerPage()
		{
			int index = current_index % total_unit_num;
			grid.GetChild(index).GetComponent<UILobbyRoomUnit>().Selected();
			
			int row = current_index;
			
			if(total_row > page_row_num -1)
			{
				scrollBar.gameObject.SetActive(true);
				
				// 重新设置top_row和last_row的值
				if(row < top_row || row > last_row)
				{
					if(row < top_row){
						top_row -= page_row_num;
						last_row -= page_row_num;
						if(top_row < 0){
							top_row = 0;
							last_row = page_row_num - 1;
						}
					}
					else{
						top_row += page_row_num;
						last_row += page_row_num;
						if(last_row > total_row - 1){
							last_row = total_row - 1;
							top_row = last_row - page_row_num + 1;
						}
					}
				}
				
				float cur_y = -current_index * item_size + grid.anchoredPosition.y;
				
				// 计算当前top_row和last_row在滚动条的位置
				scrollBar.value = 1 - (last_row + 1 - page_row_num)/(float)Mathf.Max(1, total_row - page_row_num);
				
				ResetScroll(cur_y);
				
			}else
			{
				scrollBar.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// When cur_y lies above top_y or below buttom_y, counts how many 50-unit rows it lies
		/// outside and runs that many wraps. Example: row 15 with the grid at y 0 gives cur_y −750,
		/// which is 50 past −700, so one wrap runs.
		/// </summary>
		private void ResetScroll(float cur_y)
		{
			if(cur_y > top_y )
			{
				int row_num = Mathf.CeilToInt((cur_y - top_y)/item_size);
				StartCoroutine(WrapContentTimer(row_num));
			}
			else if(cur_y < buttom_y)
			{
				int row_num = Mathf.CeilToInt((buttom_y - cur_y)/item_size);
				StartCoroutine(WrapContentTimer(row_num));
			}
		}

		/// <summary>
		/// Spreads the wraps over frames, with one WrapContent per end of frame.
		/// </summary>
		IEnumerator WrapContentTimer(int times)
		{
			for(int i = 0;i < times; i++){
				gridAndLoop.WrapContent();
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Called when focus passes to the room list. Returns false while the lobby blocks input,
		/// while the popup is open or when there are no rooms; otherwise it highlights the current
		/// row.
		/// </summary>
		public bool SetControl()
		{
			if(!UIMgr.Instance.gameLobbyUI.IsCanInput)
				return false;

			if(isOtherInput)
				return false;
				
			if(total_row <= 0)return false;
			
			isOtherInput = false;
			ShowSelectedItem();
			
			return true;
		}
		
		/// <summary>
		/// ItemBeSelected, ItemBeClicked and ItemBeDoubleClicked arrive by BroadcastMessage from
		/// UILobbyRoomUnit with the cell's data row. Hover only moves the highlight, and a click
		/// also asks the lobby to focus the room list. A double click opens the popup for the
		/// current row, which the preceding single click has already selected.
		/// </summary>
		void ItemBeSelected(int index)
		{
			if(!gameLobby.IsCanRoomListInput())
				return;
				
			if(!UIMgr.Instance.gameLobbyUI.IsCanInput)
				return;
				
			if(isOtherInput)
				return;
				
			HideSelectedItem();
			current_index = index;
			ShowSelectedItem();
		}
		
		void ItemBeClicked(int index){
			Debug.LogWarning(UIMgr.Instance.gameLobbyUI.IsCanInput);
			
			if(!UIMgr.Instance.gameLobbyUI.IsCanInput)
				return;
				
			if(isOtherInput)
				return;
				
			HideSelectedItem();
			current_index = index;
			ShowSelectedItem();
			gameLobby.SetToOtherControl((int)UIGameLobby.ListMode.ROOM_LIST);
		}
		
		void ItemBeDoubleClicked(int index){
			Debug.LogWarning(UIMgr.Instance.gameLobbyUI.IsCanInput);
			
			if(!UIMgr.Instance.gameLobbyUI.IsCanInput)
				return;
				
			if(isOtherInput)
				return;
			
			ShowJoinRoomUI();
		}
		
		/// <summary>
		/// Setting isOtherInput routes further keys to the popup. An empty name, as with no rooms,
		/// opens the popup on the name field.
		/// </summary>
		public void ShowJoinRoomUI()
		{
			isOtherInput = true;
			uiJoinRoom.Show(GetSelecteRoomName());
		}
		
		#region UIJoinRoom 交互
		/// <summary>
		/// Called by UIJoinRoom after it hides itself; gives input back to the list before the
		/// lobby handles the join or cancel.
		/// </summary>
		public void JoinRoomConfirmEnd(bool isConfirm, string room_name)
		{
			isOtherInput = false;
			JoinRoom(isConfirm, room_name);
		}
		
		void JoinRoom(bool isConfirm, string room_name)
		{
			gameLobby.JoinRoom(isConfirm, room_name);
		}
		#endregion UIJoinRoom 交互


		public void ReturnControl()
		{
			
		}
		
		/// <summary>
		/// Returns an empty string when the index is past the list, as after an empty refresh.
		/// </summary>
		public string GetSelecteRoomName()
		{
			if(current_index >= room_list.Count)
				return string.Empty;
			
			RoomInfo r = room_list[current_index];
			
			return r.Name;
		}
		
		
		#region GridAndLoop TableView
		// 单元刷新回调函数
		void UpdateItem(GameObject item, int wrapIndex, int realIndex)
		{
			// Ignores callbacks before the first UpdateRoomList and for wrap positions outside the
			// room count, so those cells keep their old content.
			if(!isInit)
				return;

			if(realIndex >= 0 && realIndex < total_row)
			{
				RoomInfo r = room_list[realIndex];
					
				UILobbyRoomUnit unit = item.GetComponent<UILobbyRoomUnit>();
				unit.broadcast_obj = this.gameObject;
				unit.SetRoomInfo(r, realIndex);
			}
		}
		#endregion GridAndLoop TableView

		/// <summary>
		/// Checks the cached list from the last UpdateRoomList, not the live server list.
		/// </summary>
		public bool CheckIsHadSameRoom(string room_name)
		{
			foreach(RoomInfo r in room_list)
			{
				if(room_name == r.Name)
					return true;
			}
			return false;
		}

		// unity 鼠标滚轮消息
		void OnMouseScroll(Vector2 scrollDalta){
			Debug.LogWarning("OnMouseScroll " + scrollDalta.y);
			
			HideSelectedItem();
			if(scrollDalta.y > 0){
				if(current_index >= page_row_num)
					current_index -= page_row_num;
			}else if(scrollDalta.y < 0){
				if((total_row - current_index) > page_row_num)
					current_index += page_row_num;
			}
			ShowSelectedItemPerPage();
		}

		// unity 鼠标滚动条鼠标左键Down消息
		public void OnScrollBarClick()
		{
			Debug.LogWarning("OnScrollBarClick ");
			gameLobby.SetToOtherControl((int)UIGameLobby.ListMode.ROOM_LIST);
		}

		/// <summary>
		/// While the popup is open every key goes to it. Up and Down step one row and stop at the
		/// ends. PreItem and NextItem page with the same rules as the wheel. PickUp opens the
		/// popup, and Left and EXIT return focus to the lobby.
		/// </summary>
		public void HandleInput(InputController.KeyType input)
		{
			if(isOtherInput){
				uiJoinRoom.HandleInput(input);
				return;
			}
				
			switch(input)
			{
				case InputController.KeyType.Up:
					HideSelectedItem();
					if(current_index > 0)
						current_index--;
					ShowSelectedItem();
					break;
				case InputController.KeyType.Down:
					HideSelectedItem();
					if(current_index < total_row - 1)
						current_index++;
					ShowSelectedItem();
					break;
				case InputController.KeyType.PreItem:
					HideSelectedItem();
					if(current_index >= page_row_num)
						current_index -= page_row_num;
					ShowSelectedItemPerPage();
					break;
				case InputController.KeyType.NextItem:
					HideSelectedItem();
					if((total_row - current_index) > page_row_num)
						current_index += page_row_num;
					ShowSelectedItemPerPage();
					break;
				case InputController.KeyType.PickUp:
					ShowJoinRoomUI();
					break;
				case InputController.KeyType.Left:
					gameLobby.SetControl();
					break;
				case InputController.KeyType.EXIT:
					gameLobby.SetControl();
					break;
			}
		}
	}
}
