/*
 * Defines a prop item with its category enums, the network token that carries a prop id, and the
 * serializable description used to clone prop settings. Props chooses its pick-up order and value
 * tip in Start. It then forwards use, pick-up, discard and level changes as messages to other
 * components on the same GameObject. A prop reports a level, a current value or 1, depending on
 * isHasLevel and isHadCurValue. Each category with a HotFix entry has an index property that
 * substitutes hotfix_type for that entry.
 */
using System;
using UnityEngine;
namespace Solvenex
{
    public class Props : Item
    {
        public enum ActiveType
        {
            Level_1,
            Level_2,
            Level_3,
            Level_4,
            Level_5
        }

        public enum PassiveType
        {
            Common,
            Elf,
            Treasure
        }

        public enum CommonCategory
        {
            Sapphire,
            Amethyst,
            Ruby,
            Topaz,
            HotFix
        }

        public enum ElfCategory
        {
            Flame_Elf,
            Ghost_Fire,
            MysteriousBone,
            Snow_Elf,
            Cure_Elf,
            Thunder_Elf,
            Evil_Elf,
            Toxic_Elf,
            HotFix
        }

        public enum TreasureCategory
        {
            ShieldArmlet,
            PotionProbe,
            VampireTooth,
            DemonHand,
            Flintstone,
            WeirdCarapax,
            ThiefRing,
            BramblesFlower,
            DexterityShoes,
            Eyepatch,
            LifeProtector,
            ArmletOfLife,
            GhostArmour,
            SourceOfFlame,
            SourceOfFreezing,
            SourceOfPoisoned,
            HeartOfRevenge,
            IronCaliga,
            FightingHorn,
            ForceOfFireElemntScroll,
            ForceOfIceElementScroll,
            ForceOfPoisonScroll,
            DiscountCard,
            DemonFoot,
            TimePocketWatch,
            LuxuryBackpack,
            ThrallHammer,
            HunterSight,
            ForceOfElectricityScroll,
            BigEgg,
            BloodCollectionBottle,
            RingOfBerserker,
            NecklaceOfBerserker,
            PiggyBank,
            Sunstone,
            Moonstone,
            ShieldOfRevenge,
            DemonWings,
            ArmletOfAssassin,
            FourLeafClover,
            DragonClaw,
            Scabbard,
            CloakOfShadows,
            HeartOfStone,
            DemonicPact,
            EmblemOfCarnivores,
            SoulsCollectionBottle,
            RingOfEarth,
            PerpetualIceCrystal,
            DragonSkin,
            WeirdTentacle,
            Tumbler,
            Proof_of_the_Hero,
            Proof_of_the_Zealot,
            Small_Magic_Scabbard_Fire,
            Small_Magic_Scabbard_Ice,
            Small_Magic_Scabbard_Poison,
            Small_Magic_Scabbard_Electric,
            Emergency_Medical_Kit,
            ChainOfSpirit,
            SoulsGem,
            ToxicGrume,
            HotFix,
            TheMadKingsRing,
            PotionOfPacification,
            WoodScripture,
            AncientTrollsTalisman,
            ClawOfAncientTrolls,
            PigKingsFood,
            PigKingsNail,
            RuinKingsPerals,
            Liliths_Hair,
            GoldTooth,
            Refresher,
            InvisibleMantle
        }

        public enum ActiveCategory
        {
            HunterTrap,
            MagicPendantTypeB,
            MagicOrb,
            Bomb,
            ScareCrowDoll,
            Mandara,
            LostPendent,
            SpellBook,
            Boomerang,
            MagicPendantTypeA,
            Dagger,
            MagicOrbOfFire,
            MagicOrbOfIce,
            MagicOrbOfPoision,
            WeirdBlood,
            SummonSkull,
            SlimeBomb,
            FireCracker,
            BrambleSeed,
            SoulsCrystal,
            HotFix
        }

