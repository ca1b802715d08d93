using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InControl;
using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The inspector data of the managers, in its plainest working form: one entry of each kind
    /// the code reads, with blank placeholder art and English text named after the entry.
    /// </summary>
    static class Data
    {
        /// <summary>What every item list entry carries: its prefab name, icon, texts and where it drops.</summary>
        static T Item<T>(string name) where T : ItemInfo, new()
        {
            // The prefab name, type index and icon name all share the entry name. Only the shown
            // texts replace underscores with spaces, so "Short_Sword" is shown as "Short Sword".
            return new T
            {
                itemName = name,
                typeIndex = name,
                isCanDrop = true,
                icon_name = name,
                itemNameForShow = Text(name.Replace('_', ' ')),
                intro = Text(name.Replace('_', ' ')),
                dropConditions = new DropConditions { stageLevel = StageLevel.level_1, stageType = StageType.Normal },
            };
        }

        public static void Equipment(EquipmentMgr mgr)
        {
            EquipmentInfo Equip(string name, Equipment.EquipType type, Equipment.EquipCategory category)
            {
                EquipmentInfo info = Item<EquipmentInfo>(name);
                info.type = type;
                info.category = category;
                info.manual_intor = Text(name.Replace('_', ' '));
                return info;
            }
            mgr.weapons = new List<EquipmentInfo> { Equip("Short_Sword", Solvenex.Equipment.EquipType.WEAPON, Solvenex.Equipment.EquipCategory.SINGLE_HANDED_MELEE) };
            mgr.armors = new List<EquipmentInfo> { Equip("Leather_Armor", Solvenex.Equipment.EquipType.ARMOR, Solvenex.Equipment.EquipCategory.LIGHT) };
            mgr.cthulhu_weapons = new List<EquipmentInfo>();
            mgr.outcrop_armors = new List<EquipmentInfo>();
            mgr.mysteriousSmithInShop_weapons = new List<EquipmentInfo>();
            // The two calls below run after weapons and armors are set. The daily reward lists
            // copy those lists as they stand after both calls. Gear added after that point does
            // not reach the rewards.
            Stations.SecondLevelGear(mgr);
            Play.Gear(mgr);
            // This is a new list, so later changes to mgr.weapons do not alter the reward list.
            mgr.dailyTaskRewardWeaponList = new List<EquipmentInfo>(mgr.weapons);
            mgr.dailyTaskRewardArmorList = new List<EquipmentInfo>(mgr.armors);
            Scenes.ChallengeGear(mgr);
        }

        public static void Potions(PotionMgr mgr)
        {
            // The entry is named after the enum value, so the prefab name and the potion type
            // always agree.
            PotionInfo healing = Item<PotionInfo>(Potion.PotionType.Lesser_Healing_Potion.ToString());
            healing.type = Potion.PotionType.Lesser_Healing_Potion;
            mgr.potion_prefab_list = new List<PotionInfo> { healing };
            // The same PotionInfo object is in both lists.
            mgr.positive_prefab_list = new List<PotionInfo> { healing };
            mgr.negative_prefab_list = new List<PotionInfo>();
            Play.Potions(mgr);
        }

        public static void Props(PropsMgr mgr)
        {
            PropsInfo Prop(string name, Props.PropsType type)
            {
                PropsInfo info = Item<PropsInfo>(name);
                info.props_type = type;
                info.drop_num = 1;
                info.drop_allow_player_num = 1;
                return info;
            }
            PropsInfo active = Prop(Solvenex.Props.ActiveCategory.HunterTrap.ToString(), Solvenex.Props.PropsType.Active);
            active.active_category = Solvenex.Props.ActiveCategory.HunterTrap;
            active.m_activeType = Solvenex.Props.ActiveType.Level_1;
            PropsInfo common = Prop(Solvenex.Props.CommonCategory.Sapphire.ToString(), Solvenex.Props.PropsType.Passive);
            common.passive_type = Solvenex.Props.PassiveType.Common;
            common.common_category = Solvenex.Props.CommonCategory.Sapphire;
            PropsInfo elf = Prop(Solvenex.Props.ElfCategory.Flame_Elf.ToString(), Solvenex.Props.PropsType.Passive);
            elf.passive_type = Solvenex.Props.PassiveType.Elf;
            elf.elf_category = Solvenex.Props.ElfCategory.Flame_Elf;
            PropsInfo treasure = Prop(Solvenex.Props.TreasureCategory.ShieldArmlet.ToString(), Solvenex.Props.PropsType.Passive);
            treasure.passive_type = Solvenex.Props.PassiveType.Treasure;
            treasure.treasure_category = Solvenex.Props.TreasureCategory.ShieldArmlet;
            mgr.active_props_list = new List<PropsInfo> { active };
            mgr.active_level_1_list = new List<PropsInfo> { active };
            mgr.active_level_2_list = new List<PropsInfo>();
            mgr.active_level_3_list = new List<PropsInfo>();
            mgr.active_level_4_list = new List<PropsInfo>();
            mgr.active_level_5_list = new List<PropsInfo>();
            // There are five weights, one for each active level list in order. Levels 2 to 5 are
            // empty and weigh 0, and level 1 carries all 100.
            mgr.active_weight_list = new List<int> { 100, 0, 0, 0, 0 };
            mgr.passive_common_list = new List<PropsInfo> { common };
            mgr.passive_elf_list = new List<PropsInfo> { elf };
            mgr.passive_treasure_list = new List<PropsInfo> { treasure };
            // These calls run after every list is set, so they see the lists above.
            Stations.Treasures(mgr);
            Scenes.SoulsGemInfo(mgr);
        }

        public static void Supplies(SuppliesMgr mgr)
        {
            // In the order the drop roll reads them: apple, banana, chicken, dumpling.
            mgr.supplies = new List<SupplyInfo>();
            foreach (Supply.SupplyType type in new[] { Supply.SupplyType.Apple, Supply.SupplyType.Banana, Supply.SupplyType.Chicken, Supply.SupplyType.Dumpling })
            {
                SupplyInfo info = Item<SupplyInfo>(type.ToString());
                info.supplyType = type;
                mgr.supplies.Add(info);
            }
        }

        public static void Coins(CoinMgr mgr)
        {
            CoinInfo coin = Item<CoinInfo>(Coin.CoinType.COIN.ToString());
            coin.type = Coin.CoinType.COIN;
            mgr.coin_prefab_list = new List<CoinInfo> { coin };
        }

        public static void Souls(SoulMgr mgr)
        {
            mgr.soul_prefab_name = "Soul";
            mgr.soul_mid_prefab_name = "Soul_Mid";
            mgr.soul_big_prefab_name = "Soul_Big";
        }

        /// <summary>The gate key a monster's death may drop, made over the network by its prefab's name.</summary>
        public static void Keys(KeyMgr mgr)
        {
            // Resources.Load returns null when no "GateKey" asset exists, and GetComponent then
            // throws NullReferenceException.
            mgr.key_prefab_list = new List<GateKey> { Resources.Load<GameObject>("GateKey").GetComponent<GateKey>() };
        }

        /// <summary>A blank clip for every sound name, so each sound the code plays is found: the names of
        /// AudioCategory and those the code plays by a string of its own (the first level's boss music, the
        /// heartbeat of a hero low on life, the final round's portal).</summary>
        public static void Audio(AudioMgr mgr)
        {
            // Keys and values are parallel lists, and entry i of one pairs with entry i of the
            // other. Always add to both together.
            mgr.clip_dict_keys = new List<string>();
            mgr.clip_dict_values = new List<AudioClip>();
            // The names come from AudioCategory, followed by the three names the code plays as
            // strings. A name that appears in both would be added twice.
            foreach (string name in Enum.GetNames(typeof(AudioCategory)).Concat(new[] { "bossBGM_level_1", "character_heartbeat", "portal_summon" }))
            {
                mgr.clip_dict_keys.Add(name);
                // A missing clip is still added, as null, so the two lists stay the same length.
                mgr.clip_dict_values.Add(Resources.Load<AudioClip>("Audio/" + name));
            }
        }

        /// <summary>The dust a hero raises walking, running and landing: effects that play their animation and are
        /// then free to be used again.</summary>
        public static void Effects(EffectsMgr mgr)
        {
            mgr.effect_prefab_list = new List<Effect>();
            // Each name gets its own prefab: a SpriteRenderer whose animation is named after the
            // effect.
            foreach (string name in new[] { "movingEffect", "runningEffect", "JumpOnGroundEffect", "summon_effect", "dropMoney_effect", "SE_Ctital", "SE_Clank", "SE_Crack", "coinToSoulEffect", "getSupplyEffect", "beScratch", "blood_spread_effect", "beHit", "attackImpact", "getMoneyEffect", "getBagOfMoneyEffect", "beSlashed" })
            {
                GameObject effect = Engine.BuildAsset(() =>
                {
                    GameObject go = Obj(name, null, typeof(SpriteRenderer));
                    Anim(go, name);
                    go.AddComponent<Effect_Animator>().effect_se = string.Empty;
                    return go;
                });
                mgr.effect_prefab_list.Add(effect.GetComponent<Effect>());
            }
            // The colour explosion is added after the loop, so it is always the last effect in the
            // list.
            mgr.effect_prefab_list.Add(Engine.BuildAsset(Loot.ColorExplode).GetComponent<Effect>());
        }

        /// <summary>The monster and boss pages of the manual.</summary>
        public static void Manual(ManualDataMgr mgr)
        {
            UIMonsterManual.MonsterInfo Monster(string name) => new UIMonsterManual.MonsterInfo
            {
                indexStr = name, icon_name = name, monster_name = name, preafab_name = name,
                name = Text(name.Replace('_', ' ')), intro = Text(name.Replace('_', ' ')),
            };
            // These names must match the models that RegisterOptions registers: "Slime", "Bat" and
            // "Evil_Earl_P3".
            mgr.monster_manual_list = new List<UIMonsterManual.MonsterInfo> { Monster("Slime"), Monster("Bat") };
            mgr.boss_manual_list = new List<UIMonsterManual.MonsterInfo> { Monster("Evil_Earl_P3") };
        }

        /// <summary>An icon for every key and pad button, which the key tips and binding screens show.</summary>
        public static void InputIcons(InputMapping mapping)
        {
            var keys = new List<Key>();
            var keyIcons = new List<KeyBoardInfo>();
            // Keys and icons are filled in the same enum order, so icon i belongs to key i. The
            // same holds for the pad buttons below.
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                keys.Add(key);
                keyIcons.Add(new KeyBoardInfo { name = key.ToString(), sprite = Resources.Load<Sprite>("UI/Keys/" + key) });
            }
            var buttons = new List<InputControlType>();
            var buttonIcons = new List<Sprite>();
            foreach (InputControlType button in Enum.GetValues(typeof(InputControlType)))
            {
                buttons.Add(button);
                buttonIcons.Add(Resources.Load<Sprite>("UI/Buttons/" + button));
            }
            // These members of InputMapping are named only by string. Renaming one of them must be
            // matched here.
            Set(mapping, "keyBoard_list", keys);
            Set(mapping, "keyBoardInfo_list", keyIcons);
            Set(mapping, "joystick_list", buttons);
            Set(mapping, "joystickSprite_list", buttonIcons);
        }

        /// <summary>The looks people are made from: one haircut, eyes, face feature and each skin colour's
        /// head, body and hand per sex, one hair colour, one NPC helmet and cloth.</summary>
        public static void Appearance(HumanAppearanceDataMgr mgr)
        {
            Sprite Art(string name) => Resources.Load<Sprite>("Appearance/" + name);
            List<SkinColorSprite> Skins(string sex)
            {
                var skins = new List<SkinColorSprite>();
                // There is one entry per SkinColor value, and the sprite name is built from it,
                // for example "man_head_" followed by the colour's name.
                foreach (SkinColor color in Enum.GetValues(typeof(SkinColor)))
                    skins.Add(new SkinColorSprite { color = color, head = Art(sex + "_head_" + color), body = Art(sex + "_body_" + color), hand = Art(sex + "_hand_" + color) });
                return skins;
            }
            mgr.hair_color = new List<Color> { new Color(0.3f, 0.2f, 0.1f) };
            mgr.man_haircuts = new List<Sprite> { Art("man_haircut") };
            mgr.man_eyes = new List<Sprite> { Art("man_eyes") };
            mgr.man_faceFeature = new List<Sprite> { Art("man_beard") };
            mgr.man_skin_sprites = Skins("man");
            mgr.woman_haircuts = new List<Sprite> { Art("woman_haircut") };
            mgr.woman_eyes = new List<Sprite> { Art("woman_eyes") };
            mgr.woman_faceFeature = new List<Sprite> { Art("woman_freckles") };
            mgr.woman_skin_sprites = Skins("woman");
            mgr.npc_helmets = new List<NpcHelmet> { new NpcHelmet { helmet = Art("npc_helmet"), helmet_color = Color.white, hair = Art("npc_hair") } };
            mgr.npc_clothes = new List<NpcCloth> { new NpcCloth { cloth = Art("npc_cloth"), cloth_color = Color.white } };
        }

        /// <summary>Every dialog list of a dialog holder gets one line named after it.</summary>
        public static void Dialogs(MonoBehaviour holder)
        {
            // Only public instance fields of exactly this list type that are still null are
            // filled. Lists already set keep their lines, and a field named "greet_lines" would
            // get the line "greet lines".
            foreach (FieldInfo f in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType == typeof(List<DictionaryOfGameLanguageAndString>) && f.GetValue(holder) == null)
                    f.SetValue(holder, Lines(f.Name.Replace('_', ' ')));
        }
    }
}
