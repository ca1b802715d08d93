/*
 * Presents one player's genius trees from a RecordMgr and lets them move a highlight over slots
 * 0–30 plus an exit item 31, level up the highlighted genius, and finish by sacrificing, which
 * recovers souls and in the end restarts the game at the start stage. Show runs Init and then
 * LoadGenius, which rebuilds the UI grids from the genius data hierarchy; keyboard, mouse and
 * network input all end up changing item_index through ShowSelected. In local play players take
 * turns on one screen, with player_index advancing after each sacrifice. Online, each client shows
 * its own record and mirrors the others through RPC messages naming GeniusLevelUpNetCallback or
 * SacrificeNetCallback. sacrificePlayerList, the Photon leave event and a countdown decide when
 * everyone is done, and RestartGame acts at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    /// <summary>
    /// The code indexes menu_list directly up to 31, so it needs at least 32 entries: slots 0–30
    /// carry a GeniusUnitUI and 31 is the exit item. readyPlayerList needs at least four children.
    /// </summary>
    public class GeniusUI : MonoBehaviour
    {
        private DDSystem ddSystem;
        public Transform genius_root;

        /// <summary>
        /// The highlighted item. PickUp levels up the genius when this is below 31 and sacrifices
        /// when it is 31.
        /// </summary>
        private int item_index;
        /// <summary>
        /// In local play this is the current player's turn, used as an index into
        /// controllType_list, recordMgr_list and player_sprite_list. Online it is the local
        /// player's position in PhotonNetwork.playerList, which picks that player's ready row.
        /// </summary>
        private int player_index;

        /// <summary>
        /// Photon IDs of players who have finished sacrificing. The game restarts once this count
        /// reaches the room's player count.
        /// </summary>
        private List<int> sacrificePlayerList;

        /// <summary>
        /// Controller type for each local player, indexed by player_index and set in Init.
        /// </summary>
        private List<ControllerType> controllType_list;
        private TextMeshProUGUI soul_text;
        private TextMeshProUGUI level_text;
        private Image player_image;
        private TextMeshProUGUI genius_name_text;
        private TextMeshProUGUI genius_intro_text;
        private TextMeshProUGUI genius_price_text;
        private TextMeshProUGUI genius_soul_text;
        private TextMeshProUGUI count_down_text;
        private Transform readyPlayerList;
        public List<Sprite> player_sprite_list;
        public List<GameObject> menu_list;
        private RecordMgr recordMgr;
        /// <summary>
        /// True only when every tree under the genius data root was active at the last traversal.
        /// When true, keyboard navigation can reach the extra slots 27–30.
        /// </summary>
        private bool isUnlockTree4;

        public EvilTalk evilTalk;
        /// <summary>
        /// This client's record ID. RPC messages carry it so receivers can find the matching
        /// RecordMgr and skip their own echoes.
        /// </summary>
        private string ownerUniqueID;
        Vector3 far_pos = new Vector3(-10000, -10000, 0);
        Vector3 tar_pos = Vector3.zero;
        const string obj_path = "UI_Root/GeniusUI";
        public List<KeyTipsUI> key_tips_ui_list;
        public GameObject ready_tips_obj;
        bool isLocalGame = true;
        /// <summary>
        /// Cleared by RecoverSoulAnim and set again 0.5 s after LoadGenius. While it is false, key
        /// and mouse input are dropped and a finished countdown does not sacrifice.
        /// </summary>
        bool isCanInput = true;

        /// <summary>
        /// Set on the first RestartGame so that later triggers return at once.
        /// </summary>
        bool isRestartGame;
        /// <summary>
        /// Handle to the running countdown, kept so it can be stopped on sacrifice or when a new
        /// screen loads.
        /// </summary>
        IEnumerator countDownIEnum;
        /// <summary>
        /// Every running countdown lowers this once per second. The wait countdown after a
        /// sacrifice therefore starts from the time left: after 25 s on the screen it starts at 35.
        /// </summary>
        int count_time = 60;
        int loadGeniusOverNum;

        /// <summary>
        /// Caches the system component and child widgets by fixed hierarchy paths. A renamed or
        /// absent child makes its line throw here when the screen loads.
        /// </summary>
        private void Awake()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            genius_root = transform.Find("genius_list");

            if (soul_text == null)
                soul_text = transform.Find("soul_text/soul").GetComponent<TextMeshProUGUI>();
            if (level_text == null)
                level_text = transform.Find("level_text/level").GetComponent<TextMeshProUGUI>();
            if (genius_name_text == null)
                genius_name_text = transform.Find("intro/name").GetComponent<TextMeshProUGUI>();
            if (genius_intro_text == null)
                genius_intro_text = transform.Find("intro/intro").GetComponent<TextMeshProUGUI>();
            if (genius_price_text == null)
                genius_price_text = transform.Find("intro/price_text").GetComponent<TextMeshProUGUI>();
            if (genius_soul_text == null)
                genius_soul_text = transform.Find("intro/price").GetComponent<TextMeshProUGUI>();
            if (count_down_text == null)
                count_down_text = transform.Find("countdown_text").GetComponent<TextMeshProUGUI>();

            player_image = transform.Find("player_name").GetComponent<Image>();
            readyPlayerList = transform.Find("ReadyPlayerList");
        }

        /// <summary>
        /// Local play is the default unless the game type is online. The leave subscription made
        /// here is removed by OnDestroy or by RestartGame.
        /// </summary>
        void Start()
        {
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                isLocalGame = false;
            }

            sacrificePlayerList = new List<int>();
            PunGameLobbyCtrl.OthersDisconnectedFromPhotonOrLeaveRoom += OnPlayerLeft;

        }

        /// <summary>
        /// A player who leaves can no longer sacrifice, so their ID is dropped and the count is
        /// checked against the room's current player count. With three players of whom two are
        /// done, if the room then reports two players, 2 ≥ 2 restarts the game.
        /// </summary>
        private void OnPlayerLeft(PhotonPlayer otherPlayer)
        {
            sacrificePlayerList.Remove(otherPlayer.ID);
            if (sacrificePlayerList.Count >= PhotonNetwork.room.PlayerCount)
            {
                RestartGame();
            }
        }

        void OnDestroy()
        {
            PunGameLobbyCtrl.OthersDisconnectedFromPhotonOrLeaveRoom -= OnPlayerLeft;
        }

        /// <summary>
        /// Local play filters input by the current player's device. Online play passes every key
        /// straight to the shared handler.
        /// </summary>
        public void HandleInput(ControllerType contrl_type, InputController.KeyType input)
        {
            if (isLocalGame)
            {
                HandleInputOnLocal(contrl_type, input);
            }
            else
            {
                HandleInputOnNet(input);
            }
        }

        /// <summary>
        /// Input is ignored once every local player has sacrificed (player_index has passed the
        /// list). It is also ignored from any device other than the current player's, so a player
        /// cannot act on another player's turn.
        /// </summary>
        public void HandleInputOnLocal(ControllerType contrl_type, InputController.KeyType input)
        {
            if (player_index >= controllType_list.Count)
                return;

            if (controllType_list[player_index] != contrl_type)
                return;

            HandleInputOnClient(input);
        }

        public void HandleInputOnNet(InputController.KeyType input)
        {
            HandleInputOnClient(input);
        }

        /// <summary>
        /// The key argument plays no part here. Only the sound and the local highlight change.
        /// </summary>
        public void HandleMouseInputOnNet(InputController.KeyType input, int index)
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
            ShowSelected(false);
            item_index = index;
            ShowSelected(true);
        }

        /// <summary>
        /// Applies another client's UI input to this screen and skips messages that carry this
        /// client's own ID. The key is converted through its string name, so both sides must use
        /// the same KeyType names. Direction keys carry the sender's absolute selected_index, which
        /// is checked against menu_list rather than worked out from the key. EXIT jumps to item 31,
        /// and all other keys are ignored.
        /// </summary>
        public void HandleInputNetCallBack(UIInputEventMessage uiInputEvent)
        {
            if (ownerUniqueID == uiInputEvent.unique_id)
                return;

            switch ((InputController.KeyType)Enum.Parse(typeof(InputController.KeyType), uiInputEvent.input_key.ToString()))
            {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    if (uiInputEvent.selected_index < 0 || uiInputEvent.selected_index >= menu_list.Count)
                        break;
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    item_index = uiInputEvent.selected_index;
                    ShowSelected(true);
                    break;
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.back_button.ToString());
                    ShowSelected(false);
                    item_index = 31;
                    ShowSelected(true);
                    break;
            }
        }

        /// <summary>
        ///  index ----- 0 - 30 => sprites , 31 => exit
        /// </summary>
        private void HandleInputOnClient(InputController.KeyType input)
        {
            if (!isCanInput)
                return;

            // The slots are laid out in columns: 0–2 and 3–5 hold three each; 6–11, 12–17 and
            // 18–23 hold six; 24–26 hold three; the exit 31 sits to the right. 27–30 form an extra
            // row that is reachable only when isUnlockTree4 is set. Every branch unhighlights,
            // moves item_index and highlights again, so each must leave item_index in 0–31.
            switch (input)
            {
                case InputController.KeyType.Up:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    // Column tops wrap to their bottoms: 0→2 and 3→5. With the extra row, 3
                    // instead goes up to 27.
                    if (item_index < 6)
                    {
                        if (item_index == 0 || item_index == 3)
                        {
                            if (isUnlockTree4)
                            {
                                if (item_index == 0)
                                {
                                    item_index = 2;
                                }
                                else
                                {
                                    item_index = 27;

                                }
                            }
                            else
                            {
                                item_index += 2;

                            }
                        }
                        else
                        {
                            item_index--;
                        }
                    }
                    else if (item_index < 24)
                    {
                        // 6, 12 and 18 are column tops. They wrap by +5 to the bottom (6→11), or
                        // go to 28, 29 or 30 when the extra row exists. The separate ifs cannot
                        // chain because every target is above 18.
                        if (item_index % 6 == 0)
                        {
                            //跳出去
                            if (isUnlockTree4)
                            {
                                if (item_index == 6)
                                {
                                    item_index = 28;
                                }

                                if (item_index == 12)
                                {
                                    item_index = 29;
                                }

                                if (item_index == 18)
                                {
                                    item_index = 30;
                                }
                            }
                            else
                            {
                                item_index += 5;
                            }
                        }
                        else
                        {
                            item_index--;
                        }
                    }
                    else if (item_index < 27)
                    {
                        if (item_index == 24)
                        {
                            item_index = 26;
                        }
                        else
                        {
                            item_index--;
                        }
                    }
                    else
                    {
                        // Up from the extra row lands on the bottom of a column: 27→5, 28→11,
                        // 29→17, 30→23. Every target is below 27, so none of the ifs chains.
                        if (item_index == 27)
                        {
                            item_index = 5;
                        }

                        if (item_index == 28)
                        {
                            item_index = 11;
                        }

                        if (item_index == 29)
                        {
                            item_index = 17;
                        }

                        if (item_index == 30)
                        {
                            item_index = 23;
                        }
                    }
                    ShowSelected(true);
                    break;
                case InputController.KeyType.Down:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    // Mirrors Up: the bottoms 2 and 5 wrap to 0 and 3, except that with the extra
                    // row 5 goes down to 27.
                    if (item_index < 6)
                    {
                        if (item_index == 2 || item_index == 5)
                        {
                            if (isUnlockTree4)
                            {
                                if (item_index == 2)
                                {
                                    item_index = 0;
                                }
                                else
                                {
                                    item_index = 27;

                                }
                            }
                            else
                            {
                                item_index -= 2;

                            }
                        }
                        else
                        {
                            item_index++;
                        }
                    }
                    else if (item_index < 24)
                    {
                        // (item_index − 5) % 6 == 0 picks the column bottoms 11, 17 and 23. They
                        // wrap by −5 to the top (11→6), or drop into 28–30 when the extra row
                        // exists.
                        if ((item_index - 5) % 6 == 0)
                        {
                            if (isUnlockTree4)
                            {
                                if (item_index == 11)
                                {
                                    item_index = 28;
                                }

                                if (item_index == 17)
                                {
                                    item_index = 29;
                                }

                                if (item_index == 23)
                                {
                                    item_index = 30;
                                }
                            }
                            else
                            {
                                item_index -= 5;
                            }
                        }
                        else
                        {
                            item_index++;
                        }
                    }
                    else if (item_index < 27)
                    {
                        if (item_index == 26)
                        {
                            item_index = 24;
                        }
                        else
                        {
                            item_index++;
                        }
                    }
                    else
                    {
                        // Down from the extra row reaches a column top: 27→3, 28→6, 29→12, 30→18.
                        if (item_index == 27)
                        {
                            item_index = 3;
                        }

                        if (item_index == 28)
                        {
                            item_index = 6;
                        }

                        if (item_index == 29)
                        {
                            item_index = 12;
                        }

                        if (item_index == 30)
                        {
                            item_index = 18;
                        }
                    }

                    ShowSelected(true);
                    break;
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    // The leftmost column wraps to the rightmost three-slot column (0→24, 1→25,
                    // 2→26). Slots 3–5 step back by 3 to the same row.
                    if (item_index < 6)
                    {
                        if (item_index == 0)
                        {
                            item_index = 24;
                        }
                        else if (item_index == 1)
                        {
                            item_index = 25;
                        }
                        else if (item_index == 2)
                        {
                            item_index = 26;
                        }
                        else
                        {
                            item_index -= 3;
                        }
                    }
                    else if (item_index < 12)
                    {
                        // Integer halving maps the six-slot column onto the three-slot one: 6 and
                        // 7→3, 8 and 9→4, 10 and 11→5.
                        item_index /= 2;
                    }
                    else if (item_index < 24)
                    {
                        item_index -= 6;
                    }
                    else if (item_index < 27)
                    {
                        // The right column maps onto every other slot of 18–23: 24→18, 25→20,
                        // 26→22.
                        if (item_index == 24)
                        {
                            item_index = 18;
                        }

                        if (item_index == 25)
                        {
                            item_index = 20;
                        }

                        if (item_index == 26)
                        {
                            item_index = 22;
                        }
                    }
                    else if (item_index == 27)
                    {
                        // 27 is the left end of the extra row and wraps to the exit item.
                        item_index = 31;
                    }
                    else
                    {
                        // 28–30 step left along the extra row. Without that row they fall back to
                        // 26.
                        if (isUnlockTree4)
                        {
                            item_index--;
                        }
                        else
                        {
                            item_index = 26;
                        }
                    }

                    ShowSelected(true);
                    break;
                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    // Reverses the Left mapping: 0–2 move to 3–5, 3–5 double into the six-slot
                    // column (3→6, 4→8, 5→10), and 6–17 move one column right by adding 6.
                    if (item_index < 3)
                    {
                        item_index += 3;
                    }
                    else if (item_index < 6)
                    {
                        item_index *= 2;
                    }
                    else if (item_index < 18)
                    {
                        item_index += 6;
                    }
                    else if (item_index < 24)
                    {
                        // 18–23 pair off onto 24–26: 18 and 19→24, 20 and 21→25, 22 and 23→26.
                        if (item_index < 20)
                        {
                            item_index = 24;
                        }
                        else if (item_index < 22)
                        {
                            item_index = 25;
                        }
                        else if (item_index < 24)
                        {
                            item_index = 26;
                        }
                    }
                    else if (item_index < 27)
                    {
                        // Right from the three-slot column reaches the exit. From the exit, Right
                        // wraps into the extra row at 27, or to slot 2 without that row.
                        item_index = 31;
                    }
                    else if (item_index == 31)
                    {
                        if (isUnlockTree4)
                        {
                            item_index = 27;
                        }
                        else
                        {
                            item_index = 2;
                        }
                    }
                    else
                    {
                        // 27–29 step right along the extra row, and 30 becomes 31, the exit.
                        item_index++;
                    }

                    ShowSelected(true);
                    break;
                case InputController.KeyType.PickUp:
                    if (item_index < 31)
                    {
                        GeniusLevelUpLocal();
                    }
                    else
                    {
                        SacrificeLocal();
                    }
                    break;
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.back_button.ToString());
                    ShowSelected(false);
                    // EXIT does not leave the screen. It only moves the highlight to the sacrifice
                    // item, and PickUp then confirms.
                    item_index = 31;
                    ShowSelected(true);
                    break;
            }
        }

        /// <summary>
        /// Replays another client's level-up on that client's record, found by owner ID. tree_index
        /// and index are the parent tree and genius index the sender attached. Only data changes
        /// here; this screen's UI is left as it is.
        /// </summary>
        private void GeniusLevelUpNetCallback(UICallMethodEventMessage evnt)
        {
            int index = evnt.int_para;
            int tree_index = evnt.int_para_1;
            string ownerUId = evnt.string_para;

            foreach (var item in ddSystem.gameDataMgr.recordMgr_list)
            {
                if (item.ownerUniqueId == ownerUId)
                {
                    item.geniusMgr.GeniusLevelUp(tree_index, index);
                    break;
                }
            }
        }

        /// <summary>
        /// GeniusUnitUI.LevelUp reports whether the upgrade happened. On success the level and soul
        /// labels and the whole grid are rebuilt from the data, then the highlight and info panel
        /// are reapplied for the same index. Online, the genius's own index and its tree index are
        /// sent rather than the UI slot, so other clients can apply the upgrade through their
        /// genius managers.
        /// </summary>
        private void GeniusLevelUpLocal()
        {

            int index = item_index;

            GeniusUnitUI GeniusUI = menu_list[index].GetComponent<GeniusUnitUI>();
            bool isSuccess = GeniusUI.LevelUp();

            if (isSuccess)
            {
                ReLoadGenius();
                ShowSelected(true);
                ddSystem.audioMgr.playSoundEffect(AudioCategory.upgrade_button.ToString());
                if (!isLocalGame)
                {
                    UICallMethodEventMessage uiCallMethodEvnt = new UICallMethodEventMessage();

                    uiCallMethodEvnt.method_name = "GeniusLevelUpNetCallback";
                    uiCallMethodEvnt.int_para = GeniusUI.genius.index;
                    uiCallMethodEvnt.int_para_1 = GeniusUI.genius.GetParentTreeIndex();
                    uiCallMethodEvnt.string_para = ownerUniqueID;
                    uiCallMethodEvnt.receiver_name = obj_path;

                    UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.Others, uiCallMethodEvnt);
                }
            }
        }

        /// <summary>
        /// Handles another player's sacrifice. That player's row is marked ready by finding their
        /// ID's position in PhotonNetwork.playerList, the same order LoadGenius used to set up the
        /// rows. Souls are then recovered on their record and the data is saved. The ID is recorded
        /// once, and the game restarts when as many players have sacrificed as are in the room.
        /// </summary>
        [DoNotRename]
        private void SacrificeNetCallback(UICallMethodEventMessage evnt)
        {
            int PlayerID = evnt.int_para;
            string ownerUId = evnt.string_para;


            for (int playerIndex = 0; playerIndex < PhotonNetwork.room.PlayerCount; playerIndex++)
            {
                if (PhotonNetwork.playerList[playerIndex].ID == PlayerID)
                {

                    readyPlayerList.GetChild(playerIndex).Find("ready_text").GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.ready_str[GameSettingMgr.singleton.language];
                    break;
                }
            }

            foreach (RecordMgr item in ddSystem.gameDataMgr.recordMgr_list)
            {
                if (item.ownerUniqueId == ownerUId)
                {
                    item.geniusMgr.RecoverSoul();
                    ddSystem.gameDataMgr.SaveData();
                    break;
                }
            }

            if (!sacrificePlayerList.Contains(PlayerID))
            {
                sacrificePlayerList.Add(PlayerID);

            }
            if (sacrificePlayerList.Count >= PhotonNetwork.room.PlayerCount)
            {
                RestartGame();
            }
        }

        /// <summary>
        /// The animation starts first; it clears isCanInput before its first yield. The pending
        /// countdown is then stopped so it cannot fire a second sacrifice. Online, the local ready
        /// row is marked and other clients are told through an RPC that carries this player's
        /// Photon ID. player_index advances last, and local play later compares it with player_num.
        /// </summary>
        private void SacrificeLocal()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.demon_roar.ToString());

            StartCoroutine(RecoverSoulAnim());
            if (countDownIEnum != null){
                count_down_text.text = string.Empty;
                StopCoroutine(countDownIEnum);
                countDownIEnum = null;
            }

            if (!isLocalGame)
            {
                readyPlayerList.GetChild(player_index).Find("ready_text").GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.ready_str[GameSettingMgr.singleton.language];

                UICallMethodEventMessage uiCallMethodEvnt = new UICallMethodEventMessage();

                uiCallMethodEvnt.method_name = "SacrificeNetCallback";
                uiCallMethodEvnt.int_para = PhotonNetwork.player.ID;
                uiCallMethodEvnt.string_para = ownerUniqueID;
                uiCallMethodEvnt.receiver_name = obj_path;

                UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.Others, uiCallMethodEvnt);
            }

            player_index += 1;
        }

        /// <summary>
        /// RecoverSoul is applied to the data at once and returns the new total; the loop only
        /// animates the label down to it. The drain rate, per_sub, is souls per second: 50 for a
        /// drop of up to 300, faster above that. A drop of 800 gives (500 × 0.2 + 100) = 200 per
        /// second.
        /// </summary>
        IEnumerator RecoverSoulAnim()
        {
            isCanInput = false;

            int current_soul = recordMgr.geniusMgr.SoulNum;
            int target_soul = recordMgr.geniusMgr.RecoverSoul();
            int per_sub = 50;
            int delta_soul = current_soul - target_soul;
            if (delta_soul > 300)
            {
                per_sub = (int)((delta_soul - 300) * 0.2f + 100);
            }
            while (true)
            {
                // Rounding up removes at least one soul per frame. At 200 per second and 60 fps
                // the step is 3.33, which rounds up to 4. The final step snaps to the target, so
                // the label never goes past it.
                int temp_sub = Mathf.CeilToInt(per_sub * Time.deltaTime);
                if (current_soul - target_soul > temp_sub)
                {
                    current_soul -= temp_sub;
                    soul_text.text = current_soul.ToString();

                }
                else
                {
                    current_soul = target_soul;
                    soul_text.text = current_soul.ToString();
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // Saves once the animation has finished, then waits half a second before moving on.
            ddSystem.gameDataMgr.SaveData();

            yield return new WaitForSeconds(0.5f);

            // In local play the screen passes to the next player, or the game restarts after the
            // last one. Online, either every player is done, or a wait panel shows a countdown
            // starting from count_time. isCanInput stays false here, so when that countdown ends
            // it does not sacrifice again.
            if (isLocalGame)
            {
                if (player_index < GameSettingMgr.singleton.player_num)
                {
                    LoadGenius();
                }
                else
                {
                    RestartGame();
                }
            }
            else
            {
                sacrificePlayerList.Add(PhotonNetwork.player.ID);

                if (sacrificePlayerList.Count >= PhotonNetwork.room.PlayerCount)
                {

                    RestartGame();
                }
                else
                {
                    ready_tips_obj.gameObject.SetActive(true);
                    ready_tips_obj.transform.Find("tips_text").GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.sacrifice_over_tips_str[GameSettingMgr.singleton.language];
                    countDownIEnum = CountDownIEnum(ready_tips_obj.transform.Find("countdown_text").GetComponent<TextMeshProUGUI>(), count_time);
                    StartCoroutine(countDownIEnum);
                }
            }

        }

        /// <summary>
        /// Several paths can trigger this: the last local sacrifice, a remote sacrifice and a
        /// player leaving. It unsubscribes from the leave event, blocks game input, switches the
        /// buttons back and restarts the system. It then moves the scene-change cover into view and
        /// starts the transition toward the start stage.
        /// </summary>
        [DoNotRename]
        private void RestartGame()
        {
            if (isRestartGame)
                return;

            isRestartGame = true;
            Debug.LogError("RestartGame");
            PunGameLobbyCtrl.OthersDisconnectedFromPhotonOrLeaveRoom -= OnPlayerLeft;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            ddSystem.menuInputCtrl.SetGameButtom();

            ddSystem.RestartGame();
            UIMgr.Instance.sceneChange.transform.localPosition = new Vector3(0, 0, 0);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.StartStage);
        }

        /// <summary>
        /// Callers pass false before changing item_index and true after, so the false call must use
        /// the index that was last highlighted. Slots below 31 toggle their GeniusUnitUI selection
        /// and fill the info panel. The exit item has no info: the panel is cleared and the item's
        /// own object is shown or hidden as its highlight.
        /// </summary>
        private void ShowSelected(bool isShow)
        {
            if (isShow)
            {
                if (item_index < 31)
                {
                    GeniusUnitUI geniusUI = menu_list[item_index].GetComponent<GeniusUnitUI>();
                    geniusUI.BeSelected(true);

                    if (genius_name_text != null)
                    {
                        genius_name_text.text = geniusUI.GetName();
                    }

                    if (genius_intro_text != null)
                    {
                        genius_intro_text.text = geniusUI.GetIntro();
                    }

                    if (genius_price_text != null)
                    {
                        genius_price_text.text = UITextCtrl.Instance.cost_str[GameSettingMgr.singleton.language];
                    }

                    if (genius_soul_text != null)
                    {
                        genius_soul_text.text = geniusUI.GetSoul();
                    }
                }
                else
                {
                    if (genius_name_text != null)
                    {
                        genius_name_text.text = string.Empty;
                    }

                    if (genius_intro_text != null)
                    {
                        genius_intro_text.text = string.Empty;
                    }

                    if (genius_price_text != null)
                    {
                        genius_price_text.text = string.Empty;
                    }

                    if (genius_soul_text != null)
                    {
                        genius_soul_text.text = string.Empty;
                    }

                    menu_list[item_index].gameObject.SetActive(true);
                }

            }
            else
            {
                if (item_index < 31)
                {
                    menu_list[item_index].GetComponent<GeniusUnitUI>().BeSelected(false);
                }
                else
                {
                    menu_list[item_index].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Places the panel at tar_pos and finds the local player's position in the Photon player
        /// list. It runs Init before LoadGenius because LoadGenius needs the controller list and
        /// owner ID that Init sets. It then updates the presence status for the game type.
        /// </summary>
        public void Show()
        {
            Image img = menu_list[31].transform.parent.GetComponent<Image>();
            img.SetNativeSize();

            gameObject.transform.localPosition = tar_pos;

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if (PhotonNetwork.playerList[i].IsLocal)
                {
                    player_index = i;
                }
            }

            Init();
            LoadGenius();
            evilTalk.Talking();

            if (GameSettingMgr.singleton.gameType == GameType.SinglePlayer)
            {
                DiscordController.Instance.UpdateDetails("Single Player", "Sacrificing");
            }
            else if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                DiscordController.Instance.UpdateDetails("Local Co-op", "Sacrificing");
            }
            else
            {
                DiscordController.Instance.UpdateDetails("Online Co-op", "Sacrificing");
            }
        }

        /// <summary>
        /// Keeps input blocked for 0.5 s after each screen load.
        /// </summary>
        IEnumerator DelaySetInput()
        {
            yield return new WaitForSeconds(0.5f);
            isCanInput = true;
        }

        /// <summary>
        /// Counts start_time down to 0 inclusive, one second apart, so a start of 60 takes 61
        /// ticks. The colour changes only at exactly 60, 40 and 20, so a countdown that starts at
        /// 35 keeps the text's current colour until it reaches 20. If the end is reached while
        /// input is still allowed, the player sacrifices automatically.
        /// </summary>
        IEnumerator CountDownIEnum(TextMeshProUGUI text, int start_time)
        {
            int t = start_time;
            while (t >= 0)
            {
                text.text = "( " + t + " )";
                if (t == 60)
                {
                    text.color = Color.green;
                }
                if (t == 40)
                {
                    text.color = Color.yellow;
                }
                if (t == 20)
                {
                    text.color = Color.red;
                }
                yield return new WaitForSeconds(1f);
                t -= 1;
                count_time--;
            }
            if (isCanInput && recordMgr != null)
            {
                SacrificeLocal();
            }
        }

        /// <summary>
        /// Local play shows the current player's record by index; online play shows the record
        /// whose owner ID matches this client. Online, a ready row is shown and cleared for each
        /// player.
        /// </summary>
        private void LoadGenius()
        {
            Debug.LogWarning("LoadGenius " + isLocalGame);
            ready_tips_obj.gameObject.SetActive(false);

            if (isLocalGame)
            {
                recordMgr = ddSystem.gameDataMgr.recordMgr_list[player_index];
                readyPlayerList.gameObject.SetActive(false);
            }
            else
            {
                foreach (RecordMgr item in ddSystem.gameDataMgr.recordMgr_list)
                {
                    if (item.ownerUniqueId == ownerUniqueID)
                    {
                        recordMgr = item;
                        break;
                    }
                }

                // i carries over, so the second loop hides the rows from the player count up to
                // four.
                int i = 0;
                for (; i < PhotonNetwork.playerList.Length; i++)
                {
                    readyPlayerList.GetChild(i).gameObject.SetActive(true);
                    readyPlayerList.GetChild(i).Find("ready_text").GetComponent<TextMeshProUGUI>().text = string.Empty;
                }

                for (; i < 4; i++)
                {
                    readyPlayerList.GetChild(i).gameObject.SetActive(false);
                }
            }

            player_image.sprite = player_sprite_list[player_index];

            level_text.text = recordMgr.geniusMgr.level.ToString();
            soul_text.text = recordMgr.geniusMgr.SoulNum.ToString();

            // The grid is cleared before the traversal so that slots from a previously loaded
            // record do not stay active.
            ResetGeniusList(genius_root);
            LoadGeniusTraversal(recordMgr.geniusMgr.transform, genius_root);

            ShowSelected(false);
            // Every load starts with the highlight on slot 3.
            item_index = 3;
            ShowSelected(true);

            // After a sacrifice, input is still off from RecoverSoulAnim; this turns it back on
            // after 0.5 s.
            StartCoroutine(DelaySetInput());

            // Key tips get true for a current local player using a non-keyboard device. In other
            // modes they get true when InControl reports any device. ReLoadGenius repeats the same
            // choice.
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                if (controllType_list[player_index] == ControllerType.KeyBoard)
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(false, false);
                    }
                }
                else
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(true, false);
                    }
                }
            }
            else
            {
                if (InControl.InputManager.Devices.Count > 0)
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(true, false);
                    }
                }
                else
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(false, false);
                    }
                }
            }

            // Online, every load restarts the 60-second turn countdown; other modes only stop one
            // that is running.
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                if (countDownIEnum != null)
                {
                    StopCoroutine(countDownIEnum);
                }
                countDownIEnum = CountDownIEnum(count_down_text, 60);
                StartCoroutine(countDownIEnum);
            }
            else
            {
                if (countDownIEnum != null)
                {
                    StopCoroutine(countDownIEnum);
                }
            }
        }

        /// <summary>
        /// Refreshes the labels and grid for the same record after a level-up. Selection, ready
        /// rows, input and the countdown are left untouched.
        /// </summary>
        private void ReLoadGenius()
        {
            level_text.text = recordMgr.geniusMgr.level.ToString();
            soul_text.text = recordMgr.geniusMgr.SoulNum.ToString();

            ResetGeniusList(genius_root);
            LoadGeniusTraversal(recordMgr.geniusMgr.transform, genius_root);

            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                if (controllType_list[player_index] == ControllerType.KeyBoard)
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(false, false);
                    }
                }
                else
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(true, false);
                    }
                }
            }
            else
            {
                if (InControl.InputManager.Devices.Count > 0)
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(true, false);
                    }
                }
                else
                {
                    foreach (KeyTipsUI item in key_tips_ui_list)
                    {
                        item.ShowInMenu(false, false);
                    }
                }
            }
        }



        /// <summary>
        /// Child 0 of each tree grid is skipped because genius slots start at child 1. This matches
        /// the j + 1 and index + 1 offsets in LoadGeniusTraversal.
        /// </summary>
        private void ResetGeniusList(Transform genius_list_root)
        {
            int count = genius_list_root.childCount;

            for (int i = 0; i < count; i++)
            {
                Transform tree_list = genius_list_root.GetChild(i);

                for (int j = 1; j < tree_list.childCount; j++)
                {
                    tree_list.GetChild(j).GetComponent<GeniusUnitUI>().SetUnActived();
                }
            }
        }

        /// <summary>
        /// Walks the genius data trees alongside the UI grids, pairing data tree i with grid i and
        /// genius j with slot j + 1. Both hierarchies must therefore keep the same order. An
        /// inactive data tree hides its grid and clears isUnlockTree4.
        /// </summary>
        private void LoadGeniusTraversal(Transform genius_list_root, Transform genius_ui_root)
        {
            int num_tree = genius_list_root.childCount;
            isUnlockTree4 = true;

            for (int i = 0; i < num_tree; i++)
            {

                Transform genius_tree = genius_list_root.GetChild(i);
                Transform genius_ui_grid = genius_ui_root.GetChild(i);

                if (!genius_tree.gameObject.activeSelf)
                {
                    isUnlockTree4 = false;
                    genius_ui_grid.gameObject.SetActive(false);
                    continue;
                }
                genius_ui_grid.gameObject.SetActive(true);

                for (int j = 0; j < genius_tree.childCount; j++)
                {
                    Genius genius = genius_tree.GetChild(j).GetComponent<Genius>();

                    Transform geniusUI = genius_ui_grid.GetChild(j + 1);

                    // A genius is shown if its object is active or it has no parents. Each genius
                    // shown this way also reveals those children that IsCanShow allows. A revealed
                    // child is placed at its own index + 1 rather than by loop position.
                    if (genius.gameObject.activeSelf || genius.parent_list == null || genius.parent_list.Count == 0)
                    {
                        geniusUI.GetComponent<GeniusUnitUI>().SetGeniusAndActived(genius);

                        if (genius.child_list == null || genius.child_list.Count == 0)
                            continue;


                        int child_count = genius.child_list.Count;

                        for (int k = 0; k < child_count; k++)
                        {
                            Genius child_genius = genius.child_list[k];

                            if (child_genius.IsCanShow())
                            {
                                Transform childGeniusUI = genius_ui_grid.GetChild(child_genius.index + 1);
                                childGeniusUI.GetComponent<GeniusUnitUI>().SetGeniusAndActived(child_genius);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Reads the session settings: the controller list used for turn filtering and key tips,
        /// this client's unique ID for finding the record and tagging RPCs, and the menu button
        /// mode. Single player hides the player image.
        /// </summary>
        private void Init()
        {
            controllType_list = GameSettingMgr.singleton.type_list;
            ownerUniqueID = NetworkMgr.gameLobbyCtrl.UniqueId;
            ddSystem.menuInputCtrl.SetMenuButtom();
            count_down_text.text = string.Empty;

            if (GameSettingMgr.singleton.gameType == GameType.SinglePlayer)
            {
                player_image.enabled = false;
            }

            // Only the first two key tips get text, so key_tips_ui_list needs at least two
            // entries.
            key_tips_ui_list[0].tips_str = UITextCtrl.Instance.confirm_str;
            key_tips_ui_list[1].tips_str = UITextCtrl.Instance.finish_str;
        }

        #region  Click Functions
        /// <summary>
        /// In local play, hovering selects without a sound. Online, it goes through
        /// HandleMouseInputOnNet, which also plays the change sound.
        /// </summary>
        [DoNotRename]
        public void MouseOver(int index)
        {
            if (!isCanInput)
                return;

            if (isLocalGame)
            {
                ShowSelected(false);
                item_index = index;
                ShowSelected(true);
            }
            else
            {
                HandleMouseInputOnNet(InputController.KeyType.Up, index);
            }
        }

        /// <summary>
        /// Selects the clicked index and presses PickUp on it. In local play this goes straight to
        /// HandleInputOnClient, so the per-player controller check does not apply to the mouse.
        /// </summary>
        [DoNotRename]
        public void MouseClick(int index)
        {
            if (!isCanInput)
                return;

            if (isLocalGame)
            {
                ShowSelected(false);
                item_index = index;
                ShowSelected(true);
                HandleInputOnClient(InputController.KeyType.PickUp);
            }
            else
            {
                ShowSelected(false);
                item_index = index;
                ShowSelected(true);
                HandleInputOnNet(InputController.KeyType.PickUp);
            }
        }
        # endregion
    }
}
