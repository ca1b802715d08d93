/*
 * Equipment is a pickup item that, once its photon view is active and a nonzero Sync_Seed exists,
 * rolls its own extra attribute and, for weapons, an attached skill from Unity's Random seeded
 * with that value, then puts back the previous global random state. getValueForAttrType adds up
 * one attribute type across basic, appended, weapon-pairing, enchant and affix sources. GetIntro
 * builds colour-tagged text from the same lists using the equipment manager's localized attribute
 * names. The DDSystem reference is looked up from the "system" object when it is still null.
 * appendAttributes must stay non-null because the intro, total and enchant methods all read it.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq;
using Newtonsoft.Json;
using Random = UnityEngine.Random;
namespace Solvenex
{
    public class Equipment : Item
    {
		public EquipType type;
		public EquipCategory category;
		[HideInInspector]
		public GameObject main_hand_prefab;
		[HideInInspector]
		public GameObject off_hand_prefab;
		[HideInInspector]
		public Sprite helmet_sprite;
		[HideInInspector]
		public Sprite helmetBack_sprite;
		[HideInInspector]
		public GameObject head_spEffect;
		[HideInInspector]
		public Sprite haircut_sprite;
		[HideInInspector]
		public Sprite clothes_sprite;
		[HideInInspector]
		public Sprite shoulder_sprite;
		[HideInInspector]
		public Sprite glove_sprite;
		[HideInInspector]
		public Sprite shoes_sprite;
		[HideInInspector]
		public GameObject foot_effect;
		public string reserve;
		public List<EquipAttribute> basicAttributes;

		public List<EquipAttribute> weaponAdditionAttributes;
		/// <summary>
		/// Weapon categories that switch on weaponAdditionAttributes: the bonus list applies only
		/// when the paired weapon's category is listed here.
		/// </summary>
		public List<EquipCategory> weaponCategory_of_additionAttributes;
		/// <summary>
		/// Filled in InitAttribute with at most one entry per roll, cloned from the attribute
		/// manager's pools.
		/// </summary>
		private List<EquipAttribute> appendAttributes;
		/// <summary>
		/// InitAttribute uses each of the three values twice: as the weight of its band when
		/// choosing a tier, and again as the percent chance that the chosen tier yields an
		/// attribute.
		/// </summary>
		[Range(0, 100)]
		public int appendRandomAttr1;
		[Range(0, 100)]
		public int appendRandomAttr2;
		[Range(0, 100)]
		public int appendRandomAttr3;
		/// <summary>
		/// -1 means no enchant; set it through EnchantAttributeIndex so enchantAttribute is looked
		/// up together with it.
		/// </summary>
		private int enchant_attribute_index = -1;
		private EquipAttribute enchantAttribute;
		private EquipAttribute affixAttribute;

		//特效预设
		[HideInInspector]
		public GameObject fly_prefab;
		[HideInInspector]
		public GameObject special_fly_prefab;

		//装备掉落掉落

		public bool isCanDrop = true;

		[HideInInspector]
		public string skill = "";


		[HideInInspector]
		public bool isRandomSkill;

		/// <summary>
		/// Set at the start of InitAttribute so that Update rolls attributes only once.
		/// </summary>
		private bool isInit;

		//物品介绍
		public DictionaryOfGameLanguageAndString manual_intor;

		public int reward_id;

		/// <summary>
		/// Creates the append list here so the intro and total methods can read it before
		/// InitAttribute has run.
		/// </summary>
		public Equipment()
        {
			enchantAttribute = null;
			appendAttributes = new List<EquipAttribute> { };
        }
		public int EnchantAttributeIndex
		{
			get
			{
				return enchant_attribute_index;
			}
			// Only a value other than -1 looks up an attribute; DDSystem is fetched here if it is
			// not cached yet.
			set 
			{
				enchant_attribute_index = value;
				if (enchant_attribute_index != -1)
				{
					if (ddSystem == null) ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
					enchantAttribute = ddSystem.attrsMgr.GetAttrEnchantByIndex(enchant_attribute_index); 
				}
			}
		}

		public bool IsInit { get => isInit;  }


		public string GetManualIntro()
		{
			// An empty map gives an empty string; otherwise the text for the current language
			// comes back with literal backslash-n pairs turned into real line breaks.
			if (manual_intor.Count > 0)
			{
				return manual_intor[GameSettingMgr.singleton.language].Replace("\\n", "\n");
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Joins every append attribute as localized name, sign and value, each followed by three
		/// spaces.
		/// </summary>
		public string GetAppendAttributeIntro()
		{
			var lang = GameSettingMgr.singleton.language;

			string attr_str = string.Empty;
			foreach(var ap in appendAttributes)
            {
				// Cooldown reduction flips the sign for display: value 10 shows as "-10%", value
				// -5 as "+5%".
				if (ap.type == EquipAttributeType.ReductionOfCD)
				{
					attr_str += ddSystem.equipMgr.attributeTypeNameList[(int)ap.type][lang] + (ap.value > 0 ? "-" : "+") + Mathf.Abs(ap.value) + "%";
				}
				else if (ap.type == EquipAttributeType.CRITICAL)
                {
					// Critical shows a plus only for positive values and adds a percent sign: 7
					// gives "+7%", -3 gives "-3%", 0 gives "0%".
					attr_str += ddSystem.equipMgr.attributeTypeNameList[(int)ap.type][lang] + (ap.value > 0 ? "+" : string.Empty) + ap.value + "%";
				}
				else
				{
					// All other types show the plain number without a percent sign.
					attr_str += ddSystem.equipMgr.attributeTypeNameList[(int)ap.type][lang] + (ap.value > 0 ? "+" : string.Empty) + ap.value;
				}
				attr_str += "   ";
			}

			return attr_str;
		}

		/// <summary>
		/// Formats the enchant the same way as the append entries, without the trailing spaces;
		/// gives an empty string when no enchant attribute was looked up.
		/// </summary>
		public string GetEnchantAttributeIntro()
        {
			var lang = GameSettingMgr.singleton.language;
			string attr_str = string.Empty;


			if (enchantAttribute != null)
			{
				if (enchantAttribute.type == EquipAttributeType.ReductionOfCD)
                {
					attr_str += ddSystem.equipMgr.attributeTypeNameList[(int)enchantAttribute.type][lang] + (enchantAttribute.value > 0 ? "-" : "+")  + Mathf.Abs(enchantAttribute.value) + "%";
				}
                else if (enchantAttribute.type == EquipAttributeType.CRITICAL)
                {
					attr_str += ddSystem.equipMgr.attributeTypeNameList[(int)enchantAttribute.type][lang] + (enchantAttribute.value > 0 ? "+" : string.Empty) + enchantAttribute.value + "%";
				}
				else
				{
					attr_str += ddSystem.equipMgr.attributeTypeNameList[(int)enchantAttribute.type][lang] + (enchantAttribute.value > 0 ? "+" : string.Empty) + enchantAttribute.value;
				}
			}

			return attr_str;
		}

        public override string GetIntro(Hero hero = null)
		{
			var lang = GameSettingMgr.singleton.language;

			// A newline is added before formatting, and when an ActionInfo is attached its skill
			// name fills the {0} placeholder of the base text.
			string intro = base.GetIntro() + "\n";
			if (GetComponent<ActionInfo>() != null)
            {
				intro = string.Format(intro, GetComponent<ActionInfo>().GetSkillName);
			}

			string append_intro_str = string.Empty;
			if (appendAttributes.Count > 0)
            {
				// The append section is wrapped in a yellow rich-text tag and starts with the
				// manager's localized heading.
				append_intro_str = "<color=yellow>" + ddSystem.equipMgr.appendAttributeIntro[lang];
				append_intro_str += GetAppendAttributeIntro();
				append_intro_str += "</color>";
			}

			string enchant_intro_str = string.Empty;
			// This checks the index rather than the looked-up attribute; the purple block ends
			// with its own newline.
			if (enchant_attribute_index != -1)
			{
				enchant_intro_str = "<color=purple>";
				enchant_intro_str += GetEnchantAttributeIntro();
				enchant_intro_str += "</color>\n";
			}

			return intro + append_intro_str + enchant_intro_str;
        }

        protected override void Start()
        {
            base.Start();
			PickUpOrder = ItemPickUpOrder.Equip;
			// Registers this item's name with the equipment manager when it spawns.
			ddSystem.equipMgr.AddSpwanEquip(itemName);
		}

		protected override void Update()
        {
			// Nothing runs, not even the base update, until the photon view is active.
			if (!this.photonView.isActived)
				return;

            base.Update();

			// A seed of zero counts as not yet set, so the roll waits for a nonzero Sync_Seed;
			// isInit then prevents repeats.
			if (!isInit && Sync_Seed != 0)
            {
				InitAttribute();
			}
        }

        public override bool PickUpOnLocal(int player_id)
        {
            if (!base.PickUpOnLocal(player_id))
            {
				return false;
            }
			// The pickup sound plays only when the base pickup succeeded.
			ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_equip.ToString(), false, false, true);
			return true;
        }

		/// <summary>
		/// Every draw comes from Sync_Seed, so the same seed gives the same attribute and skill;
		/// the global random state is saved first and put back at the end so other random users
		/// keep their sequence.
		/// </summary>
		private void InitAttribute()
        {
			isInit = true;

			//增加保存旧Unity.UnityEngine.Random.Rando的seed，创建新的seed
			Random.State oldState = Random.state;
			Random.InitState(Sync_Seed);
			if (ddSystem == null) ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

			AttributesMgr attrMgr = ddSystem.attrsMgr;


			appendAttributes.Clear();
			//词条总概率
			int total_prop = appendRandomAttr1 + appendRandomAttr2 + appendRandomAttr3;
			// This is a two-step roll. With weights 10, 30 and 60 the total is 100; a draw of 25
			// falls in the second band [10, 40), and a second draw below 30 then adds a tier-2
			// attribute. If all weights are 0, Range(0, 0) returns 0, the last branch runs, and
			// its 0% chance adds nothing.
			int random_total = Random.Range(0, total_prop);
			if (random_total < appendRandomAttr1)
            {
				int prop = Random.Range(0, 100);
				if (prop < appendRandomAttr1)
                {
					EquipAttribute ap = attrMgr.getRandomAttrRare1();
					appendAttributes.Add(ap.clone());
                }
            }
			else if (random_total >= appendRandomAttr1 && random_total < appendRandomAttr1 + appendRandomAttr2)
			{
				int prop = Random.Range(0, 100);
				if (prop < appendRandomAttr2)
				{
					EquipAttribute ap = attrMgr.getRandomAttrRare2();
					appendAttributes.Add(ap.clone());
				}
			}
			else
			{
				int prop = Random.Range(0, 100);
				if (prop < appendRandomAttr3)
				{
					EquipAttribute ap = attrMgr.getRandomAttrRare3();
					appendAttributes.Add(ap.clone());
				}
			}

            if (type == EquipType.WEAPON)
            {
                //附加技能
                List<ActionInfo> skillList = ddSystem.actionMgr.GetSkillListByType(this.category);

				if (isRandomSkill)
                {
					List<ActionInfo> skillList2 = new List<ActionInfo>(skillList);
					// The loop walks backwards so that RemoveAt doesn't shift entries not yet
					// checked. Names with the listed fragments are dropped only from the random
					// pool; the full list is still searched below.
					for (int i = skillList2.Count - 1; i >= 0; i--)
                    {
                        if (skillList2[i].name.Contains("Transform")||
							skillList2[i].name.Contains("Divider") ||
							skillList2[i].name.Contains("Thrower") ||
							skillList2[i].name.Contains("Summon_SoulSpider") ||
							skillList2[i].name.Contains("banana") || skillList2[i].name.Contains("Banana") ||
							skillList2[i].name.Contains("skull") || skillList2[i].name.Contains("Skull"))
                        {
							skillList2.RemoveAt(i);
						}
                    }


					if (skillList2 != null && skillList2.Count > 0)
					{
						// Reseeds with the seed's last digit, so 1234 gives 4; in C# a negative
						// seed gives a negative remainder.
						int seed_child = Sync_Seed % 10;
						Random.InitState(seed_child);
						int index = Random.Range(0, skillList2.Count);
						ActionInfo skill_info = skillList2[index];
						skill = skill_info.gameObject.name;
					}
					
				}

				// Finds the chosen skill by name in the full category list and adds the first
				// match as a new ActionInfo cloned from it, exposed through AttachedSkill.
				if (skill != " ")
				{
					foreach (var skill_info in skillList)
					{
						if (skill_info.name.Equals(skill))
						{
							AttachedSkill=this.gameObject.AddComponent<ActionInfo>();
							AttachedSkill.Clone(skill_info, true);
							break;
						}
					}
                }
            }

			//还原unity.UnityEngine.Random.Random的seed
			Random.state = oldState;
		}

		public ActionInfo AttachedSkill { get; protected set; }

		/// <summary>
		/// Clears the append list and removes the current ActionInfo, then rolls again from the
		/// same Sync_Seed.
		/// </summary>
		public void ReInitAttribute()
        {
			appendAttributes.Clear();

			Destroy(GetComponent<ActionInfo>());
			InitAttribute();
		}

		/// <summary>
		/// Attaches the skill named in skill with no random pick and without setting AttachedSkill;
		/// DDSystem is fetched again on every call.
		/// </summary>
		public void InitSkill()
		{
			if (skill != " ")
			{
				ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

				//附加技能
				List<ActionInfo> skillList = ddSystem.actionMgr.GetSkillListByType(this.category);
				foreach (var skill_info in skillList)
				{
					if (skill_info.name.Equals(skill))
					{
						this.gameObject.AddComponent<ActionInfo>().Clone(skill_info, true);
						break;
					}
				}

			}
		}

		public override void UseItem(int seed)
		{
			base.UseItem(seed);

			// Armor and weapons go to the owner's matching change method; SPECIAL items do nothing
			// beyond the base use.
			switch (type)
			{
                case EquipType.ARMOR:
                    owner.ChangeArmor(this);
                    break;
                case EquipType.WEAPON:
					owner.ChangeWeapon(this);
                    break;
			}
		}

		/// <summary>
		/// Collects the append attributes and any current enchant into an exclusion list and asks
		/// the attribute manager for an enchant index. The result is assigned through
		/// EnchantAttributeIndex so that the setter looks up the attribute.
		/// </summary>
		public void EnchantEquip()
        {
			//取出现有的附加属性
			List<EquipAttribute> ignore_attr = new List<EquipAttribute>(appendAttributes);
			if(enchantAttribute != null)
            {
				ignore_attr.Add(enchantAttribute);
            }

			//随机一个属性
			int index = ddSystem.attrsMgr.getRandomAttrEnchantIndexExcept(ignore_attr);
			EnchantAttributeIndex = index;

		}


		/// <summary>
		/// Adds up every source of the given type: basic ATTACK 5, append ATTACK 3 and enchant
		/// ATTACK 2 give 10, plus the affix value unless isUseAffix is false.
		/// </summary>
		public int getValueForAttrType(EquipAttributeType type,bool isUseSpAffix=false, bool isUseAffix = true)
		{
			int attrValue = 0;
			foreach (var ap in basicAttributes)
			{
				if (ap.type == type)
					attrValue += ap.value;
			}
			foreach (var ap in appendAttributes)
			{
				if (ap.type == type)
					attrValue += ap.value;
			}

			// Armor adds its weapon-pairing bonuses only when it has an owner holding a weapon
			// whose category is listed; weapons never add them here.
			if (this.type == EquipType.ARMOR && owner != null && owner.Weapon != null && weaponCategory_of_additionAttributes.Contains(owner.Weapon.category))
			{
				foreach (var ap in weaponAdditionAttributes)
				{
					if (ap.type == type)
						attrValue += ap.value;
				}
			}

			if (enchantAttribute!=null && enchantAttribute.type == type)
            {
				attrValue += enchantAttribute.value;
            }

			if (isUseAffix)
			{
				attrValue += getValueForAttrType_Affix(type, isUseSpAffix);
			}

			return attrValue;
		}

		/// <summary>
		/// Unlike getValueForAttrType, this returns only the first matching bonus value. A weapon
		/// reads the given armor's lists using its own category; any other type reads its own lists
		/// using the given weapon's category. A null partner gives 0.
		/// </summary>
		public int GetWeaponAdditionAttributes(EquipAttributeType type,Equipment weapon,Equipment armor)
        {
			if(this.type== EquipType.WEAPON)
            {
				if (armor == null)
					return 0;
				if (armor.weaponCategory_of_additionAttributes.Contains(this.category))
				{
					foreach (var ap in armor.weaponAdditionAttributes)
					{
						if (ap.type == type)
							return ap.value;
					}
				}
			}
			else
            {
				if (weapon == null)
					return 0;

				if (weaponCategory_of_additionAttributes.Contains(weapon.category))
				{
					foreach (var ap in weaponAdditionAttributes)
					{
						if (ap.type == type)
							return ap.value;
					}
				}
			}

			return 0;
		}

		public int getValueForAttrType_Affix(EquipAttributeType type, bool isUseSpAffix)
		{
			// Affix values count only in PVE, and only when the type matches and CanUseAffix
			// allows it.
			if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
				return 0;
			//PVE才读取词条
			if(affixAttribute != null && affixAttribute.type == type && CanUseAffix(isUseSpAffix))
			{
				return affixAttribute.value;
			}

			return 0;
		}

		/// <summary>
		/// Armor gets no affix once a special affix is in use; weapons and SPECIAL items always
		/// pass.
		/// </summary>
		private bool CanUseAffix(bool isUseSpAffix)
        {
			//如果已经使用了特殊词条 如果该装备是防具 则不返回任何词条
			if (type == EquipType.ARMOR&&isUseSpAffix)
				return false;
			return true;
		}

		public enum EquipType
		{
			WEAPON,
			ARMOR,
			SPECIAL
		}

		public enum EquipCategory
		{
			TWO_HANDED_MELEE,
			SINGLE_HANDED_MELEE,
			STAFF,
			LIGHT,
			NORMAL,
			HEAVY,
			//可修改代码得到更多分类
			GUN,
			SPEAR,
			Dual_Sword,
			Bow,
			Music
		}

		[Serializable]
		public class EquipAttribute
		{
			public EquipAttributeType type;
			public int value;
			public string reserve;
			//该词条在词条表中的下标
			[HideInInspector]
			public int index;

			public EquipAttribute()
            {

            }
			/// <summary>
			/// Copies type, value and reserve; index is not copied and stays 0 in the clone.
			/// </summary>
			public EquipAttribute clone()
			{
				return new EquipAttribute { type = this.type, value = this.value, reserve = this.reserve };
			}
		}

		/// <summary>
		/// Keep this order: the integer value of each entry indexes equipMgr.attributeTypeNameList
		/// in the intro methods.
		/// </summary>
		public enum EquipAttributeType
		{
			ATTACK,
			DEFENCE,
			HP,
			CRITICAL,
			ReductionOfCD,
			Speed,
			AnimSpeed,
		}
	}

}
