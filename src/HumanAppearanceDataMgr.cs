/*
 * Holds the sprite, colour and outfit pools for human looks and draws from them with
 * UnityEngine.Random, so results follow whatever seed the caller set; HumanAppearance seeds it
 * with DNA first. Fixed percentage rolls pick skin, sex, helmet and outfit, while the face feature
 * chances are editable fields. SkinColorSprite, NpcHelmet and NpcCloth are serializable entries
 * for Inspector lists. HumanAppearanceSpriteData carries the same pools without hair colours or
 * any pick logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	//游戏中可能出现的肤色(三种)
	public enum SkinColor
	{
		Yellow, White, Brown
	}

	[System.Serializable]
	public class SkinColorSprite
	{
		/// <summary>
		/// 肤色枚举
		/// </summary>
		public SkinColor color;
		/// <summary>
		/// 头图
		/// </summary>
		public Sprite head;
		/// <summary>
		/// 身体图
		/// </summary>
		public Sprite body;
		/// <summary>
		/// 手图
		/// </summary>
		public Sprite hand;
	}

	[System.Serializable]
	public class NpcHelmet
	{
		/// <summary>
		/// Npc所穿戴的头盔
		/// </summary>
		public Sprite helmet;
		/// <summary>
		/// helmet染色
		/// </summary>
		public Color helmet_color;
		/// <summary>
		/// 头盔配套的发型
		/// </summary>
		public Sprite hair;
	}

	/// <summary>
	/// Npc所穿服装
	/// </summary>
	[System.Serializable]
	public class NpcCloth
	{
		/// <summary>
		/// 贴图
		/// </summary>
		public Sprite cloth;
		/// <summary>
		/// 贴图颜色
		/// </summary>
		public Color cloth_color;
	}

	/// <summary>
	/// 人物外表数据管理，按概率随机外表
	/// </summary>
	public class HumanAppearanceDataMgr : MonoBehaviour
	{
		public List<Color> hair_color;
		public List<Sprite> man_haircuts;
		public List<Sprite> man_eyes;
		public List<Sprite> man_faceFeature;
		public List<SkinColorSprite> man_skin_sprites;
		public List<Sprite> woman_haircuts;
		public List<Sprite> woman_eyes;
		public List<Sprite> woman_faceFeature;
		public List<SkinColorSprite> woman_skin_sprites;
		public List<NpcHelmet> npc_helmets;
		public List<NpcCloth> npc_clothes;

		/// <summary>
		/// 男性有胡须的概率(百分比)
		/// </summary>
		public int man_FaceFeature_prob = 50;
		/// <summary>
		/// 女性有面部特征的概率(百分比)
		/// </summary>
		public int woman_FaceFeature_prob = 50;

		public Sprite getRandomSprite(List<Sprite> appearance)
		{
			// The int overload of Random.Range excludes the upper bound, so the index runs from 0
			// to Count-1 with equal chances. On an empty list it returns 0, and the indexer
			// throws.
			int index = Random.Range(0, appearance.Count);
			Sprite sprite = appearance[index];
			return sprite;
		}

		public bool isManHasFaceFeature()
		{
			// The roll is 0 to 99, so the chance is exactly man_FaceFeature_prob percent: 0 gives
			// never, 100 or more always.
			int roll = Random.Range(0, 100);
			if (roll < man_FaceFeature_prob)
			{
				return true;
			}
			return false;
		}

		public bool isWomanHasFaceFeature()
		{
			int roll = Random.Range(0, 100);
			if (roll < woman_FaceFeature_prob)
			{
				return true;
			}
			return false;
		}

		public SkinColorSprite getSkinSpriteBySkinColor(Sex sex, SkinColor skin)
		{
			List<SkinColorSprite> sprites = null;
			// Any sex other than MALE uses the woman list. The first entry whose color matches is
			// returned, or null when none matches.
			if (sex == Sex.MALE)
			{
				sprites = man_skin_sprites;
			}
			else
			{
				sprites = woman_skin_sprites;
			}
			foreach (SkinColorSprite sprite in sprites)
			{
				if (sprite.color == skin)
				{
					return sprite;
				}
			}
			return null;
		}

		public SkinColor getRandomSkinColor()
		{
			int yellow_prob = 40;
			int white_prob = 30;
			int brown_prob = 30;
			// Example: rolls 0-39 give Yellow, 40-69 White, 70-99 Brown; the last return is
			// reached only if the three chances sum below 100.
			int roll = Random.Range(0, 100);
			if (roll < yellow_prob)
			{
				return SkinColor.Yellow;
			}
			if (roll < yellow_prob + white_prob)
			{
				return SkinColor.White;
			}
			if (roll < yellow_prob + white_prob + brown_prob)
			{
				return SkinColor.Brown;
			}
			return SkinColor.Yellow;
		}

		public Sex getRandomSex()
		{
			int male_prob = 75;
			// Rolls 0-74 give MALE and 75-99 FEMALE, a 75 percent male chance.
			int roll = Random.Range(0, 100);
			if (roll < male_prob)
			{
				return Sex.MALE;
			}
			return Sex.FEMALE;
		}

		public Color getRandomHairColor()
		{
			int index = Random.Range(0, hair_color.Count);
			return hair_color[index];
		}

		public NpcHelmet getRandomNpcHelmet()
		{
			int helmet_prob = 50;
			// Half the time returns null, meaning no helmet; otherwise a uniform pick from
			// npc_helmets.
			int roll = Random.Range(0, 100);
			if (roll < helmet_prob)
			{
				int index = Random.Range(0, npc_helmets.Count);
				return npc_helmets[index];
			}
			return null;
		}

		public NpcCloth GetRandomNpcCloth()
		{
			int cloth_prob = 50;
			// A failed roll returns the first outfit instead of null, so the first entry gains
			// that half on top of its share. With 4 outfits it comes up 50 + 12.5 = 62.5 percent.
			int roll = Random.Range(0, 100);
			if (roll < cloth_prob)
			{
				int index = Random.Range(0, npc_clothes.Count);
				return npc_clothes[index];
			}
			return npc_clothes[0];
		}
	}

	/// <summary>
	/// 　在prefab的HumanAppearanceSpriteData脚本中挂载　　 初始化外表所需要的贴图资源
	/// </summary>
	public class HumanAppearanceSpriteData : MonoBehaviour
	{
		/// <summary>
		/// 男性发型组
		/// </summary>
		public List<Sprite> man_haircuts;
		/// <summary>
		/// 男性眼睛样式组
		/// </summary>
		public List<Sprite> man_eyes;
		/// <summary>
		/// 男性胡须样式组
		/// </summary>
		public List<Sprite> man_faceFeature;
		/// <summary>
		/// 男性皮肤颜色组
		/// </summary>
		public List<SkinColorSprite> man_skin_sprites;
		/// <summary>
		/// 女性发型样式组
		/// </summary>
		public List<Sprite> woman_haircuts;
		/// <summary>
		/// 女性眼睛样式组
		/// </summary>
		public List<Sprite> woman_eyes;
		/// <summary>
		/// 女性面部特征组
		/// </summary>
		public List<Sprite> woman_faceFeature;
		/// <summary>
		/// 女性皮肤颜色组
		/// </summary>
		public List<SkinColorSprite> woman_skin_sprites;
		/// <summary>
		/// Npc头盔组
		/// </summary>
		public List<NpcHelmet> npc_helmets;
		/// <summary>
		/// 衣着样式组
		/// </summary>
		public List<NpcCloth> npc_clothes;
	}
}
