/*
 * Keeps one character status panel per hero under the "character_info" child, keyed by the hero
 * object's name. AddCharacterStatus instantiates a language-specific prefab, scales and places it
 * by game type and mode, links it to the hero and registers a revive UI. GetCharacterStatus
 * creates missing panels on demand. player_num counts remote panels placed in online games, and
 * the relayout and restart reset it. Hide and Show move the whole UI off and back on screen and
 * record that in isShowGameUI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
	
	public class GameUI : MonoBehaviour {
		// hero_name -> status
		private Dictionary<string, UICharacterStatus> chara_status_list;

		private Transform character_info;

		private int player_num = 1;

		private float chara_status_size = 460;			// 单个UI偏移（选择时）
		private float chara_status_small_size = 380;	// 单个ui偏移

		private List<Vector3> character_info_pos_list;	// 当为2p时的ui位置

		private Vector3 farPos = new Vector3(5000f, 5000f, 0);
		private bool isShowGameUI;
		
		void Start() {
			chara_status_list = new Dictionary<string, UICharacterStatus>();
			character_info = transform.Find("character_info");

			character_info_pos_list = new List<Vector3>();
			// Outside PVE, fixed slots are used: two players go to the left and right edges, and
			// any other count gets four slots. PVE leaves this list empty and computes offsets
			// instead.
			if (GameSettingMgr.singleton.gameMode != GameMode.PVE){
				if (GameSettingMgr.singleton.player_num == 2) {
					character_info_pos_list.Add(Vector3.zero);
					character_info_pos_list.Add(new Vector3(1530f, 0f, 0f));
				}
				else {
					character_info_pos_list.Add(Vector3.zero);
					character_info_pos_list.Add(new Vector3(380f, 0f, 0f));
					character_info_pos_list.Add(new Vector3(1150f, 0f, 0f));
					character_info_pos_list.Add(new Vector3(1530f, 0f, 0f));
				}
			}
		}
		
		// 添加UICharacterStatus
		public void AddCharacterStatus(Hero h) {
			// 存在的话就不添加重复的
			if (chara_status_list.ContainsKey(h.name)) {
				return;
			}
			// A hero with player index -1 gets no panel.
			if (h.PlayerIndex == -1)  return;

			// load prefab
            string lan = GameSettingMgr.singleton.language.ToString();
			// The prefab path ends in the language enum's name, so each language needs its own
			// prefab under Resources/UI/Game.
			GameObject obj_prefab = Resources.Load<GameObject>("UI/Game/character_info_"+lan);
			GameObject obj = GameObject.Instantiate(obj_prefab) as GameObject;
			obj.transform.SetParent(character_info);

			if (GameSettingMgr.singleton.gameType == GameType.SinglePlayer) {
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
			}
			else if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer) {
				if (GameSettingMgr.singleton.gameMode == GameMode.PVE){
					obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
					// Local PVE places panels 380 apart by player index, so index 2 sits at x =
					// 760.
					obj.transform.localPosition = new Vector3(h.PlayerIndex * chara_status_small_size, 0, 0);
				}else{
					obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
					// Other local modes use the player index directly as the fixed slot.
					obj.transform.localPosition = character_info_pos_list[h.PlayerIndex];
				}
			}
			else if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer) {
				// 设置缩放与位置
				if (h.IsOwner) {
					if (GameSettingMgr.singleton.gameMode == GameMode.PVE){
						obj.transform.localScale = Vector3.one;
					}else{
						obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
					}
					// The owner's panel always sits at the origin. It has full size in PVE and 0.8
					// scale otherwise.
					obj.transform.localPosition = new Vector3(0, 0, 0);
				}
				else {
					obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
					if (GameSettingMgr.singleton.gameMode == GameMode.PVE){
						// Remote PVE panels start after one 460 gap and then step by 380. With
						// player_num 1 the panel goes to 460, with 2 to 460 + 380 = 840, and with
						// 3 to 1220.
						if (player_num >= 2){
							obj.transform.localPosition = new Vector3(chara_status_size + (player_num - 1) * chara_status_small_size, 0, 0);
						}else{
							obj.transform.localPosition = new Vector3(player_num * chara_status_size, 0, 0);
						}
					}else{
                        // Remote panels outside PVE take the fixed slots in arrival order,
                        // starting at slot 1.
                        obj.transform.localPosition = character_info_pos_list[player_num];
					}
					// Only remote heroes in online games advance this counter.
					player_num += 1;
				}
			}

			// 获取uicharacterstatus
			UICharacterStatus chara_status = obj.GetComponent<UICharacterStatus>();
			chara_status.owner = h;

			// 记录每个UICharacterStatus
			chara_status_list.Add(h.name, chara_status);

            UIMgr.Instance.reviveUIMgr.AddReviveUI(h);


            isShowGameUI = true;
            // Once any panel is added, the hero's own properties display is switched off.
            h.IsShowProperties = false;
        }
		
		public UICharacterStatus GetCharacterStatus(string hero_name) {
			if (chara_status_list.ContainsKey(hero_name)) {
				return chara_status_list[hero_name];
			}
			else {
				// A missing entry is built from the scene object of that name. The result is null
				// if no such object exists or AddCharacterStatus declined the hero.
				GameObject hero = GameObject.Find(hero_name);
				if (hero != null) {
					Hero h = hero.GetComponent<Hero>();
					AddCharacterStatus(h);
					return chara_status_list.ContainsKey(hero_name) ? chara_status_list[hero_name] : null;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Relayout after departures. Entries with a missing panel or hero are dropped, and the
		/// panel is destroyed if it still exists. The owner goes to the origin, and other panels go
		/// to 460, 920 and so on in dictionary enumeration order.
		/// </summary>
		public void RemoveCharacterStatus() {
			player_num = 1;
			List<string> chara_status_remove_list = new List<string>();
			foreach (string key in chara_status_list.Keys) {
				UICharacterStatus chara_status;
				chara_status_list.TryGetValue(key, out chara_status);
				if (chara_status == null) {
					chara_status_remove_list.Add(key);
					continue;
				}
				Hero h = chara_status.owner;
				if (h == null) {
					GameObject.Destroy(chara_status.gameObject);
					chara_status_remove_list.Add(key);
					continue;
				}

				if (h.IsOwner) {
					chara_status.transform.localPosition = new Vector3(0, 0, 0);
				}
				else {
					chara_status.transform.localPosition = new Vector3(player_num++ * chara_status_size, 0, 0);
				}
			}
			// 清除已经不存在的角色状态
			foreach (string remove in chara_status_remove_list) {
				chara_status_list.Remove(remove);
			}
		}

		public void RemoveCharacterStatus(string hero_name) {
			if (chara_status_list.ContainsKey(hero_name)) {
				GameObject.Destroy(chara_status_list[hero_name].gameObject);
				chara_status_list.Remove(hero_name);
			}
			
			// 清除已经不存在的角色状态
			foreach (string key in new List<string>(chara_status_list.Keys)) {
				UICharacterStatus chara_status = chara_status_list[key];
				Hero h = chara_status.owner;
				if (h == null) {
					GameObject.Destroy(chara_status.gameObject);
					chara_status_list.Remove(key);
				}
			}
		}
		
		public bool IsHadCharacterStatus(string player_name) {
			return chara_status_list.ContainsKey(player_name);
		}

        public bool IsHasCharacterStatus(string player_name) {
            return chara_status_list.ContainsKey(player_name);
        }

		public void RestartGame() {
			// Returns early if Start has not yet created the dictionary.
			if (chara_status_list == null)	return;

			foreach (UICharacterStatus chara_status in chara_status_list.Values) {
				GameObject.Destroy(chara_status.gameObject);
			}
			chara_status_list.Clear();
			// The counter resets to 1 here, as the relayout above starts it at 1.
			player_num = 1;
		}

        public bool IsShowGameUI() {
            return isShowGameUI;
        }

        public void Hide() {
			transform.localPosition = farPos;
            isShowGameUI = false;
        }
		public void Show() {
            transform.localPosition = Vector3.zero;
            isShowGameUI = true;
        }
	}
	
} // Solvenex