        public enum PropsType
        {
            Active,
            Passive
        }

        public Props.PropsType props_type;
        [HideInInspector]
        public ActiveType m_activeType;
        [HideInInspector]
        public ActiveCategory active_category;
        [HideInInspector]
        public PassiveType passive_type;
        [HideInInspector]
        public ElfCategory elf_category;
        [HideInInspector]
        public CommonCategory common_category;
        [HideInInspector]
        public TreasureCategory treasure_category;
        /// <summary>
        /// Used as the category index whenever the chosen category is HotFix.
        /// </summary>
        [HideInInspector]
        public int hotfix_type;
        /// <summary>
        /// isHasLevel makes the prop report level; otherwise isHadCurValue makes it report
        /// curValue. Either flag also turns on the value tip in GetIntro.
        /// </summary>
        [HideInInspector]
        public bool isHasLevel;
        public bool isHadCurValue;
        [NonSerialized]
        public int curValue;
        [NonSerialized]
        public DictionaryOfGameLanguageAndString curValueTips;
        public bool isCanDrop = true;
        [System.NonSerialized]
        public int level = 1;
        /// <summary>
        /// GetLevel only uses level when drop_num is above 1.
        /// </summary>
        [HideInInspector]
        public int drop_num = 1;
        public int drop_allow_player_num = 1;
        /// <summary>
        /// HotFix entries map to hotfix_type rather than their enum position: with hotfix_type 25,
        /// an active prop of category HotFix reports 25, while Bomb reports 3.
        /// </summary>
        public int ActiveCategoryIndex => active_category == ActiveCategory.HotFix ? hotfix_type : (int)active_category;
        public int ElfCategoryIndex => elf_category == ElfCategory.HotFix ? hotfix_type : (int)elf_category;
        public int TreasureCategoryIndex => treasure_category == TreasureCategory.HotFix ? hotfix_type : (int)treasure_category;
        protected override void Start()
        {
            base.Start();
            if (isHasLevel)
            {
                // The tip text is per language; isHasLevel takes precedence over isHadCurValue, as
                // in the other level methods.
                curValueTips = UITextCtrl.Instance.current_level_str;
            }
            else
            {
                curValueTips = UITextCtrl.Instance.current_value_str;
            }
            if (props_type == PropsType.Passive)
            {
                PickUpOrder = ItemPickUpOrder.PassiveProps;
            }
            else
            {
                PickUpOrder = ItemPickUpOrder.ActiveProps;
            }
        }

        public override void UseItem(int seed)
        {
            // Without an owner the use is dropped entirely, before the base class sees it.
            if (null == owner)
            {
                return;
            }
            base.UseItem(seed);
            // SendMessage calls a Use method on each component of this GameObject that has one;
            // DontRequireReceiver keeps it silent when none does.
            SendMessage("Use", SendMessageOptions.DontRequireReceiver);
        }

        public override string GetIntro(Hero hero = null)
        {
            // The hero argument is not passed on; the base intro is always built with null.
            string str = base.GetIntro(null);
            if (isPickup)
            {
                if (isHadCurValue || isHasLevel)
                {
                    // The tip is only added once the prop is picked up. The whole text then goes
                    // through string.Format with the value as argument 0, so a {0} in it shows,
                    // for example, 3 for level 3.
                    str += curValueTips[GameSettingMgr.singleton.language];
                    str = string.Format(str, GetLevelIgnoreDropNum());
                }
            }
            return str;
        }

