/*
 * Drives a mode-selection panel that the player works with keys or the mouse. Show moves it on
 * screen, relabels it and highlights entry 0; HandleInput and the mouse handlers move cur_index,
 * and ConfirmMenu acts on it. Entries 0 and 1 hide this panel and starGameUI, set PVE or
 * PVP_Butcher, and after 0.2 seconds mark the game as local multiplayer and open localCoopUI for
 * MaxPlayerNum players. Entry 2 and the exit key hide the panel, which reopens starGameUI's menu.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Solvenex
{
    public class GameModeUI : MonoBehaviour
    {
        /// <summary>
        /// Resolved in Start from the "system" object; every key branch in HandleInput plays a
        /// sound through it, so HandleInput needs Start to have run.
        /// </summary>
        private DDSystem ddSystem;

        /// <summary>
        /// Gates only OnMouseClick and OnMouseOver; HandleInput ignores it. ConfirmMenu clears it
        /// and Show sets it again.
        /// </summary>
        private bool isCanInput = true;

        /// <summary>
        /// Each entry is a highlight object that ShowSelected turns on or off; its parent holds the
        /// TextMeshProUGUI label that ChangeLanguage writes.
        /// </summary>
        public List<GameObject> menuList;
        private int cur_index;
        /// <summary>
        /// Stays 0 until Show runs, and the Down branch divides by it, so Show must come before key
        /// input.
        /// </summary>
        private int menu_count;

        /// <summary>
        /// Hiding moves the panel off screen instead of deactivating it, so StartCoroutine still
        /// works right after Hide in StartLocalCoop and StartPartyMode.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);
        private Vector3 tar_pos = new Vector3(0, 0, 0);

        // Start is called before the first frame update
        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Down:

                    // Wraps forward: with 3 entries, index 2 becomes (2 + 1) % 3 = 0.
                    cur_index = (cur_index + 1) % menu_count;
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected();
                    break;

                case InputController.KeyType.Up:

                    // Index 0 is handled apart because C# keeps the sign of the dividend: (0 - 1)
                    // % 3 is -1, not 2.
                    if (cur_index == 0)
                    {
                        cur_index = menu_count - 1;
                    }
                    else
                    {
                        // Here cur_index is at least 1, so this is just cur_index - 1; the modulo
                        // never changes it.
                        cur_index = (cur_index - 1) % menu_count;
                    }

                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected();
                    break;

                case InputController.KeyType.PickUp:

                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    ConfirmMenu();
                    break;

                case InputController.KeyType.EXIT:

                    ddSystem.audioMgr.playSoundEffect(AudioCategory.back_button.ToString(), false, false, true);
                    Exit();
                    break;
            }
        }

        public void Show()
        {
            // Re-enables the mouse handlers that an earlier ConfirmMenu turned off.
            isCanInput = true;
            transform.localPosition = tar_pos;
            ChangeLanguage();
            // Must be set before ShowSelected, whose loop runs up to menu_count.
            menu_count = menuList.Count;
            cur_index = 0;
            ShowSelected();
        }

        public void Hide()
        {
            transform.localPosition = far_pos;
            // Always reopens starGameUI's menu, even on the mode-start paths, which close
            // starGameUI again on the very next call.
            UIMgr.Instance.starGameUI.ShowMenu();
        }

        private void ChangeLanguage()
        {
            // Only the first two entries get localized text, looked up by the current language.
            menuList[0].transform.parent.GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.adventure_mode_str[GameSettingMgr.singleton.language];

            menuList[1].transform.parent.GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.party_mode_str[GameSettingMgr.singleton.language];
        }

        public void ShowSelected()
        {
            // Leaves exactly one entry active, the one at cur_index.
            for (int i = 0; i < menu_count; i++)
            {
                if (i == cur_index)
                {
                    menuList[i].SetActive(true);
                }
                else
                {
                    menuList[i].SetActive(false);
                }
            }
        }

        public void ConfirmMenu()
        {
            Debug.LogWarning("ConfirmMenu");
            // From here mouse hover and click do nothing until the next Show; keys still reach
            // HandleInput.
            isCanInput = false;
            // Index 2 counts as exit; any other index matches no case and only leaves isCanInput
            // cleared.
            switch (cur_index)
            {
                case 0:
                    StartLocalCoop();
                    break;

                case 1:
                    StartPartyMode();
                    break;

                case 2:
                    Exit();
                    break;
            }
        }

        private void StartLocalCoop()
        {
            // Order matters: Hide reopens starGameUI's menu, then starGameUI.Hide closes it again.
            Hide();
            UIMgr.Instance.starGameUI.Hide();
            GameSettingMgr.singleton.gameMode = GameMode.PVE;
            StartCoroutine(ShowLocalCoopUI(GameSettingMgr.singleton.MaxPlayerNum));
        }

        private void StartPartyMode()
        {
            Hide();
            UIMgr.Instance.starGameUI.Hide();
            GameSettingMgr.singleton.gameMode = GameMode.PVP_Butcher;
            // Party mode shares the local co-op path and differs only in the gameMode it sets.
            StartCoroutine(ShowLocalCoopUI(GameSettingMgr.singleton.MaxPlayerNum));
        }

        private IEnumerator ShowLocalCoopUI(int player_num)
        {
            // gameType and localCoopUI are set only once the 0.2 second wait is over.
            yield return new WaitForSeconds(0.2f);
            GameSettingMgr.singleton.gameType = GameType.LocalMutilPlayer;
            UIMgr.Instance.localCoopUI.Show(player_num);
        }

        private void Exit()
        {
            Hide();
        }

        public void OnMouseClick(int index)
        {
            if (!isCanInput)
                return;
            // Selects and confirms in one step, without the click sound that the PickUp key plays.
            cur_index = index;
            ShowSelected();
            ConfirmMenu();
        }

        public void OnMouseOver(int index)
        {
            if (!isCanInput)
                return;
            // Hover only moves the highlight; it plays no sound.
            cur_index = index;
            ShowSelected();
        }
    }
}
