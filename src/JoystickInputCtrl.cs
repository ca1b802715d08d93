/*
 * Runs a gamepad rebinding panel with action rows 0–14, followed by reset, save and back buttons
 * at 15, 16 and 17. Show copies the saved bindings from ddSystem.inputMapping into a working
 * key_mapping list, and edits change only that list until Save writes it back. Choosing an action
 * row starts a delayed listen. Update then captures the first pressed pad control: a menu-type
 * button or any other key cancels, and a key already held by another row opens sameKeyTips. The
 * flags isListenToChangeKey and isSameKeyInput decide whether Update, HandleInput and the mouse
 * handlers act.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InControl;

namespace Solvenex{
	public class JoystickInputCtrl : MonoBehaviour {
		/// <summary>
		/// Rows in index order: the first action_count entries carry KeyInfoUI and show bindings,
		/// and later rows are buttons highlighted through a child named "Image".
		/// </summary>
		public List<GameObject> menu_list;
		/// <summary>
		/// Highlighted row, and also the row that a captured key is written to.
		/// </summary>
		private int current_index = 0;
		private int menu_count = 0;
		private DDSystem ddSystem;
		/// <summary>
		/// Set only after DelayChange's frame wait; cleared by the delayed end coroutines, by Hide
		/// or by ChoiceEnd.
		/// </summary>
		private bool isListenToChangeKey = false;
		private GameObject tip_obj;
		/// <summary>
		/// Working copy of the bindings; the saved mapping changes only in Save.
		/// </summary>
		private List<BindingKey> key_mapping;

		private int action_count;
		/// <summary>
		/// Labels in menu_list order: fifteen actions, then reset, save and back. ChangeLanguage
		/// indexes this up to menu_count - 1, so menu_list can hold at most eighteen rows.
		/// </summary>
		private List<DictionaryOfGameLanguageAndString> menu_name_list;
		private DictionaryOfGameLanguageAndString tips_name;

		/// <summary>
		/// Last pad control captured by Update; CheckIsHadUse, EndChangeKey and ChoiceEnd read it.
		/// </summary>
		private InputControlType inputKey = InputControlType.None; 
		private Vector3 tar_pos = new Vector3(0, 0, 0);
		/// <summary>
		/// Hide parks the panel here, and Show moves it back to tar_pos.
		/// </summary>
		private Vector3 far_pos = new Vector3(-10000, -10000, 0);
		/// <summary>
		/// Other row that already held inputKey; it is cleared if the swap is confirmed.
		/// </summary>
		private int replace_index;
		private SameKeyTips sameKeyTips;
		/// <summary>
		/// True while the duplicate-key dialog owns input: Update stops capturing and HandleInput
		/// forwards everything to sameKeyTips.
		/// </summary>
		private bool isSameKeyInput = false;

		private void Start() {
			Init();
		}
		
		private void Init() {
			menu_count = menu_list.Count;
			// Rows 0–14 are bindings; HandleInput and MouseClick hard-code 15, 16 and 17 for the
			// buttons after them.
			action_count = 15;
			// Lookups are cached, so Show can repeat Init cheaply even before Start has run.
			if(ddSystem == null) {
				ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			}
			if(tip_obj == null) {
				tip_obj = transform.Find("tips").gameObject;
			}
			if(sameKeyTips == null) {
				sameKeyTips = transform.Find("sameKey_tips").GetComponent<SameKeyTips>();
			}
		}

		private bool isInitTextStr = false;
		private void InitTextStr() {
			if(isInitTextStr) {
				return;
			}
			isInitTextStr = true;
			if(menu_name_list == null) {
				// Order must match menu_list, since entry i labels row i.
				menu_name_list = new List<DictionaryOfGameLanguageAndString>();
				menu_name_list.Add(UITextCtrl.Instance.up_str);
				menu_name_list.Add(UITextCtrl.Instance.down_str);
				menu_name_list.Add(UITextCtrl.Instance.left_str);
				menu_name_list.Add(UITextCtrl.Instance.right_str);
				menu_name_list.Add(UITextCtrl.Instance.attack_str);
				menu_name_list.Add(UITextCtrl.Instance.special_atk_str);
				menu_name_list.Add(UITextCtrl.Instance.jump_str);
				menu_name_list.Add(UITextCtrl.Instance.use_skill_str);
				menu_name_list.Add(UITextCtrl.Instance.use_item_str);
				menu_name_list.Add(UITextCtrl.Instance.discard_item_str);
				menu_name_list.Add(UITextCtrl.Instance.next_itemOrPage_str);
				menu_name_list.Add(UITextCtrl.Instance.prev_itemOrPage_str);
				menu_name_list.Add(UITextCtrl.Instance.interaction_str);
				menu_name_list.Add(UITextCtrl.Instance.view_status_str);
				menu_name_list.Add(UITextCtrl.Instance.show_dialog_str);
				menu_name_list.Add(UITextCtrl.Instance.reset_default_str);
				menu_name_list.Add(UITextCtrl.Instance.save_str);
				menu_name_list.Add(UITextCtrl.Instance.back_str);
			}
			if(tips_name == null) {
				tips_name = UITextCtrl.Instance.replace_key_str;
			}
			sameKeyTips.tips_string = UITextCtrl.Instance.same_key_str[GameSettingMgr.singleton.language];
			sameKeyTips.no_string = UITextCtrl.Instance.no_str[GameSettingMgr.singleton.language];
			sameKeyTips.yes_string = UITextCtrl.Instance.yes_str[GameSettingMgr.singleton.language];
		}

		private void Update() {
			if(isListenToChangeKey) {
				if(!isSameKeyInput) {
					bool isExit = false;
					// Scans only controls that have a sprite, so any captured key can be drawn;
					// the first one pressed this frame wins and ends the scan.
					foreach (InputControlType key in ddSystem.inputMapping.joystickSprite_mapping.Keys) {
						// With no device connected nothing is captured, but the keyboard check
						// below still runs.
						if(InputManager.Devices.Count == 0) {
							break;
						}
						InputControl inputControl = InputManager.Devices[0].GetControl(key);
						if(inputControl != null) {
							if(inputControl.WasPressed) {
								inputKey = key;
								// Menu-type buttons cancel the rebind instead of being bound, and
								// the old binding stays.
								if(inputKey == InputControlType.Start || inputKey == InputControlType.Menu 
								 || inputKey == InputControlType.Options || inputKey == InputControlType.Select
								 || inputKey == InputControlType.Back || inputKey == InputControlType.Share
								 || inputKey == InputControlType.View) {
									tip_obj.SetActive(false);
									// The flag clears two frames later, so HandleInput and the
									// mouse handlers keep ignoring input while this press is still
									// current.
									StartCoroutine(DelayEndChangeKey());
								} else {
									CheckIsHadUse();
								}
								isExit = true;
								break;
							}
						}
					}
					if(!isExit) {
						// A keyboard or mouse press with no pad press cancels at end of frame and
						// leaves the binding unchanged.
						if(Input.anyKeyDown) {
							StartCoroutine(DelayHideTips());
						}
					}
				}
			}
		}

		IEnumerator DelayHideTips() {
			yield return new WaitForEndOfFrame();
			isSameKeyInput = false;
			isListenToChangeKey = false;
			tip_obj.SetActive(false);
		}

		private void CheckIsHadUse() {
			// Checks only the first binding slot of the other action rows; a match on any row i
			// other than current_index opens the duplicate dialog instead of binding.
			for(int i = 0; i < action_count; i++) {
				if(key_mapping[i].bindings[0] == (int)inputKey && i != current_index) {
					replace_index = i;
					// isSameKeyInput turns on only at end of frame, so the press just captured is
					// not also forwarded to sameKeyTips.
					StartCoroutine(DelaySameKeyInput());
					sameKeyTips.Show(true);
					return;
				}
			}
			// No conflict, so bind directly. inputKey came from this dictionary's keys, so the
			// lookup finds an entry.
			EndChangeKey(ddSystem.inputMapping.joystickSprite_mapping[inputKey]);
		}

		IEnumerator DelaySameKeyInput() {
			yield return new WaitForEndOfFrame();
			isSameKeyInput = true;
		}

		/// <summary>
		/// Closes the duplicate dialog, and listening ends at once. On confirm the key moves: the
		/// current row gets inputKey, and the replace_index row becomes InputControlType.None with
		/// no icon. On refusal both rows keep their bindings.
		/// </summary>
		private void ChoiceEnd(bool isConfirm) {
			isListenToChangeKey = false;
			isSameKeyInput = false;
			tip_obj.SetActive(false);
			if(isConfirm) {
				key_mapping[current_index] = new BindingKey(new int[]{ (int)inputKey });
				key_mapping[replace_index] = new BindingKey(new int[]{ (int)InputControlType.None });
				menu_list[current_index].GetComponent<KeyInfoUI>().SetInfo(ddSystem.inputMapping.joystickSprite_mapping[inputKey]);
				menu_list[replace_index].GetComponent<KeyInfoUI>().SetInfo((Sprite)null);
			}
		}

		public void HandleInput(InputController.KeyType input) {
			// While listening, navigation and buttons are ignored, and input reaches the duplicate
			// dialog only once it is open.
			if(!isListenToChangeKey) {
				switch (input) {
					case InputController.KeyType.Up:
						ShowSelected(false);
						// Up from 0 goes to 7 and from reset (15) to 7, and the last row goes to
						// 14. Any other row moves one up, so 8 goes to 7.
						if(current_index == 0) {
							current_index += 7;
						} else if(current_index == 15) {
							current_index = 7;
						} else if(current_index == menu_count - 1) {
							current_index = 14;
						} else {   
							current_index--;
						}
						ShowSelected(true);
						ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
						break;
					case InputController.KeyType.Down:
						ShowSelected(false);
						// 7 drops to reset (15) and 14 to the last row. The modulo wraps the last
						// row to 0, e.g. with eighteen rows 17 becomes 18 % 18 = 0.
						if(current_index == 7) {
							current_index = 15;
						} else if(current_index == 14) {
						    current_index = menu_count - 1;
						} else {
							current_index = (current_index + 1) % menu_count;
						}
						ShowSelected(true);
						ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
						break;
					case InputController.KeyType.Left:
						ShowSelected(false);
						// Action rows swap columns: 0–6 add 8 (3 becomes 11), 8–14 subtract 8 (10
						// becomes 2), and 7 goes to 14. Among the buttons, 15 wraps to the last
						// row and the others step left.
						if(current_index < action_count) {
							if(current_index < 7) {
								current_index = current_index + 8;
							} else if(current_index == 7) {
								current_index = 14;
							} else {
								current_index = current_index - 8;
							}
						} else if(current_index == 15){
							current_index = menu_count - 1;
						} else {   
							current_index--;
						}
						ShowSelected(true);
						ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
						break;
					case InputController.KeyType.Right:
						ShowSelected(false);
						// Same column swap as Left; among the buttons, the last row wraps to 15
						// and the others step right.
						if(current_index < action_count) {
							if(current_index < 7) {
								current_index = current_index + 8;
							} else if(current_index == 7) {
								current_index = 14;
							} else {
								current_index = current_index - 8;
							}
						} else if(current_index == menu_count - 1) {
							current_index = 15;
						} else {   
							current_index++;
						}
						
						ShowSelected(true);
						ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
						break;
					case InputController.KeyType.PickUp:
						// Same branches as MouseClick: bind an action row, or reset, save or close
						// by button index.
						if(current_index < action_count) {
							ChangeKey();
						} else if(current_index == 15) {
							ResetToDeafult();
						} else if(current_index == 16) {
							Save();
						} else if(current_index == 17) {
							ReturnContrlToParent();
							Hide();
						}
						ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
						break;
					case InputController.KeyType.EXIT:
						ReturnContrlToParent();
						Hide();
						ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
						break;
				}
			} else {
				if(isSameKeyInput) {
					sameKeyTips.HandleInput(input);
				}
			}
		}

		private void ResetToDeafult() {
			// Defaults go only into the working list; nothing is stored until Save.
			for(int i = 0; i < action_count; i++) {
				BindingKey bindingKey = new BindingKey(ddSystem.inputMapping.default_key_mapping[i]);
				key_mapping[i] = bindingKey;
			}
			for(int i = 0; i < action_count; i++) {
				// Icons come from the new working bindings, not from the saved ones.
				Sprite sprite = ddSystem.inputMapping.GetJoystickInfo(key_mapping[i]);
				menu_list[i].GetComponent<KeyInfoUI>().SetInfo(sprite);
			}
		}

		private void ReturnContrlToParent() {
			// Hands input back to the parent SettingUI.
			transform.parent.GetComponent<SettingUI>().isOtherCtrl = false;
		}

		private void Save() {
			ddSystem.inputMapping.SaveKeyMapping(key_mapping);
			ReturnContrlToParent();
			Hide();
		}

		private void ChangeKey() {
			// Without a pad there is nothing to capture, so the prompt does not open.
			if(InputManager.Devices.Count > 0) {
				StartCoroutine(DelayChange());
				tip_obj.SetActive(true);
			}
		}

		/// <summary>
		/// Waits five end-of-frames before listening, so the press that chose the row is not
		/// captured as the new key.
		/// </summary>
		IEnumerator DelayChange() {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			isListenToChangeKey = true;
		}

		private void EndChangeKey(Sprite sprite) {
			// A d-pad key chosen for any action clears bindings[1] on the matching direction
			// action (0-3), when that entry carries a second binding slot.
			if(inputKey == InputControlType.DPadUp || inputKey == InputControlType.DPadDown || inputKey == InputControlType.DPadLeft || inputKey == InputControlType.DPadRight) {
				if(inputKey == InputControlType.DPadUp && key_mapping[0].bindings.Count() > 1) {
					key_mapping[0].bindings[1] = 0;
				}
				if(inputKey == InputControlType.DPadDown && key_mapping[1].bindings.Count() > 1) {
					key_mapping[1].bindings[1] = 0;
				}
				if(inputKey == InputControlType.DPadLeft && key_mapping[2].bindings.Count() > 1) {
					key_mapping[2].bindings[1] = 0;
				}
				if(inputKey == InputControlType.DPadRight && key_mapping[3].bindings.Count() > 1) {
					key_mapping[3].bindings[1] = 0;
				}
				// The row keeps only the new key, and any second slot it had is dropped; the else
				// branch does the same for other keys.
				key_mapping[current_index] = new BindingKey(new int[]{ (int)inputKey });
				tip_obj.SetActive(false);
				menu_list[current_index].GetComponent<KeyInfoUI>().SetInfo(sprite);
				StartCoroutine(DelayEndChangeKey());
			} else {
				key_mapping[current_index] = new BindingKey(new int[]{ (int)inputKey });
				tip_obj.SetActive(false);
				menu_list[current_index].GetComponent<KeyInfoUI>().SetInfo(sprite);
				StartCoroutine(DelayEndChangeKey());
			}
		}
		IEnumerator DelayEndChangeKey() {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			isListenToChangeKey = false;
		}

		/// <summary>
		/// Action rows use KeyInfoUI's pulsing label, and button rows toggle their "Image" child.
		/// </summary>
		private void ShowSelected(bool isShow) {
			if(isShow) {
				if(current_index < action_count) {
					menu_list[current_index].GetComponent<KeyInfoUI>().BeSelected();
				} else {
					menu_list[current_index].transform.Find("Image").gameObject.SetActive(true);
				}
			} else {
				if(current_index < action_count) {
					menu_list[current_index].GetComponent<KeyInfoUI>().HideSelected();
				} else {
					menu_list[current_index].transform.Find("Image").gameObject.SetActive(false);
				}
			}
		}

		public void Show() {
			Init();
			InitTextStr();
			// The list is refilled on every Show, so edits closed without Save are discarded.
			if(key_mapping == null) {
				key_mapping = new List<BindingKey>();
			} else {
				key_mapping.Clear();
			}
			for(int i = 0; i < ddSystem.inputMapping.key_mapping.Count; i++) {
				BindingKey bindingKey = new BindingKey(ddSystem.inputMapping.key_mapping[i]);
				key_mapping.Add(bindingKey);
			}
			for(int i = 0; i < action_count; i++) {
				// Icons come from the saved mapping by action index, which the working list has
				// just copied.
				Sprite sprite = ddSystem.inputMapping.GetJoystickInfo((InputController.KeyType)i);
				menu_list[i].GetComponent<KeyInfoUI>().SetInfo(sprite);
			}
			ChangeLanguage();
			// Clears the highlight left at the previous index before the last row is selected.
			ShowSelected(false);
			current_index = menu_count - 1;
			ShowSelected(true);
			transform.localPosition = tar_pos;
			gameObject.SetActive(true);
		}

		public void Hide() {
			if(tip_obj != null) {
				tip_obj.SetActive(false);
			}
			if(sameKeyTips != null) {
				sameKeyTips.Hide();
			}
			transform.localPosition = far_pos;
			// Clearing both flags keeps a reopened panel from starting in capture or dialog mode.
			isListenToChangeKey = false;
			isSameKeyInput = false;
			gameObject.SetActive(false);
		}

		private void ChangeLanguage() {
			int i = 0;
			for(i = 0; i < action_count; i++) {
				// Action labels turn literal backslash-n pairs into line breaks, while button
				// labels below are used as stored.
				menu_list[i].transform.Find("action_name").GetComponent<TMPro.TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language].Replace("\\n", "\n");
				menu_list[i].GetComponent<KeyInfoUI>().HideSelected();
			}
			for(; i < menu_count; i++) {
				menu_list[i].transform.Find("action_name").GetComponent<TMPro.TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
				menu_list[i].transform.Find("Image").gameObject.SetActive(false);
			}
			tip_obj.transform.Find("tips_str").GetComponent<TMPro.TextMeshProUGUI>().text = tips_name[GameSettingMgr.singleton.language];
		}

		public void MouseOver(int index) {
			// Hover and click are ignored while listening, including while the duplicate dialog is
			// open.
			if(isListenToChangeKey) {
				return;
			}
			ShowSelected(false);
			current_index = index;
			ShowSelected(true);
			ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
		}

		public void MouseClick() {
			if(isListenToChangeKey) {
				return;
			}
			if(current_index < action_count) {
				ChangeKey();
			} else if(current_index == 15) {
				ResetToDeafult();
			} else if(current_index == 16) {
				Save();
			} else if(current_index == 17) {
				ReturnContrlToParent();
				Hide();
			}
			ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
		}
	}
}
