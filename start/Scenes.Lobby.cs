using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The online scenes: the lobby (regions, rooms, recent players, the room screen), the lobby
    /// joined from an invitation, and the disconnect and reconnect scenes.
    /// </summary>
    public static partial class Scenes
    {
        static void RegisterLobby()
        {
            SceneManager.Register("GameLobby", GameLobby);
            SceneManager.Register("GameLobbyInvited", GameLobbyInvited);
            SceneManager.Register("OffLineScene", OffLineScene);
        }

        /// <summary>The lobby joined from an invitation: the same UI root; its controller reads the friend's
        /// room, region and version from the platform lobby.</summary>
        static void GameLobbyInvited()
        {
            Camera();
            Obj("GameLobbyInvitedUICtrl", null, typeof(GameLobbyInvitedUICtrl)).GetComponent<GameLobbyInvitedUICtrl>().ui_gameLobby_list = PerLanguage(Prefabs.GameLobbyUI());
        }

        /// <summary>After a lost connection: the lobby's UI root again; its controller rejoins or recreates
        /// the room it was in.</summary>
        static void OffLineScene()
        {
            Camera();
            Obj("OffLineCtrl", null, typeof(OffLineCtrl)).GetComponent<OffLineCtrl>().offline_ui_list = PerLanguage(Prefabs.GameLobbyUI());
        }

        /// <summary>The kept objects of online play, beside the system object: the frame-rate checker the
        /// room ranks clients by, and the voice chat (its source's clip: a second of voice).</summary>
        static void OnlineObjects()
        {
            Obj("FPSChecker", null, typeof(FPSChecker));
            Obj("VoiceChatMgr", null, typeof(VoiceChatMgr), typeof(AudioSource)).GetComponent<AudioSource>().clip = AudioClip.Create("VoiceClip", 11025, 1, 11025, false);
        }

        /// <summary>The online lobby: its controller spawns the lobby's UI root and starts the region pings.</summary>
        static void GameLobby()
        {
            Camera();
            Obj("GameLobbyUICtrl", null, typeof(GameLobbyUICtrl)).GetComponent<GameLobbyUICtrl>().ui_gameLobby_list = PerLanguage(Prefabs.GameLobbyUI());
        }
    }

    public static partial class Prefabs
    {
        /// <summary>A menu entry as the lobby menus read it: a text with its colour transition, and the
        /// "select" highlight under it.</summary>
        static GameObject Entry(string name, Transform parent)
        {
            TextMeshProUGUI text = Text(name, parent);
            text.gameObject.AddComponent<TextColorTransition>();
            return Obj("select", text.transform);
        }

        /// <summary>A text entry that is itself the menu entry (name rows, private row).</summary>
        static GameObject TextEntry(string name, Transform parent)
        {
            TextMeshProUGUI text = Text(name, parent);
            text.gameObject.AddComponent<TextColorTransition>();
            return text.gameObject;
        }

        static TMP_InputField Input(string name, Transform parent) => Obj(name, parent).AddComponent<TMP_InputField>();

        /// <summary>The lobby's UI root: the lobby menu with its region list, room list, create and join
        /// prompts and recent players; the record slots to pick the record to play with; the room screen.</summary>
        public static GameObject GameLobbyUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            KeyTips("key_tips", root.transform.Find("Forward_Canvas"), InputController.KeyType.EXIT);
            RecordPanel(menu);

            UIGameLobby lobby = Obj("GameLobbyUI", menu, typeof(UIGameLobby)).GetComponent<UIGameLobby>();
            Transform t = lobby.transform;
            lobby.menu_list = new List<GameObject>();
            foreach (string entry in new[] { "server_list", "quick_join_coop", "quick_join_arena", "create_room", "join_room", "refresh", "recent_player", "back" })
                lobby.menu_list.Add(Entry(entry, t));
            lobby.server_dropdown = Obj("server_dropdown", t).AddComponent<Hunter.UI.Dropdown>();
            Obj("ScrollBar", lobby.server_dropdown.transform, typeof(Scrollbar));
            lobby.tips_obj = Obj("tips", t);
            Text("tips_text", lobby.tips_obj.transform);
            lobby.tips_obj.SetActive(false);

            UILobbyRoomList rooms = Obj("room_list", t, typeof(UILobbyRoomList)).GetComponent<UILobbyRoomList>();
            Text("room_list_text", rooms.transform);
            Obj("ScrollBar", rooms.transform, typeof(Scrollbar));
            rooms.grid = Obj("grid", rooms.transform, typeof(RectTransform), typeof(GridAndLoop)).GetComponent<RectTransform>();
            lobby.grid = rooms.grid;
            for (int i = 0; i < 4; i++)
            {
                UILobbyRoomUnit unit = Obj("room_" + i, rooms.grid, typeof(RectTransform), typeof(UILobbyRoomUnit)).GetComponent<UILobbyRoomUnit>();
                foreach (string field in new[] { "index", "name", "num", "ping", "mode" })
                    Text(field, unit.transform);
                unit.bg_image = unit.gameObject.AddComponent<Image>();
            }

            UICreateRoom create = Obj("create_room_tips", t, typeof(UICreateRoom)).GetComponent<UICreateRoom>();
            create.room_name_inputField = Input("room_name_input", create.transform);
            create.private_toggle = Obj("private_toggle", create.transform).AddComponent<Toggle>();
            create.modeListDropDown = Obj("mode_dropdown", create.transform).AddComponent<Hunter.UI.Dropdown>();
            Obj("ScrollBar", create.modeListDropDown.transform, typeof(Scrollbar));
            create.menu_list = new List<GameObject> { TextEntry("room_name", create.transform), Entry("mode", create.transform), TextEntry("private", create.transform), Entry("back", create.transform), Entry("create", create.transform) };
            create.gameObject.SetActive(false);

            UIJoinRoom join = Obj("join_room_tips", t, typeof(UIJoinRoom)).GetComponent<UIJoinRoom>();
            join.room_name_inputField = Input("room_name_input", join.transform);
            join.menu_list = new List<GameObject> { TextEntry("room_name", join.transform), Entry("back", join.transform), Entry("join", join.transform) };
            join.uiLobbyRoomList = rooms;
            join.gameObject.SetActive(false);

            UIRecentPlayer recent = Obj("RecentPlayer", t, typeof(UIRecentPlayer)).GetComponent<UIRecentPlayer>();
            recent.back_text = Text("back", recent.transform);
            recent.back_image = Obj("back_selected", recent.transform).AddComponent<Image>();
            recent.player_unit_prefab = RecentPlayerUnit();
            recent.gameObject.SetActive(false);

            GameRoom(root.transform);
            return root;
        });

        /// <summary>A recent player's row: number, name and the add-friend button.</summary>
        static GameObject RecentPlayerUnit()
        {
            RecentPlayerUnit unit = Obj("RecentPlayerUnit", null, typeof(RectTransform), typeof(RecentPlayerUnit)).GetComponent<RecentPlayerUnit>();
            unit.index_text = Text("index", unit.transform);
            unit.name_text = Text("name", unit.transform);
            unit.invite_text = Text("invite", unit.transform);
            unit.invite_img = Obj("invite_img", unit.transform).AddComponent<Image>();
            return unit.gameObject;
        }

        /// <summary>The room screen, under the root as its RPC path "UI_Root/GameRoomUI" names it:
        /// leave, phrases, invite, start; four player cards; the kick prompt; the phrase list.</summary>
        static UIGameRoom GameRoom(Transform root)
        {
            UIGameRoom room = Obj("GameRoomUI", root, typeof(UIGameRoom)).GetComponent<UIGameRoom>();
            Transform t = room.transform;
            room.room_name_text = Text("room_name", t);
            room.tips_obj = Obj("tips_obj", t);
            Text("tips", room.tips_obj.transform);
            room.menu_list = new List<GameObject>();
            foreach (string entry in new[] { "leave", "dialog", "invite", "start" })
                room.menu_list.Add(Entry(entry, t));
            room.player_list = new List<UI_ShowJoinedPlayer>();
            for (int i = 0; i < 4; i++)
            {
                UI_ShowJoinedPlayer card = Obj("player_" + i, t, typeof(UI_ShowJoinedPlayer)).GetComponent<UI_ShowJoinedPlayer>();
                card.player_obj = Obj("player", card.transform);
                card.player_appearance = card.player_obj.AddComponent<HumanAppearance>();
                card.nick_name_text = Text("nick_name", card.transform);
                card.controller_tips = Obj("controller_tips", card.transform);
                card.change_face_tips = Obj("change_face_tips", card.transform);
                card.selected_obj = Obj("selected", card.transform);
                card.join_tips = Obj("join_tips", card.transform);
                room.player_list.Add(card);
            }
            KeyTips("KeyTips_VoiceTips", t, InputController.KeyType.Voice_Chat);
            room.kick_tips = YesNo("kick_tips", t);
            DialogListCtrl dialogs = Obj("DialogList", t, typeof(DialogListCtrl)).GetComponent<DialogListCtrl>();
            dialogs.title_text = Text("title", dialogs.transform);
            dialogs.dialog_tips_text = Text("dialog_tips", dialogs.transform);
            Text("tips_text", dialogs.transform);
            // Seven editable phrases (the first one is fixed), then back.
            dialogs.dialog_input_list = new List<TMP_InputField>();
            for (int i = 1; i <= 7; i++)
                dialogs.dialog_input_list.Add(Input("dialog_" + i, dialogs.transform));
            dialogs.menu_list = new List<GameObject> { Entry("back", dialogs.transform) };
            dialogs.gameObject.SetActive(false);
            room.gameObject.SetActive(false);
            return room;
        }
    }
}