        public override bool PickUpOnLocal(int player_id)
        {
            // A failed base pick-up returns false before anything here runs.
            if (!base.PickUpOnLocal(player_id))
            {
                return false;
            }
            if (isPickup)
            {
                // Passive props hide their shadow once held; active props keep it.
                if (props_type == PropsType.Passive && ShadowTransform != null)
                {
                    ShadowTransform.gameObject.SetActive(false);
                }

                SendMessage("PickUp", SendMessageOptions.DontRequireReceiver);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Same follow-up as PickUpOnLocal for an item given without picking it up, but with no
        /// result returned.
        /// </summary>
        public override void GetWithoutPick(int player_id)
        {
            base.GetWithoutPick(player_id);
            if (isPickup)
            {
                if (props_type == PropsType.Passive && ShadowTransform != null)
                {
                    ShadowTransform.gameObject.SetActive(false);
                }

                SendMessage("PickUp", SendMessageOptions.DontRequireReceiver);
            }
        }

        public override void Discard()
        {
            base.Discard();
            SendMessage("DiscardProps", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Used for display: level if the prop is levelled, else curValue, else 1, regardless of
        /// drop_num.
        /// </summary>
        public int GetLevelIgnoreDropNum()
        {
            if (isHasLevel)
            {
                return level;
            }
            else if (isHadCurValue)
            {
                return curValue;
            }
            return 1;
        }

        public int GetLevel()
        {
            // Unlike GetLevelIgnoreDropNum, a levelled prop with drop_num 1 falls through: with
            // level 3 it returns curValue if isHadCurValue is set, otherwise 1.
            if (isHasLevel && drop_num > 1)
            {
                return level;
            }
            else if (isHadCurValue)
            {
                return curValue;
            }
            return 1;
        }

        public void SetLevel(int level)
        {
            // The value goes into level or curValue by the same precedence, and a prop with
            // neither flag is reset to level 1. ResetLevel is sent in every case so listening
            // components can refresh.
            if (isHasLevel)
            {
                this.level = level;
            }
            else if (isHadCurValue)
            {
                this.curValue = level;
            }
            else
            {
                this.level = 1;
            }
            SendMessage("ResetLevel", SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Packs prop state into a three-slot object array; PropsId is read from and written to slot 2.
    /// </summary>
    public class PropsToken : EntityToken
    {
        public PropsToken()
        {
            // Defaults are 0, -1 and -1, so PropsId reads -1 until it is set.
            data = new object[3];
            data[0] = 0;
            data[1] = -1;
            data[2] = -1;
        }
        public PropsToken(object[] data)
        {
            // The array is kept by reference, not copied. Slot 2 must hold a boxed int, or the
            // PropsId getter throws InvalidCastException.
            this.data = data;
        }
        public int PropsId
        {
            get
            {
                return (int)data[2];
            }
            set
            {
                data[2] = value;
            }
        }
    }

    [Serializable]
    public class PropsInfo : ItemInfo
    {
        public int drop_num;
        public bool isHasLevel;
        public bool isHadCurValue;
        public int drop_allow_player_num;
        public Props.PropsType props_type;
        public Props.ActiveCategory active_category;
        public Props.ActiveType m_activeType;
        public Props.PassiveType passive_type;
        public Props.ElfCategory elf_category;
        public Props.CommonCategory common_category;
        public Props.TreasureCategory treasure_category;
        public int hotfix_type;
        /// <summary>
        /// Each field is assigned directly into a new PropsInfo, so any reference-type values are
        /// shared with the source rather than duplicated.
        /// </summary>
        public override ItemInfo Clone()
        {
            return new PropsInfo()
            {
                itemName = itemName,
                dropConditions = dropConditions,
                icon_name = icon_name,
                itemNameForShow = itemNameForShow,
                intro = intro,
                typeIndex = typeIndex,
                drop_num = drop_num,
                isHasLevel = isHasLevel,
                isHadCurValue = isHadCurValue,
                drop_allow_player_num = drop_allow_player_num,
                props_type = props_type,
                active_category = active_category,
                m_activeType = m_activeType,
                passive_type = passive_type,
                elf_category = elf_category,
                common_category = common_category,
                treasure_category = treasure_category,
                hotfix_type = hotfix_type,
                visible = visible,
            };
        }
    }
}
