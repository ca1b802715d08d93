/*
 * Fills every public UI text field with a table of texts by language, read from a JSON resource by
 * reflection in this object's Awake. LoadTexts walks the public instance fields and skips any not
 * of the dictionary type. It looks each remaining field's exact name up in the parsed object and
 * replaces the field with a fresh dictionary holding one entry per GameLanguage value. Instance is
 * set before loading, so it points at this object even when the resource is missing and the fields
 * are left as they were. Readers should go through Instance only after this Awake has run.
 */
using System;
using System.Reflection;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Solvenex
{
    /// <summary>
    /// The UI strings of the game, one DictionaryOfGameLanguageAndString a text, read as
    /// UITextCtrl.Instance.xxx_str[GameSettingMgr.singleton.language]. The texts come from
    /// Resources/UIText.json: a member is either one English string, used for every language, or
    /// an object of texts by language name, where a language without its own text falls back to
    /// the English one.
    /// </summary>
    public class UITextCtrl : MonoBehaviour
    {
        /// <summary>
        /// Set by every Awake without a check, so when two of these exist the later Awake wins;
        /// nothing in this class clears it when the object is destroyed.
        /// </summary>
        public static UITextCtrl Instance { get; protected set; }

        /// <summary>
        /// Each field's name, spelled exactly as written here, is the key LoadTexts looks up in the
        /// JSON, so renaming a field needs the same rename in the resource. The lookup is
        /// case-sensitive, so this field and staff_str read different keys.
        /// </summary>
        public DictionaryOfGameLanguageAndString STAFF_str;
        public DictionaryOfGameLanguageAndString add_friend_str;
        public DictionaryOfGameLanguageAndString adventure_mode_str;
        public DictionaryOfGameLanguageAndString atk_str;
        public DictionaryOfGameLanguageAndString attack_str;
        public DictionaryOfGameLanguageAndString back_str;
        public DictionaryOfGameLanguageAndString back_to_menu_confitm_str;
        public DictionaryOfGameLanguageAndString back_to_menu_str;
        /// <summary>
        /// Fields without the "_str" ending, like this one, are loaded the same way; only the field
        /// type decides which fields get filled.
        /// </summary>
        public DictionaryOfGameLanguageAndString backing_mainMenu;
        public DictionaryOfGameLanguageAndString boss_manual_str;
        public DictionaryOfGameLanguageAndString buy_str;
        public DictionaryOfGameLanguageAndString cannot_join_room_str;
        public DictionaryOfGameLanguageAndString cd_str;
        public DictionaryOfGameLanguageAndString challenge_agree_str;
        public DictionaryOfGameLanguageAndString challenge_disagree_str;
        public DictionaryOfGameLanguageAndString challenge_str;
        public DictionaryOfGameLanguageAndString cheat_tips_str;
        public DictionaryOfGameLanguageAndString close_typewrite_str;
        public DictionaryOfGameLanguageAndString confirm_str;
        public DictionaryOfGameLanguageAndString connect_error_str;
        public DictionaryOfGameLanguageAndString connect_server_failed_str;
        public DictionaryOfGameLanguageAndString connecting_server_str;
        public DictionaryOfGameLanguageAndString continues_str;
        public DictionaryOfGameLanguageAndString cost_str;
        public DictionaryOfGameLanguageAndString create_room_str;
        public DictionaryOfGameLanguageAndString create_str;
        public DictionaryOfGameLanguageAndString creating_room_failed_str;
        public DictionaryOfGameLanguageAndString creating_room_str;
        public DictionaryOfGameLanguageAndString ct_str;
        public DictionaryOfGameLanguageAndString current_level_str;
        public DictionaryOfGameLanguageAndString current_value_str;
        public DictionaryOfGameLanguageAndString def_str;
        public DictionaryOfGameLanguageAndString delete_all_record_str;
        public DictionaryOfGameLanguageAndString delete_confirm_str;
        public DictionaryOfGameLanguageAndString delete_record_str;
        public DictionaryOfGameLanguageAndString delete_str;
        public DictionaryOfGameLanguageAndString develop_content_str;
        public DictionaryOfGameLanguageAndString develop_str;
        public DictionaryOfGameLanguageAndString dialog_0_str;
        public DictionaryOfGameLanguageAndString dialog_1_str;
        public DictionaryOfGameLanguageAndString dialog_2_str;
        public DictionaryOfGameLanguageAndString dialog_3_str;
        public DictionaryOfGameLanguageAndString dialog_4_str;
        public DictionaryOfGameLanguageAndString dialog_5_str;
        public DictionaryOfGameLanguageAndString dialog_6_str;
        public DictionaryOfGameLanguageAndString dialog_7_str;
        public DictionaryOfGameLanguageAndString discard_item_str;
        public DictionaryOfGameLanguageAndString disconnected_client_str;
        public DictionaryOfGameLanguageAndString disconnected_host_str;
        public DictionaryOfGameLanguageAndString discordJoinRequest_str;
        public DictionaryOfGameLanguageAndString down_str;
        public DictionaryOfGameLanguageAndString dying_hunter_intro_str;
        public DictionaryOfGameLanguageAndString dying_hunter_str;
        public DictionaryOfGameLanguageAndString enchant_str;
        public DictionaryOfGameLanguageAndString english_str;
        public DictionaryOfGameLanguageAndString enter_room_str;
        public DictionaryOfGameLanguageAndString equip_manual_str;
        public DictionaryOfGameLanguageAndString exit_game_str;
        public DictionaryOfGameLanguageAndString exit_str;
        public DictionaryOfGameLanguageAndString finish_str;
        public DictionaryOfGameLanguageAndString first_round_over_str;
        public DictionaryOfGameLanguageAndString french_str;
        public DictionaryOfGameLanguageAndString game_round_str;
        public DictionaryOfGameLanguageAndString game_setting_str;
        public DictionaryOfGameLanguageAndString gamepad_ctrl_str;
        public DictionaryOfGameLanguageAndString gamepad_str;
        public DictionaryOfGameLanguageAndString german_str;
        public DictionaryOfGameLanguageAndString gold_str;
        public DictionaryOfGameLanguageAndString help_str;
        public DictionaryOfGameLanguageAndString hp_str;
        public DictionaryOfGameLanguageAndString interaction_str;
        public DictionaryOfGameLanguageAndString invite_str;
        public DictionaryOfGameLanguageAndString italian_str;
        public DictionaryOfGameLanguageAndString item_manual_str;
        public DictionaryOfGameLanguageAndString japanese_str;
        public DictionaryOfGameLanguageAndString join_room_failed_str;
        public DictionaryOfGameLanguageAndString join_room_str;
        public DictionaryOfGameLanguageAndString join_str;
        public DictionaryOfGameLanguageAndString joining_room_str;
        public DictionaryOfGameLanguageAndString jump_str;
        public DictionaryOfGameLanguageAndString keyboard_str;
        public DictionaryOfGameLanguageAndString keyborad_ctrl_str;
        public DictionaryOfGameLanguageAndString kick_confirm_str;
        public DictionaryOfGameLanguageAndString kill_monster_str;
        public DictionaryOfGameLanguageAndString kill_str;
        public DictionaryOfGameLanguageAndString language;
        public DictionaryOfGameLanguageAndString leaving_room_str;
        public DictionaryOfGameLanguageAndString left_game_str;
        public DictionaryOfGameLanguageAndString left_str;
        public DictionaryOfGameLanguageAndString level_str;
        public DictionaryOfGameLanguageAndString load_profile_error_str;
        public DictionaryOfGameLanguageAndString load_record_error_str;
        public DictionaryOfGameLanguageAndString load_room_list_error_str;
        public DictionaryOfGameLanguageAndString loading_room_list_str;
        public DictionaryOfGameLanguageAndString loading_scene_str;
        public DictionaryOfGameLanguageAndString local_arena_str;
        public DictionaryOfGameLanguageAndString local_coop_str;
        public DictionaryOfGameLanguageAndString localization_content_str;
        public DictionaryOfGameLanguageAndString localization_str;
        public DictionaryOfGameLanguageAndString manual_str;
        public DictionaryOfGameLanguageAndString meet_str;
        public DictionaryOfGameLanguageAndString mic_str;
        public DictionaryOfGameLanguageAndString mode_str;
        public DictionaryOfGameLanguageAndString monster_manual_str;
        public DictionaryOfGameLanguageAndString multi_play_str;
        public DictionaryOfGameLanguageAndString music_content_str;
        public DictionaryOfGameLanguageAndString music_sound_str;
        public DictionaryOfGameLanguageAndString music_str;
        public DictionaryOfGameLanguageAndString new_record_str;
        public DictionaryOfGameLanguageAndString next_itemOrPage_str;
        public DictionaryOfGameLanguageAndString no_str;
        public DictionaryOfGameLanguageAndString online_coop_str;
        public DictionaryOfGameLanguageAndString openMic_str;
        public DictionaryOfGameLanguageAndString openOrCloseMic;
        public DictionaryOfGameLanguageAndString options_str;
        public DictionaryOfGameLanguageAndString owned_str;
        public DictionaryOfGameLanguageAndString party_mode_str;
        public DictionaryOfGameLanguageAndString pick_potion_default_str;
        public DictionaryOfGameLanguageAndString pick_str;
        public DictionaryOfGameLanguageAndString play_str;
        public DictionaryOfGameLanguageAndString press_auto_combo_str;
        public DictionaryOfGameLanguageAndString press_start_str;
        public DictionaryOfGameLanguageAndString press_str;
        public DictionaryOfGameLanguageAndString prev_itemOrPage_str;
        public DictionaryOfGameLanguageAndString prison_str;
        public DictionaryOfGameLanguageAndString private_str;
        public DictionaryOfGameLanguageAndString profile_load_str;
        public DictionaryOfGameLanguageAndString publisher_content_str;
        public DictionaryOfGameLanguageAndString publisher_str;
        public DictionaryOfGameLanguageAndString quick_join_arena_str;
        public DictionaryOfGameLanguageAndString quick_join_coop_str;
        public DictionaryOfGameLanguageAndString ready_str;
        public DictionaryOfGameLanguageAndString receive_voice_str;
        public DictionaryOfGameLanguageAndString received_damage_str;
        public DictionaryOfGameLanguageAndString recent_player_str;
        public DictionaryOfGameLanguageAndString reconnecting_error_str;
        public DictionaryOfGameLanguageAndString reconnecting_str;
        public DictionaryOfGameLanguageAndString record_ctrl_str;
        public DictionaryOfGameLanguageAndString record_load_str;
        public DictionaryOfGameLanguageAndString record_str;
        public DictionaryOfGameLanguageAndString refresh_str;
        public DictionaryOfGameLanguageAndString region_asia_str;
        public DictionaryOfGameLanguageAndString region_au_str;
        public DictionaryOfGameLanguageAndString region_cn_str;
        public DictionaryOfGameLanguageAndString region_eu_str;
        public DictionaryOfGameLanguageAndString region_jp_str;
        public DictionaryOfGameLanguageAndString region_sa_str;
        public DictionaryOfGameLanguageAndString region_use_str;
        public DictionaryOfGameLanguageAndString region_usw_str;
        public DictionaryOfGameLanguageAndString reload_scene_str;
        public DictionaryOfGameLanguageAndString replace_key_str;
        public DictionaryOfGameLanguageAndString reset_default_str;
        public DictionaryOfGameLanguageAndString resolution_str;
        public DictionaryOfGameLanguageAndString resume_str;
        public DictionaryOfGameLanguageAndString return_str;
        public DictionaryOfGameLanguageAndString right_str;
        public DictionaryOfGameLanguageAndString room_list_str;
        public DictionaryOfGameLanguageAndString room_member_full_str;
        public DictionaryOfGameLanguageAndString room_name_str;
        public DictionaryOfGameLanguageAndString russian_str;
        public DictionaryOfGameLanguageAndString sacrifice_over_tips_str;
        public DictionaryOfGameLanguageAndString same_key_str;
        public DictionaryOfGameLanguageAndString same_room_name_str;
        public DictionaryOfGameLanguageAndString save_str;
        public DictionaryOfGameLanguageAndString sb_connect_failed_str;
        public DictionaryOfGameLanguageAndString sb_exit_game_pvp_str;
        public DictionaryOfGameLanguageAndString sb_exit_game_str;
        public DictionaryOfGameLanguageAndString scene_change_tip_str;
        public DictionaryOfGameLanguageAndString server_fulled_str;
        public DictionaryOfGameLanguageAndString server_list_str;
        public DictionaryOfGameLanguageAndString show_dialog_str;
        public DictionaryOfGameLanguageAndString simplified_chinese_str;
        public DictionaryOfGameLanguageAndString single_play_str;
        public DictionaryOfGameLanguageAndString skip_str;
        public DictionaryOfGameLanguageAndString souls_str;
        public DictionaryOfGameLanguageAndString sound_effect_str;
        public DictionaryOfGameLanguageAndString spanish_str;
        public DictionaryOfGameLanguageAndString special_atk_str;
        public DictionaryOfGameLanguageAndString speed_str;
        public DictionaryOfGameLanguageAndString staff_str;
        public DictionaryOfGameLanguageAndString start_str;
        public DictionaryOfGameLanguageAndString talk_with_other_str;
        public DictionaryOfGameLanguageAndString time_str;
        public DictionaryOfGameLanguageAndString total_damage_str;
        public DictionaryOfGameLanguageAndString traditional_chinese_str;
        public DictionaryOfGameLanguageAndString unknow_potion;
        public DictionaryOfGameLanguageAndString unknow_potion_effect_str;
        public DictionaryOfGameLanguageAndString up_str;
        public DictionaryOfGameLanguageAndString use_dialog_tips_str;
        public DictionaryOfGameLanguageAndString use_dialog_title_str;
        public DictionaryOfGameLanguageAndString use_item_str;
        public DictionaryOfGameLanguageAndString use_skill_str;
        public DictionaryOfGameLanguageAndString use_str;
        public DictionaryOfGameLanguageAndString version_no_match_str;
        public DictionaryOfGameLanguageAndString vibration;
        public DictionaryOfGameLanguageAndString view_status_str;
        public DictionaryOfGameLanguageAndString vsync_str;
        public DictionaryOfGameLanguageAndString wait_to_close_str;
        public DictionaryOfGameLanguageAndString wait_to_long_and_exit_str;
        public DictionaryOfGameLanguageAndString waiting_other_players_vedio;
        public DictionaryOfGameLanguageAndString without_room_str;
        public DictionaryOfGameLanguageAndString yes_str;
        /// <summary>
        /// A new text needs both a public field of this type in this list and a key of the same
        /// name in the JSON; a field with no key is reported and left unloaded.
        /// </summary>
        public DictionaryOfGameLanguageAndString you_have_been_kick_str;

        void Awake()
        {
            // Assigned before loading, so Instance refers to this object even if LoadTexts returns
            // early or throws partway.
            Instance = this;
            // Loading in Awake makes the texts ready before any Start runs, but another script
            // that reads them in its own Awake depends on script execution order.
            LoadTexts();
        }

        private void LoadTexts()
        {
            // The name is given without an extension because Unity imports the .json file as a
            // TextAsset and Resources.Load looks it up relative to a Resources folder.
            TextAsset asset = Resources.Load<TextAsset>("UIText");
            if (asset == null)
            {
                // With no asset, every field keeps whatever value it held before this call.
                Debug.LogError("UIText not found");
                return;
            }
            // JObject.Parse throws on malformed JSON or on a root that is not an object; the
            // exception leaves Awake with no field filled.
            JObject texts = JObject.Parse(asset.text);
            // Taken once, outside the field loop; every dictionary gets one entry for each of
            // these values.
            Array languages = Enum.GetValues(typeof(GameLanguage));
            // Only public instance fields are visited, so the static Instance property and any
            // private field are never touched.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // The check is on the exact type, so only fields declared as
                // DictionaryOfGameLanguageAndString are filled.
                if (field.FieldType != typeof(DictionaryOfGameLanguageAndString))
                {
                    continue;
                }
                // The indexer returns null for an absent key instead of throwing, which the next
                // check relies on.
                JToken token = texts[field.Name];
                if (token == null)
                {
                    // The field keeps its previous value and the loop goes on, so one missing key
                    // does not stop the other fields from loading.
                    Debug.LogError("UIText has no text for " + field.Name);
                    continue;
                }
                // Either form gives the same English text: a plain "yes_str": "Yes" sets english
                // to "Yes", and so does "yes_str": {"English": "Yes"}. In the object form with no
                // "English" key, english is null, so a language without its own key also gets
                // null.
                string english = token.Type == JTokenType.Object ? (string)token[GameLanguage.English.ToString()] : (string)token;
                DictionaryOfGameLanguageAndString dict = new DictionaryOfGameLanguageAndString();
                foreach (GameLanguage lang in languages)
                {
                    // In the object form each language is looked up by its enum name, so
                    // GameLanguage.English reads the key "English". For a plain string, text is
                    // null and every language takes the English text.
                    string text = token.Type == JTokenType.Object ? (string)token[lang.ToString()] : null;
                    // The ?? replaces only null, so a missing key or a JSON null falls back to
                    // English, while an empty string "" is kept as that language's text.
                    dict.Add(lang, text ?? english);
                }
                // The field's object is replaced outright, so code still holding the earlier
                // dictionary keeps the old texts.
                field.SetValue(this, dict);
            }
        }
    }
}
