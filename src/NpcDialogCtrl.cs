/*
 * Holds the dialog data for NPC and boss scenes as inspector-filled lists of
 * DictionaryOfGameLanguageAndString entries, and exposes one surviving instance through the static
 * Instance property. Awake keeps only the first instance: later copies destroy their own
 * GameObject, and the kept one is renamed and survives scene loads. The class reads none of its
 * lists; other code reaches them through Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Solvenex {
    public class NpcDialogCtrl : MonoBehaviour {
        /// <summary>
        /// Set by the first Awake to run; nothing in this class ever clears it.
        /// </summary>
        private static NpcDialogCtrl m_instance;

		/// <summary>
		/// Public so Unity serializes them and they are filled in the inspector; this class gives
		/// none of them a value and checks none. Renaming any of these fields drops the value Unity
		/// stored for it in the scene or prefab unless the old name is kept with
		/// FormerlySerializedAs.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> chpt0_earl_deafult_dialog;
		public List<DictionaryOfGameLanguageAndString> chpt0_earl_castFail_dialog;

		public List<DictionaryOfGameLanguageAndString> chpt0_prologue;
		public List<DictionaryOfGameLanguageAndString> npc_1_default_dialog;
		public List<DictionaryOfGameLanguageAndString> npc_2_default_dialog;

		public List<DictionaryOfGameLanguageAndString> goblin_1_dialog;
		public List<DictionaryOfGameLanguageAndString> goblin_2_dialog;

		public List<DictionaryOfGameLanguageAndString> start_player_dialog;

		//冲锋npc
		public List<DictionaryOfGameLanguageAndString> can_take_dialog;
		public List<DictionaryOfGameLanguageAndString> bag_full_dialog;
		public List<DictionaryOfGameLanguageAndString> had_item_dialog;
		public List<DictionaryOfGameLanguageAndString> fart_dialog;
		public List<DictionaryOfGameLanguageAndString> wolf_pick_dialog;

		//密室骑士
		public List<DictionaryOfGameLanguageAndString> status_knight_secret_room_dialog;
		public List<DictionaryOfGameLanguageAndString> get_out_secret_room;
		public List<DictionaryOfGameLanguageAndString> not_enough_money_dialog;

		//牢房
		public List<DictionaryOfGameLanguageAndString> cell_1_dialog;
		public List<DictionaryOfGameLanguageAndString> cell_2_dialog;
		public List<DictionaryOfGameLanguageAndString> cell_3_dialog;

		//铁匠npc
		public List<DictionaryOfGameLanguageAndString> blacksmith_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> blacksmith_default_dialog;

		//羊剪毛npc
		public List<DictionaryOfGameLanguageAndString> thief_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> thief_default_dialog;

		//卖药随机掉血npc
		public List<DictionaryOfGameLanguageAndString> pharmacist_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> pharmacist_default_dialog;

		//兔子商店npc
		public List<DictionaryOfGameLanguageAndString> passby_firstmeet_dialog;
		/// <summary>
		/// The passby, cattiness_merchant, weapons_junkman, equip_enchanter, maskman, evil_mage and
		/// challenge_npc groups share stage names such as firstmeet, choice, selection and refuse;
		/// each stage is a separate list, and nothing here links one stage to the next or checks
		/// that any is filled.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> passby_choice_dialog;
		public List<DictionaryOfGameLanguageAndString> passby_selection_dialog;
		public List<DictionaryOfGameLanguageAndString> passby_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> passby_askItemEnd_dialog;
		public List<DictionaryOfGameLanguageAndString> passby_withoutItem_dialog;
		public List<DictionaryOfGameLanguageAndString> passby_giveItem_dialog;
		public List<DictionaryOfGameLanguageAndString> passby_default_dialog;

		//正常商品商人
        public List<DictionaryOfGameLanguageAndString> normal_merchant_dialog;

		//喵喵商人
		public List<DictionaryOfGameLanguageAndString> cattiness_merchant_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> cattiness_merchant_choice_dialog;
		public List<DictionaryOfGameLanguageAndString> cattiness_merchant_selection_dialog;
		public List<DictionaryOfGameLanguageAndString> cattiness_merchant_buyItem_dialog;
		public List<DictionaryOfGameLanguageAndString> cattiness_merchant_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> cattiness_merchant_notEnoughMoney_dialog;

		//武器垃圾商人
		public List<DictionaryOfGameLanguageAndString> weapons_junkman_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> weapons_junkman_choice_dialog;
		public List<DictionaryOfGameLanguageAndString> weapons_junkman_selection_dialog;
		public List<DictionaryOfGameLanguageAndString> weapons_junkman_buyItem_dialog;
		public List<DictionaryOfGameLanguageAndString> weapons_junkman_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> weapons_junkman_notEnoughMoney_dialog;

		//装备附魔师ID替换dialog
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_enchant_dialog;
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_selection_dialog;
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_enchantEnd_dialog;
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_noEnoughMoney_dialog;
		public List<DictionaryOfGameLanguageAndString> equip_enchanter_default_dialog;

		//一挡BOSS死神骑士
		//(封印前对话的两个分支）
		public List<DictionaryOfGameLanguageAndString> fighting_knight_beSaved_dialog;
		/// <summary>
		/// beSaved and firstmeet are separate lists; nothing in this class picks between them.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> fighting_knight_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> fighting_knight_giveItem_dialog;
		public List<DictionaryOfGameLanguageAndString> fighting_knight_NotGiveItem_dialog;
		public List<DictionaryOfGameLanguageAndString> fighting_knight_default_dialog;

		//Boss前双NPC
		//面具人
		public List<DictionaryOfGameLanguageAndString> maskman_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> maskman_choice_dialog;
		public List<DictionaryOfGameLanguageAndString> maskman_selection_dialog;
		public List<DictionaryOfGameLanguageAndString> maskman_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> maskman_openDoor_dialog;
		public List<DictionaryOfGameLanguageAndString> maskman_default_dialog;

		//被击败的女武神们
		public List<DictionaryOfGameLanguageAndString> defeated_paladin_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> defeated_paladin_default_dialog;

		//联盟主席
		public List<DictionaryOfGameLanguageAndString> president_of_thunion_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> president_of_thunion_default_dialog;

		
		///ruins npc
		//恶魔
		public List<DictionaryOfGameLanguageAndString> evil_mage_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_mage_choice_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_mage_selection_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_mage_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_mage_confirm_dialog;
		//2车
		public List<DictionaryOfGameLanguageAndString> deathlord_diallog;
		/// <summary>
		/// deathlord_diallog, like death_spirit_gameRound3_dailog below, keeps its spelling; any
		/// code reading it must use exactly that name.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> deathlord_die_dialog;
		//3车
		public List<DictionaryOfGameLanguageAndString> deathlord_II_dialog;
		public List<DictionaryOfGameLanguageAndString> deathlord_II_die_dialog;
		//鬼将军对话泛用
		public List<DictionaryOfGameLanguageAndString> ghost_general_dialog;
		///ruins npc


		////Boss2战前双NPC
		public List<DictionaryOfGameLanguageAndString> maskman_beforeBoss_firstmeet_dialog;
		/// <summary>
		/// These beforeBoss lists are separate fields from the earlier lists with the same maskman,
		/// president_of_thunion and paladin prefixes, and each is filled on its own.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> maskman_beforeBoss_default_dialog;

		//联盟主席
		public List<DictionaryOfGameLanguageAndString> president_of_thunion_beforeBoss_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> president_of_thunion_beforeBoss_default_dialog;

		//女武神
		public List<DictionaryOfGameLanguageAndString> paladin_beforeBoss_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> paladin_beforeBoss_default_dialog;

		//bossEQtyrant
		public List<DictionaryOfGameLanguageAndString> evil_tyrant_firstmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_tyrant_player_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_tyrant_transfromation_dialog;

		//bossDSexecutioner
		public List<DictionaryOfGameLanguageAndString> evilEarl_battle;
		public List<DictionaryOfGameLanguageAndString> evil_earl_transformation_dialog;

		//bossDSreaper
		//setReaper 1
		public List<DictionaryOfGameLanguageAndString> evil_hunter_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_hunter_hero_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_hunter_transformation_dialog;
		//setNpc
		public List<DictionaryOfGameLanguageAndString> earl_secretRoom_dialog;
		//setReaper 2
		public List<DictionaryOfGameLanguageAndString> death_spirit_secretRoom_dialog;
		public List<DictionaryOfGameLanguageAndString> death_spirit_secretRoom_hero_dialog;
		public List<DictionaryOfGameLanguageAndString> death_spirit_gameRound3_dailog;

		//传说入门
		//DSreaper
		public List<DictionaryOfGameLanguageAndString> first_death_dialog;
		//pyreaper
		public List<DictionaryOfGameLanguageAndString> evil_earl_chapter3_dialog;
		public List<DictionaryOfGameLanguageAndString> paladin_chapter3_dialog;
		public List<DictionaryOfGameLanguageAndString> paladin_chapter3_rush_dialog;
		public List<DictionaryOfGameLanguageAndString> paladin_chapter3_defeated_dialog;
		public List<DictionaryOfGameLanguageAndString> evil_earl_chapter3_final_dialog;
		public List<DictionaryOfGameLanguageAndString> monster_chapter3_dialog;

		//bossABCpalden
		public List<DictionaryOfGameLanguageAndString> death_spirit_4_sacrifice_dialog;
		public List<DictionaryOfGameLanguageAndString> wakeup_death_spirit_dialog;
		public List<DictionaryOfGameLanguageAndString> wakeup_hero_dialog;

		//boss5
		public List<DictionaryOfGameLanguageAndString> death_spirit_hiden_boss_dialog;
		public List<DictionaryOfGameLanguageAndString> death_spirit_hiden_boss_hero_dialog;
		/// <summary>
		/// The secondmeet and thirdmeet lists sit here, apart from the beforeBoss firstmeet and
		/// default lists declared earlier, and are filled independently of them.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> president_of_thunion_beforeBoss_secondmeet_dialog;
		public List<DictionaryOfGameLanguageAndString> president_of_thunion_beforeBoss_thirdmeet_dialog;

		//跨服挑战台
		public List<DictionaryOfGameLanguageAndString> challenge_npc_intro_dialog;
		public List<DictionaryOfGameLanguageAndString> challenge_npc_choice_dialog;
		public List<DictionaryOfGameLanguageAndString> challenge_npc_agree_dialog;
		public List<DictionaryOfGameLanguageAndString> challenge_npc_refuse_dialog;
		public List<DictionaryOfGameLanguageAndString> challenge_npc_back_dialog;

		/// <summary>
		/// Keeps the first instance: any later copy destroys its whole GameObject and returns
		/// before touching m_instance, so after a scene holding another copy loads, the first one's
		/// lists stay in use.
		/// </summary>
		void Awake() {
            if (m_instance != null) {
				Destroy(gameObject);
				return;
			}
           
			m_instance = this;
            // The kept object is renamed, so a lookup by the name "UI_Ctrl" finds it whatever it
            // was called in the scene.
            gameObject.name = "UI_Ctrl";
			// Without this, the instance would be destroyed with its scene, and Instance would
			// then compare equal to null in Unity.
			DontDestroyOnLoad(gameObject);
        }

		/// <summary>
		/// Returns null until some NpcDialogCtrl has run Awake.
		/// </summary>
		public static NpcDialogCtrl Instance { get { return m_instance; } }
    }
}
