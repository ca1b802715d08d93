/*
 * Shows one recycled room row and reports pointer events on it back to the list. UILobbyRoomList
 * sets broadcast_obj and calls SetRoomInfo with the room and its data row. Clicks, hovers and
 * wheel scrolls are then sent to broadcast_obj as messages carrying that row, with
 * DontRequireReceiver so no handler is required.
 */
namespace Solvenex 
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	using TMPro;
	
	public class UILobbyRoomUnit : MonoBehaviour, IScrollHandler
	{
		private Color selected_color = new Color(0,0,0,0.61F);
		private Color normal_color = new Color(0.84f,0.84f,0.84f,0.61F);
		public Image bg_image;
		
		private TextMeshProUGUI index_text;
		private TextMeshProUGUI room_name_text;
		private TextMeshProUGUI rooom_num_text;
		private TextMeshProUGUI ping_text;
		private TextMeshProUGUI mode_text;
		[System.NonSerialized]public GameObject broadcast_obj;
		
		/// <summary>
		/// Data row this cell currently shows; until SetRoomInfo(r, index) runs, it is the cell's
		/// sibling position.
		/// </summary>
		protected int real_index;

		private float last_click_time = 0;

		void Start(){
			real_index = transform.GetSiblingIndex();
			
			index_text = transform.Find("index").GetComponent<TextMeshProUGUI>();
			room_name_text = transform.Find("name").GetComponent<TextMeshProUGUI>();
			rooom_num_text = transform.Find("num").GetComponent<TextMeshProUGUI>();
			ping_text = transform.Find("ping").GetComponent<TextMeshProUGUI>();
			mode_text = transform.Find("mode").GetComponent<TextMeshProUGUI>();
		}
		
		public void Selected(){
			bg_image.color = selected_color;
		}
		
		public void UnSelected(){
			bg_image.color = normal_color;
		}
		
		public void SetRoomInfo(RoomInfo r)
		{
			rooom_num_text.text = r.PlayerCount + " / " + r.MaxPlayers;
			ExitGames.Client.Photon.Hashtable properties  = r.CustomProperties;

			// The ping shown is the average of the room's "s_p" value and this client's Photon
			// ping, with an s_p of 0 counted as 200. Example: 120 and 60 give 90, shown green.
			// Values under 250 are orange, and anything higher is red.
			int ping = System.Convert.ToInt32(properties["s_p"]);
			if(ping == 0)
				ping = 200;

			int local_ping = PhotonNetwork.GetPing();
			int total_ping = (ping + local_ping);
			total_ping = (int)(total_ping * 0.5f);
			string ping_str = total_ping.ToString();
			if(total_ping < 100)
			{
				ping_str = "<color=green>" + total_ping + "ms</color>";
			}else if(total_ping < 250)
			{
				ping_str = "<color=orange>" + total_ping + "ms</color>";
			}else{
				ping_str = "<color=red>" + total_ping + "ms</color>";
			}
			ping_text.text = ping_str;

			// Mode 1 shows the party label; every other value shows adventure.
			int mode_id = System.Convert.ToInt32(properties["m"]);
			string mode_str = UITextCtrl.Instance.adventure_mode_str[GameSettingMgr.singleton.language];
			if(mode_id == 1)
			{
				mode_str = UITextCtrl.Instance.party_mode_str[GameSettingMgr.singleton.language];
			}
			mode_text.text = mode_str;
			
			string room_custom_id = System.Convert.ToString(properties["rc_id"]);
			string room_name = r.Name;
			// The name passes through the sensitive word filter with the room's "rc_id" property
			// before display.
			room_name = NetworkMgr.sensitiveWordFilter.FilterSensitiveWord_Chat(room_name, room_custom_id);
			room_name_text.text = room_name;
		}
		
		public void SetRoomInfo(RoomInfo r, int index)
		{
			real_index = index;
			// Shown one-based with three digits, so row 4 becomes #005.
			index_text.text = "#" + (real_index + 1).ToString("000");

			SetRoomInfo(r);
		}
		
		/// <summary>
		/// A click within 0.3 s of the previous one, in real time, is sent as a double click. The
		/// first click has already been sent as a single click. The time is stored on every click,
		/// so a third quick click counts as another double.
		/// </summary>
		public void MouseClick()
		{
			if(broadcast_obj == null)return;
			
			float cur_time = Time.realtimeSinceStartup;
			float offset_time = cur_time - last_click_time;
			if(offset_time < 0.3f)
				broadcast_obj.BroadcastMessage("ItemBeDoubleClicked", real_index, SendMessageOptions.DontRequireReceiver);
			else
				broadcast_obj.BroadcastMessage("ItemBeClicked", real_index, SendMessageOptions.DontRequireReceiver);
			last_click_time = Time.realtimeSinceStartup;
		}
			
		/// <summary>
		/// SendMessage reaches only broadcast_obj itself, unlike the broadcasts used for clicks and
		/// hovers.
		/// </summary>
		public void OnScroll(PointerEventData eventData)
		{
			if(broadcast_obj != null){
		   		broadcast_obj.SendMessage("OnMouseScroll",eventData.scrollDelta,SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public void MouseOver()
		{
			if (broadcast_obj != null) {
				broadcast_obj.BroadcastMessage ("ItemBeSelected", real_index, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

}
