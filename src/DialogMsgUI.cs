/*
 * Drives a radial quick-chat menu of eight phrases. Awake loads the phrases from a saved JSON list
 * or the localized defaults and writes them onto the DialogMsgUnit entries. ShowDialogUI starts a
 * 0.3 second delay, after which Show places the menu and highlights entry 0. Number keys, mouse
 * hover or a direction read from owner.DialogInputDirValue change current_index, and ShowSelected
 * repaints the highlight. SelectedEnd hides the menu and, for the local owner while not talking
 * and not ignoring input, sends the chosen phrase to all clients by Photon RPC.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using MiniJSON;

namespace Solvenex
{
	public class DialogMsgUI : MonoBehaviour {
		public List<DialogMsgUnit> dialog_list;

		/// <summary>
		/// Slot index shared by dialog_list, dialog_str_list and default_list. Choosing 0 closes
		/// the menu without sending anything.
		/// </summary>
		int current_index = 0;
		// 对话信息
		List<string> dialog_str_list;
		// 初始化时用的
		List<string> default_list;

        [System.NonSerialized]
        public Hero owner;

		/// <summary>
		/// Showing moves the menu to tar_pos, and hiding moves it to far_pos and also deactivates
		/// it.
		/// </summary>
		Vector3 tar_pos = Vector3.zero;
		Vector3 far_pos = new Vector3(10000, 10000, 0);
		DDSystem ddSystem = null;

		public List<KeySpriteUI> key_list;

		float waitToShowTimer = 0;
		bool isWaitToShow;
		/// <summary>
		/// Time of the last accepted direction input, in realtimeSinceStartup seconds, used to drop
		/// direction events that arrive within 0.15 s of it.
		/// </summary>
		float lastDirInputTimer = 0;

		bool isHadShow;
		bool isCanInput;

		void Awake() {
			Init();
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
		}
		
		// 读取配置
		void Init() {
			GetDialogList();
			// Only as many units as there are phrases get text; any extra units keep the text they
			// already had.
			for (int i = 0; i < dialog_list.Count; ++i) {
				if (i < dialog_str_list.Count) {
					dialog_list[i].SetTips(dialog_str_list[i]);
				}
			}
			default_list = GetDefaultDialog();
		}
		
		/// <summary>
		/// With isKeyBoard true, each hint except the last shows the key bound to the enum value i
		/// steps after Dialog_1, drawn upright. With false, each of those hints shows the
		/// DialogRight joystick binding rotated by -45 + 45*i degrees, so hints 0, 1 and 2 sit at
		/// -45, 0 and 45. In both cases the last hint shows the Dialog_show binding.
		/// </summary>
		void UpdateTipsKey(bool isKeyBoard) {
			if(isKeyBoard){
				for (int i = 0; i < key_list.Count; ++i) {
					if (i == key_list.Count - 1) {
						key_list[i].SetInfo(ddSystem.inputMapping.GetKeyInfo(InputController.KeyType.Dialog_show));
					}
					else {
						InputController.KeyType k1 = (InputController.KeyType)(InputController.KeyType.Dialog_1 + i);
						key_list[i].SetInfo(ddSystem.inputMapping.GetKeyInfo(k1));
						
						Quaternion quat = Quaternion.Euler (new Vector3(0,0,0));
						key_list[i].transform.localRotation = quat;
					}
				}
			}else{
				for (int i = 0; i < key_list.Count; ++i) {
					if (i == key_list.Count - 1) {
						key_list[i].SetInfo(ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.Dialog_show));
					}
					else {
						key_list[i].SetInfo(ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.DialogRight));
						
						Quaternion quat = Quaternion.Euler(new Vector3(0, 0, -45 + (i * 45)));
						key_list[i].transform.localRotation = quat;
					}
				}
			}
		}
		
		void GetDialogList() {
			// 需要从Session中查找之前的记录
			bool isSave = GameDataPersistance.IsHadSaveDialog();
			// A saved record is read as a JSON object with a "DialogList" array. If that value
			// isn't a list, the localized defaults are used instead.
			if (isSave) {
				string save_str = GameDataPersistance.GetDialogList();
				var dict = Json.Deserialize(save_str) as Dictionary<string, object>;
				List<object> list = dict["DialogList"] as List<object>;
				if (list != null) {
					// Each JSON element becomes text through ToString, so numbers or other values
					// still yield a phrase.
					dialog_str_list = list.ConvertAll<string>(x => x.ToString());
				}
				else {
					dialog_str_list = GetDefaultDialog();
				}
			}
			else {
				dialog_str_list = GetDefaultDialog();
			}
		}
        /// <summary>
        /// Builds the eight default phrases in the current language, in slot order 0 to 7.
        /// SelectedEnd compares against this list to set isReplace.
        /// </summary>
        List<string> GetDefaultDialog() {
            List<string> list = new List<string>();
            list.Add(UITextCtrl.Instance.dialog_0_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_1_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_2_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_3_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_4_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_5_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_6_str[GameSettingMgr.singleton.language]);
            list.Add(UITextCtrl.Instance.dialog_7_str[GameSettingMgr.singleton.language]);

            return list;
        }
        #region 控制
        public void HandleInputKeyUp(InputController.KeyType input) {
            if (!isCanInput) return;
            switch (input) {
                case InputController.KeyType.DialogUp:
                case InputController.KeyType.DialogDown:
                case InputController.KeyType.DialogLeft:
                case InputController.KeyType.DialogRight:  
                    // A direction key-up commits the highlighted entry only once the stick is back
                    // at rest. Releasing the stick therefore sends whatever the last direction
                    // pointed at.
                    if (owner.DialogInputDirValue.IsZero) {
                        SelectedEnd();
                    }
                    break;
            }
        }
        // 只显示界面
        public void ShowDialogUI() {
            gameObject.SetActive(true);
            // Only the first request starts the delay; later calls while pending or shown just
            // keep the object active. Input is enabled at once, before Show runs.
            if (!isHadShow && !isWaitToShow) {
                isWaitToShow = true;
                waitToShowTimer = 0f;
                isCanInput = true;
            }
        }
		// input
		public void HandleInput(InputController.KeyType input) {
			if (!isCanInput)	return;
			
			switch (input) {
				// Number keys pick a slot directly and commit it. SelectedEnd hides the menu, and
				// then the hints switch back to keyboard form.
				case InputController.KeyType.Dialog_1: 
					current_index = 1;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_2: 
					current_index = 2;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_3: 
					current_index = 3;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_4: 
					current_index = 4;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_5: 
					current_index = 5;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_6: 
					current_index = 6;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_7: 
					current_index = 7;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.Dialog_0: 
					current_index = 0;
					SelectedEnd();
				    UpdateTipsKey(true);
					break;
				case InputController.KeyType.DialogUp: 
				case InputController.KeyType.DialogDown: 
				case InputController.KeyType.DialogLeft: 
				case InputController.KeyType.DialogRight:  
					// Direction events within 0.15 s of the last accepted one are ignored, which
					// throttles continuous stick input.
					if(Time.realtimeSinceStartup - lastDirInputTimer < 0.15f){
						return;
					}
					lastDirInputTimer = Time.realtimeSinceStartup;
				    UpdateTipsKey(false);

                    CalShowSelected();
                    ShowSelected();

					break;
				case InputController.KeyType.Dialog_show: 
				case InputController.KeyType.EXIT: 
					// 如果界面开启，则关闭
					if (owner != null && owner.isShowDialogListUI) {
						Hide();
					}
					break;
				default:
					break;
			}
		}

		// 显示
		void Update() {
			if (isWaitToShow) {
				waitToShowTimer += Time.deltaTime;
				// After more than 0.3 s of waiting, Show runs once; it clears isWaitToShow, so it
				// does not repeat.
				if (waitToShowTimer > 0.3f) {
					Show();
				}
			}
		}
		
        public bool IsInput {
            get {
                return isCanInput;
            }
        }

		// 显示
		void Show() {
            if (owner != null) {
                owner.isShowDialogListUI = true;
            }
			isHadShow = true;
            // Every opening starts on entry 0, which SelectedEnd treats as sending nothing.
            current_index = 0; 
            gameObject.SetActive(true);
			transform.localPosition = tar_pos;

			isWaitToShow = false;
			// Resetting the throttle clock means any direction input within 0.15 s of opening is
			// ignored.
			lastDirInputTimer = Time.realtimeSinceStartup;

            ShowSelected();

		}
		
		// 隐藏
		public void Hide() {
			// Clearing all three flags lets the next ShowDialogUI start a fresh delay.
			isHadShow = false;
			isCanInput = false;

            isWaitToShow = false;

            transform.localPosition = far_pos;
            gameObject.SetActive(false);
            if (owner != null) {
                owner.isShowDialogListUI = false;
            }
        }

        void CalShowSelected() {
            if (owner == null) return;
            Vector3 dir = Vector3.zero;
            // Each axis takes the stronger of its two opposing components, with a sign. Left 0.2
            // and right 0.7 give x = 0.7; up 0 and down 0.9 give y = -0.9.
            dir.x = owner.DialogInputDirValue.left > owner.DialogInputDirValue.right ? -owner.DialogInputDirValue.left : owner.DialogInputDirValue.right;
            dir.y = owner.DialogInputDirValue.up > owner.DialogInputDirValue.down ? owner.DialogInputDirValue.up : -owner.DialogInputDirValue.down;
            
            // Pure axis cases: up selects 4, right 2 and left 6. Down, or no input at all, falls
            // through to 1.
            if (dir.x == 0) {
                if (dir.y > 0) {
                    current_index = 4;
                }
                else {
                    current_index = 1;
                }
            }
            else if (dir.y == 0) {
                if (dir.x > 0) {
                    current_index = 2;
                }
                else {
                    current_index = 6;
                }
            }
            else {
                // Diagonals are sorted by the stick angle in radians. For example, x = y gives
                // PI/4, which lies between 0.125*PI and 0.375*PI and selects 3. An angle exactly
                // on a boundary matches no branch and leaves current_index unchanged.
                float angle = Mathf.Atan2(dir.y, dir.x);
                // 67.5 ~ 112.5
                if (angle > Mathf.PI * 0.375f && angle < Mathf.PI * 0.625f) {
                    current_index = 4;
                }
                // 22.5 ~ 67.5
                else if (angle > Mathf.PI * 0.125f && angle < Mathf.PI * 0.375f) {
                    current_index = 3;
                }
                // -22.5 ~ 22.5
                else if (angle > Mathf.PI * -0.125f && angle < Mathf.PI * 0.125f) {
                    current_index = 2;
                }
                // -67.5 ~ -22.5
                else if (angle > Mathf.PI * -0.375f && angle < Mathf.PI * -0.125f) {
                    current_index = 1;
                }
                // -112.5 ~ -67.5
                else if (angle > Mathf.PI * -0.625f && angle < Mathf.PI * -0.375f) {
                    // -60˚上面的用1
                    if (angle > Mathf.PI * -0.33333) {
                        current_index = 1;
                    }
                    else {
                        current_index = 7;
                    }
                }
                // -157.5 ~ -112.5
                else if (angle > Mathf.PI * -0.875 && angle < Mathf.PI * -0.625) {
                    current_index = 7;
                }
                // 112.5 ~ 157.5
                else if (angle > Mathf.PI * 0.625 && angle < Mathf.PI * 0.875) {
                    current_index = 5;
                }
                // angle < -157.5  || > 157.5 
                else if (angle > Mathf.PI * 0.875 || angle < Mathf.PI * -0.875) {
                    current_index = 6;
                }
            }
        }
        // 选择显示
        void ShowSelected() {
            // Highlights only the entry at current_index and clears all others. An index outside
            // the list leaves every entry unhighlighted.
            for (int i = 0; i < dialog_list.Count; ++i) {
                if (i == current_index) {
                    dialog_list[i].BeSelected();
                }
                else {
                    dialog_list[i].HideSelected();
                }
            }
        }
        // 选择结束
        public void SelectedEnd() {
			// The menu closes before any check, so a blocked or zero selection still hides it.
			Hide();

            if (!owner.IsOwner)   return;
            if (owner.m_isTalking) return;
            if (ddSystem.inputCtrl.inputLayer == InputController.InputLayer.IGNORE) {
                return;
            }
            if (current_index > 0) {
                bool isReplace = false;
                // isReplace is true when the chosen phrase still equals the localized default,
                // ignoring surrounding whitespace. It is sent with the text and the slot index.
                if (default_list[current_index].Trim().Equals(dialog_str_list[current_index].Trim())) {
                    isReplace = true;
                }
                // PhotonTargets.All delivers the RPC to every client, including this one, through
                // the owner's PhotonView.
                if (current_index < dialog_str_list.Count)
                    owner.photonView.RPC("RpcSendDialog", PhotonTargets.All, dialog_str_list[current_index], isReplace, current_index);
            }
        }
        #endregion

        #region 鼠标
        // OnMouseOver
        public void OnMouseOver(int index) {
            if (!isCanInput) return;

            // Hover only moves the highlight; a click commits through SelectedEnd, the same as a
            // number key.
            current_index = index;
            ShowSelected();
        }
        // OnMouseClick
        public void OnMouseClick(int index) {
            if (!isCanInput) return;

            current_index = index;
            SelectedEnd();
        }
        #endregion
    }
	
} // Solvenex
