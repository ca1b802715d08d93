/*
 * Drives a one-column, scrollable creature list backed by a small pool of cells that GridAndLoop
 * recycles. InitData copies the kill counts and builds a filtered list of cloned entries. Show
 * then fills the cells, through Init the first time and ReInit afterwards, and GridAndLoop calls
 * UpdateItem whenever a cell wraps. Key input, wheel messages and cell clicks move current_index.
 * ShowSelectedItem or ShowSelectedItemPerPage then updates the detail panel, the visible row
 * window top_row..last_row, the scrollbar and the pooled cells.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
	public class UIMonsterManual : MonoBehaviour
	{
		[Serializable]
		public class MonsterInfo
		{
			public string indexStr;
			
			/// <summary>
			/// Not serialized; InitData looks it up by icon_name in the menu's sprite dictionary.
			/// </summary>
			[NonSerialized]
			public Sprite icon;
			public string icon_name;
			
			public string monster_name;
			public string preafab_name;
			
			public DictionaryOfGameLanguageAndString name;
			public DictionaryOfGameLanguageAndString intro;
			
			public Vector2 offset_pos;
			public Vector3 intro_offset_pos;
			public float scaleInIntro = 70;
			public float scaleInUnit = 50;

			/// <summary>
			/// An entry with visible set to false is listed only after it has at least one kill.
			/// </summary>
			public bool visible = true;
			
			public bool IsHadIcon()
			{
				return !string.IsNullOrEmpty(icon_name);
			}

			/// <summary>
			/// Copies the serialized fields into a new object; icon is not copied, so InitData sets
			/// it afterwards.
			/// </summary>
			public static MonsterInfo Clone(MonsterInfo clone)
			{
				MonsterInfo newMonster = new MonsterInfo();
				newMonster.icon_name = clone.icon_name;
				newMonster.monster_name = clone.monster_name;
				newMonster.monster_name = clone.monster_name;
				newMonster.preafab_name = clone.preafab_name;
				newMonster.name = clone.name;
				newMonster.intro = clone.intro;
				newMonster.scaleInIntro = clone.scaleInIntro;
				newMonster.scaleInUnit = clone.scaleInUnit;
				newMonster.offset_pos = clone.offset_pos;
				newMonster.intro_offset_pos = clone.intro_offset_pos;
				newMonster.indexStr = clone.indexStr;
				newMonster.visible = clone.visible;
				return newMonster;
			}
		}
		/// <summary>
		/// Kill counts keyed by monster name; the cells and the detail panel look them up after
		/// trimming the name.
		/// </summary>
		Dictionary<string, int> monsterHadKilled_list;
		[NonSerialized]
		public List<MonsterInfo> monster_list = new List<MonsterInfo>();
		public RectTransform grid;
		int col_num = 1;
		/// <summary>
		/// page_num is overwritten with row_num in Awake, so a page step moves 7 entries.
		/// </summary>
		int row_num = 7;
		int current_index;
		int page_num = 10;
		int max_item_num;
		Vector3 far_pos = new Vector3(-10000,-10000,0);
		ManualUI manualMenu;
		UIMonsterManualIntro monsterIntro;
		Transform selected_sprite;
		/// <summary>
		/// item_size is the row height; buttom_y of -770 is 7 rows of 110 below top_y, which stays
		/// 0 because nothing here assigns it.
		/// </summary>
		float item_size = 110;
		/// <summary>
		/// top_row and last_row are the 1-based rows in view, always row_num apart minus one.
		/// </summary>
		int top_row;
		int last_row;
		int total_row;
		float top_y;
		float buttom_y = -770;
		Scrollbar scrollBar;
		bool isInit;
		GridAndLoop gridAndLoop;
		int total_unit_num;

		TextMeshProUGUI progress_text;
		DDSystem ddSystem;
		
		void Awake()
		{
			manualMenu = transform.parent.GetComponent<ManualUI>();
			monsterIntro = transform.Find("Intro").GetComponent<UIMonsterManualIntro>();
			selected_sprite = transform.Find("Scroll View/selectedImage");
			scrollBar = transform.Find("ScrollBar").GetComponent<Scrollbar>();
			page_num = row_num;
			gridAndLoop = transform.Find("Scroll View/Grid").GetComponent<GridAndLoop>();
			progress_text = transform.Find("Canvas/progress_text").GetComponent<TextMeshProUGUI>();
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

			// GridAndLoop calls UpdateItem for each cell it wraps; UpdateItem does nothing until
			// Init has run.
			gridAndLoop.onInitializeItem = UpdateItem;
			gridAndLoop.maxIndex = max_item_num;
			total_unit_num = grid.childCount;
			current_index = 0;
			top_row = 1;
			last_row = row_num;
		}
		
		public void InitData(List<MonsterInfo> monster_list, Dictionary<string, int> killedMonster_list)
		{
			if(manualMenu == null)
			{
				manualMenu = transform.parent.GetComponent<ManualUI>();
			}

			// Copies the caller's dictionary, so later changes made by the caller do not change
			// the counts shown.
			monsterHadKilled_list = new Dictionary<string, int>(killedMonster_list);
			this.monster_list.Clear();
			
			foreach(var item in monster_list)
			{
				MonsterInfo itemInfo = MonsterInfo.Clone(item);

				if(manualMenu.ManualSpriteData.monsterSpriteDict.ContainsKey(item.icon_name))
				{
					itemInfo.icon = manualMenu.ManualSpriteData.monsterSpriteDict[item.icon_name];
				}
				// Keeps visible entries and hidden entries with a positive kill count; the rest
				// are logged and left out.
				if(itemInfo.visible ||
				   (killedMonster_list.ContainsKey(itemInfo.monster_name) && killedMonster_list[itemInfo.monster_name] > 0))
				{
					this.monster_list.Add(itemInfo);
				}
				else
				{
					Debug.LogWarning(itemInfo.monster_name+" not include ");
				}
			}
			max_item_num = this.monster_list.Count;
			// With col_num 1 this is one row per entry: 25 entries give 25 rows, and 0 entries
			// give (-1)/1+1 = 0 rows.
			total_row = (max_item_num - 1) / col_num + 1;
		}
		
		/// <summary>
		/// Fills each pooled cell with the creature at the same index. Cells past the end of the
		/// list are left unfilled.
		/// </summary>
		void Init()
		{
			isInit = true;
			
			gridAndLoop.maxIndex = max_item_num;
			for(int i = 0; i < grid.childCount && i < monster_list.Count; i++)
			{
				string monster_name = monster_list[i].monster_name.Trim();
				UIMonsteManualUnit unit = grid.GetChild(i).GetComponent<UIMonsteManualUnit>();
				unit.broadcast_obj = gameObject;

				if(monsterHadKilled_list.ContainsKey(monster_name))
				{
					unit.SetMonster(monster_list[i], i, monsterHadKilled_list[monster_name]);
				}
				else
				{

					unit.SetMonster(monster_list[i], i, 0);
				}
			}
			// The grid is made tall enough for every row, e.g. 25 rows x 110 = 2750, so the scroll
			// range covers the full list.
			grid.sizeDelta = new Vector2(625,
			                             total_row * item_size);
		}

		/// <summary>
		/// On later Shows, the cells are refilled from the list InitData made and their kill counts
		/// refreshed; cells left unfilled are skipped.
		/// </summary>
		void ReInit()
		{
			// InitData may have listed more creatures since the last Show.
			gridAndLoop.maxIndex = max_item_num;
			grid.sizeDelta = new Vector2(625, total_row * item_size);
			gridAndLoop.WrapContent();
			for(int i = 0; i < grid.childCount; i++)
			{
				UIMonsteManualUnit unit = grid.GetChild(i).GetComponent<UIMonsteManualUnit>();
				if(unit.cur_monster == null)
					continue;
				string monster_name = unit.cur_monster.monster_name.Trim();
				if(monsterHadKilled_list.ContainsKey(monster_name))
				{
					unit.ResetMonster(monsterHadKilled_list[monster_name]);
				}
				else
				{

					unit.ResetMonster(0);
				}
			}
		}
		
		void ShowSelectedItem()
		{
			MonsterInfo monster = monster_list[current_index];
			string monster_name = monster.monster_name.Trim();
			if(monsterHadKilled_list.ContainsKey(monster_name))
			{
				monsterIntro.SetMonster(monster, monsterHadKilled_list[monster_name]);
			}
			else
			{
				monsterIntro.SetMonster(monster, 0);
			}

			selected_sprite.gameObject.SetActive(true);
			
			// next_row is the 1-based row of the selection. If it falls outside the window, the
			// window moves by one row.
			int next_row = current_index / col_num + 1;
			if(total_row > row_num)
			{
				scrollBar.gameObject.SetActive(true);
				if(next_row < top_row || next_row > last_row)
				{
					if(next_row < top_row)
					{
						top_row--;
						last_row--;
					}
					else
					{
						top_row++;
						last_row++;
					}
				}
				// cur_y is the selection's offset from the top of the view. With selection index 9
				// and grid y 500, cur_y = -990 + 500 = -490.
				float cur_y = - current_index * item_size + grid.anchoredPosition.y;
				// The scrollbar maps the window onto 1..0. With 25 rows, last_row 7 gives 1 - 0/18
				// = 1, and last_row 25 gives 0. The division is safe here because this branch
				// needs more rows than row_num.
				scrollBar.value = 1-(float)(last_row-row_num)/(float)(total_row-row_num) ;
				ResetScroll(cur_y);
			}
			else
			{
				scrollBar.gameObject.SetActive(false);
			}
		}
		
		void ShowSelectedItemPerPage()
		{
			MonsterInfo monster = monster_list[current_index];
			string monster_name = monster.monster_name;
			if(monsterHadKilled_list.ContainsKey(monster_name))
			{
				monsterIntro.SetMonster(monster, monsterHadKilled_list[monster_name]);
			}
			else
			{
				monsterIntro.SetMonster(monster, 0);
			}
			
			selected_sprite.gameObject.SetActive(true);
			
			int next_row = current_index / col_num + 1;
			if(total_row > row_num)
			{
				scrollBar.gameObject.SetActive(true);
				if(next_row < top_row || next_row > last_row)
				{
					if(next_row < top_row)
					{
						// Same as ShowSelectedItem, but the window moves by a whole page of rows.
						top_row -= page_num;
						last_row -= page_num;
					}
					else
					{
						top_row += page_num;
						last_row += page_num;
					}
				}
				float cur_y = - current_index * item_size + grid.anchoredPosition.y;
				scrollBar.value = 1-(float)(last_row-row_num)/(float)(total_row-row_num) ;
				ResetScroll(cur_y);
			}
			else
			{
				scrollBar.gameObject.SetActive(false);
			}
		}
		
		IEnumerator WaitToShowSelected()
		{
			yield return new WaitForEndOfFrame();
			// Waits for the end of the frame so the grid layout is updated, then maps the index
			// onto a pooled cell. With 12 cells, index 25 uses cell 1.
			int real_index = current_index % grid.childCount;
			selected_sprite.transform.position = grid.GetChild(real_index).position;
		}
		
		void ResetScroll(float cur_y)
		{
			// When the selection is above the top of the view or below buttom_y, the grid is
			// wrapped once per row of overshoot. For example, cur_y 150 gives ceil(150/110) = 2
			// wraps.
			if(cur_y > top_y)
			{
				int times = Mathf.CeilToInt((cur_y - top_y) / item_size);
				
				StartCoroutine(WrapContentTimer(times));
			}
			else if(cur_y < buttom_y)
			{
				int times = Mathf.CeilToInt((buttom_y - cur_y) / item_size);
				
				StartCoroutine(WrapContentTimer(times));
			}
		}
		
		/// <summary>
		/// Spreads the wraps over frames, one per frame, so each recycle sees the updated layout.
		/// </summary>
		IEnumerator WrapContentTimer(int times)
		{
			for(int i = 0; i < times; i++)
			{
				gridAndLoop.WrapContent();
				yield return new WaitForEndOfFrame();
			}
		}

		public void HandleInput(InputController.KeyType input)
		{
			switch (input)
			{
				case InputController.KeyType.Up:

					if (current_index >= col_num)
					{
						current_index -= col_num;
					}
					else
					{
						return;
					}
					
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
					
					ShowSelectedItem();
					break;

				case InputController.KeyType.Down:

					// Moves down only when an entry exists col_num steps ahead: index + col_num
					// must stay below max_item_num.
					if ((max_item_num - current_index) > col_num)
					{
						current_index += col_num;
					}
					else
					{
						return;
					}
					
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
					
					ShowSelectedItem();
					break;

				case InputController.KeyType.Left:
					
					ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
					
					// In a single column every index is in column 0, so Left always hands control
					// back to the menu.
					if (current_index % col_num == 0)
					{
						manualMenu.SetControl();
					}
					else
					{
						current_index--;
						ShowSelectedItem();
					}
					break;

				case InputController.KeyType.Right:

					// At the last entry the index stays put, but the selection is still refreshed
					// without a sound.
					if (current_index != (max_item_num - 1))
					{
						current_index++;
					}
					ShowSelectedItem();
					break;
				
				case InputController.KeyType.NextItem: 
					
					// Jumps one page when that many entries remain. With 20 entries, index 10
					// moves to 17, while index 14 does not move and no sound plays.
					if((max_item_num - current_index) > col_num * page_num)
					{
						current_index += col_num * page_num;
					}
					else
					{
						return;
					}
					
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
					
					ShowSelectedItemPerPage();
					break;
				
				case InputController.KeyType.PreItem:
					
					if (current_index >=  col_num * page_num)
					{
						current_index -=  col_num * page_num;
					}
					else
					{
						return;
					}
					
					ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
					
					ShowSelectedItemPerPage();
					break;
				
				case InputController.KeyType.EXIT:
					
					ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
					
					manualMenu.SetControl();
					break;
			}
		}
		
		void LateUpdate()
		{
			if(isInit)
			{
				// Puts the highlight at the centre of the selected row. For index 3 and grid y
				// 220, y = -330 + 220 - 55 = -165.
				float select_y = - current_index * item_size + grid.localPosition.y - item_size / 2;
				selected_sprite.transform.localPosition = new Vector3(-13, select_y, 0);
			}
		}

		public void Show()
		{
			gameObject.SetActive(true);
			transform.localPosition = Vector3.zero;
			if(!isInit)
				Init();
			else
				ReInit();

			if (progress_text == null) 
			{
				progress_text = transform.Find("Canvas/progress_text").GetComponent<TextMeshProUGUI>();
			}

			// The kill dictionary can hold names that are not in the list, so the count is capped:
			// 30 kills over 25 entries shows "25 / 25".
			int monster_num = monsterHadKilled_list.Count;
			if (monster_num > monster_list.Count) 
			{
			    monster_num = monster_list.Count;
			}
			progress_text.text = monster_num + " / " + monster_list.Count;
		}

		public void SetControl()
		{
			ShowSelectedItem();
		}
		
		public void Hide()
		{
			// Moves the panel far off-screen as well as deactivating it.
			transform.localPosition = far_pos;
			gameObject.SetActive(false);
		}
		
		void ItemBeSelected(int index)
		{
			current_index = index;
			
			// Finds the pooled cell that shows this index, then its y inside the view.
			int child_index = current_index % total_unit_num;
			
			float real_y = grid.GetChild(child_index).localPosition.y + grid.anchoredPosition.y;

			int num_row = current_index / col_num + 1;
			
			// Finds the first visible slot i (1..row_num) that the clicked row sits in and
			// rebuilds the window around it. With real_y -150, i is 2, so row 10 gives top_row 9
			// and last_row 15. If no slot matches, the window is kept.
			for(int i = 1; i <= row_num; i++)
			{
				if(real_y > top_y - item_size * i)
				{
					top_row = num_row - i + 1;
					last_row = num_row + row_num - i;
					break;
				}
			}

			ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());

			manualMenu.SetToOtherControl();
		}

		public void ReturnControl()
		{
			if(selected_sprite != null)
				selected_sprite.gameObject.SetActive(false);
		}

		void UpdateItem(GameObject item, int wrapIndex, int realIndex)
		{
			if(!isInit)
				return;

			// Cells wrapped past the end of the list keep their previous contents.
			if(realIndex < monster_list.Count)
			{
				string monster_name = monster_list[realIndex].monster_name;
				UIMonsteManualUnit unit = item.GetComponent<UIMonsteManualUnit>();
				unit.broadcast_obj = gameObject;

				if(monsterHadKilled_list.ContainsKey(monster_name))
				{
					unit.SetMonster(monster_list[realIndex], realIndex, monsterHadKilled_list[monster_name]);
				}
				else
				{
					unit.SetMonster(monster_list[realIndex], realIndex, 0);
				}
			}
		}
		
		void OnMouseScroll(Vector2 scrollDalta)
		{
			manualMenu.HideSelected();
			// A positive wheel delta pages up and a negative one pages down. A delta of zero moves
			// nothing but still plays the sound and refreshes the selection.
			if(scrollDalta.y  > 0)
			{
				if(current_index >= col_num * page_num)
				{
					current_index -= col_num * page_num;
				}
				else
				{
					return;
				}
			}
			else if(scrollDalta.y < 0)
			{
				if((max_item_num - current_index) > col_num * page_num)
				{
					current_index += col_num * page_num;
				}
				else
				{
					return;
				}
			}
			ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
			
			ShowSelectedItemPerPage();
		}
		
		public void OnScrollBarClick()
		{
			manualMenu.HideSelected();
			selected_sprite.gameObject.SetActive(true);
		}
	}
}
