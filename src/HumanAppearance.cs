/*
 * Builds a human character's look from a seed and swaps its equipment sprites. Awake finds the
 * body parts by fixed child paths under noumenon. Start takes the DDSystem and this object's
 * Entity. Update waits until the Photon view is active and the entity has a nonzero sync seed. It
 * then reduces that seed once to a DNA value from 0 to 999 and seeds Unity's random generator with
 * it, so every client draws the same sex, skin, hair, eyes and face feature. Unity's global random
 * state is saved and restored around each build.
 */
using UnityEngine;

namespace Solvenex
{
	public class HumanAppearance : Photon.MonoBehaviour
	{
		public Sex sex;

		public SkinColor skinColor;

		public Color hair_color;

		//随机服装开关（过场剧情片段中该开关恒定为false）
		public bool isClothesRandom = false;

		/// <summary>
		/// -1 until a look is built; afterwards 0 to 999, the value passed to Random.InitState.
		/// </summary>
		[System.NonSerialized]
		public int DNA = -1;

		/// <summary>
		/// 随机性别开关
		/// </summary>
		public bool isSexRandom = true;
		/// <summary>
		/// 随机眼睛样式开关
		/// </summary>
		public bool random_eyes = true;
		/// <summary>
		/// 随机发型开关
		/// </summary>
		public bool random_hair = true;
		/// <summary>
		/// 随机胡须开关
		/// </summary>
		public bool random_faceFeature = true;
		/// <summary>
		/// 肤色随机
		/// </summary>
		public bool isSkinColorRandom = true;
		/// <summary>
		/// 随机头发颜色开关
		/// </summary>
		public bool isHairColorRandom = true;

		/// <summary>
		/// Body part transforms looked up once in Awake; each is null when the prefab has no child
		/// at that path.
		/// </summary>
		protected Transform eyes;
		protected Transform faceFeature;
		protected Transform head;
		protected Transform body;
		protected Transform shoulder;
		protected Transform Lhand;
		protected Transform Rhand;
		protected Transform lWeapon;
		protected Transform rWeapon;
		protected Transform hair;
		protected Transform helmet;
		protected Transform clothes;
		protected Transform Lfoot;
		protected Transform Rfoot;
		protected DDSystem ddSystem;
		protected SkinColorSprite skinSprite;
		/// <summary>
		/// Hair sprite settled when the look was built; changeArmor puts it back when the armour
		/// brings no hair of its own.
		/// </summary>
		protected Sprite initialHairSprite;

		/// <summary>
		/// 是否应该初始化装扮
		/// </summary>
		private bool isSetupAppearance;

		/// <summary>
		/// 实体所绑定的EntityCreature
		/// </summary>
		private Entity creature;

		/// <summary>
		/// The lookups run in Awake so the parts are ready before Start and before any outside call
		/// to the change methods.
		/// </summary>
		protected virtual void Awake()
		{
			eyes = transform.Find("noumenon/body/head/eyes");
			faceFeature = transform.Find("noumenon/body/head/faceFeature");
			head = transform.Find("noumenon/body/head");
			body = transform.Find("noumenon/body");
			shoulder = transform.Find("noumenon/body/shoulderArmor");
			Lhand = transform.Find("noumenon/Lhand");
			Rhand = transform.Find("noumenon/Rhand/");
			lWeapon = transform.Find("noumenon/Lhand/Lweapon");
			rWeapon = transform.Find("noumenon/Rhand/Rweapon");
			hair = transform.Find("noumenon/body/head/hair");
			helmet = transform.Find("noumenon/body/head/helmet");
			clothes = transform.Find("noumenon/body/clothes");
			Lfoot = transform.Find("noumenon/Lfoot");
			Rfoot = transform.Find("noumenon/Rfoot");
		}

		/// <summary>
		/// Takes DDSystem from the scene object named system unless it is already set, and the
		/// Entity whose seed drives the look.
		/// </summary>
		protected virtual void Start()
		{
			if (ddSystem == null)
			{
				ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			}
			creature = GetComponent<Entity>();
		}

		protected virtual void Update()
		{
			if (photonView == null)
			{
				return;
			}
			if (photonView.isActived == false)
			{
				return;
			}
			if (creature == null)
			{
				return;
			}
			// A seed of 0 means not yet synced; the flag makes the build happen only once.
			if (isSetupAppearance == false && creature.Sync_Seed != 0)
			{
				isSetupAppearance = true;
				// setupAppearance reseeds the shared generator with DNA, so its state is saved and
				// restored to leave other random draws unaffected.
				var rnd_seed = Random.state;
				setupDNA();
				setupAppearance();
				Random.state = rnd_seed;
			}
		}

		protected virtual void setupDNA()
		{
			// Example: seed 123456 gives 456; seed -2047 gives -47 in C#, and Abs makes it 47.
			DNA = Mathf.Abs(creature.Sync_Seed % 1000);
		}

		/// <summary>
		/// Rebuilds from a new seed at once, reduced as in setupDNA. It leaves isSetupAppearance
		/// unchanged, so if Update has not built yet it may still build later from the entity's
		/// seed.
		/// </summary>
		public void ResetAppearent(int seed)
		{
			DNA = Mathf.Abs(seed % 1000);
			var rnd_seed = Random.state;
			setupAppearance();
			Random.state = rnd_seed;
		}

		/// <summary>
		/// Returns quietly if the system object, DDSystem or its manager is missing. Otherwise it
		/// draws in a fixed order: sex, skin, hair colour, then eyes, hair and face feature. Each
		/// switched-off draw shifts the ones after it, so the same DNA gives the same look only
		/// while the order and the switches match.
		/// </summary>
		protected virtual void setupAppearance()
		{
			var system = GameObject.Find("system");
			if (system == null)
			{
				return;
			}
			if (ddSystem == null)
			{
				ddSystem = system.GetComponent<DDSystem>();
			}
			if (ddSystem == null)
			{
				return;
			}
			if (ddSystem.humanAppearanceMgr == null)
			{
				return;
			}

			//根据DNA随机种子,   同步人物装扮信息
			Random.InitState(DNA);
			//随机性别开关为真时生成随机性别，否则使用固定性别
			if (isSexRandom)
			{
				sex = ddSystem.humanAppearanceMgr.getRandomSex();
			}

			if (isSkinColorRandom)
			{
				skinColor = ddSystem.humanAppearanceMgr.getRandomSkinColor();
			}
			// Looked up after sex and skin are both settled, whether they were drawn or fixed; a
			// null result leaves head, body and hands unchanged below.
			skinSprite = ddSystem.humanAppearanceMgr.getSkinSpriteBySkinColor(sex, skinColor);

			//随机头发颜色随机开关为true情况下，根据DNA种子生成的范围在头发颜色种类内随机生成头发颜色
			if (isHairColorRandom)
			{
				hair_color = ddSystem.humanAppearanceMgr.getRandomHairColor();
			}
			//男性情况下根据DNA种子随机生成的生成胡须开关，眼睛样式，发型样式
			if (sex == Sex.MALE)
			{
				if (random_eyes && null != eyes)
				{
					eyes.GetComponent<SpriteRenderer>().sprite = ddSystem.humanAppearanceMgr.getRandomSprite(ddSystem.humanAppearanceMgr.man_eyes);
				}
				// When hair is not drawn, the prefab's current hair sprite becomes the one to
				// restore later.
				if (random_hair && null != hair)
				{
					initialHairSprite = ddSystem.humanAppearanceMgr.getRandomSprite(ddSystem.humanAppearanceMgr.man_haircuts);
					hair.GetComponent<SpriteRenderer>().sprite = initialHairSprite;
				}
				else if (null != hair)
				{
					initialHairSprite = hair.GetComponent<SpriteRenderer>().sprite;
				}
				if (random_faceFeature && null != faceFeature)
				{
					// The chance roll consumes one draw, and a success one more for the sprite; a
					// failed roll clears the face feature.
					if (ddSystem.humanAppearanceMgr.isManHasFaceFeature())
					{
						faceFeature.GetComponent<SpriteRenderer>().sprite = ddSystem.humanAppearanceMgr.getRandomSprite(ddSystem.humanAppearanceMgr.man_faceFeature);
						faceFeature.GetComponent<SpriteRenderer>().color = hair_color;
					}
					else
					{
						faceFeature.GetComponent<SpriteRenderer>().sprite = null;
					}
				}
			}
			//女性情况下根据DNA种子随机生成的生成胡须开关，眼睛样式，发型样式
			else if (sex == Sex.FEMALE)
			{
				if (random_eyes && null != eyes)
				{
					eyes.GetComponent<SpriteRenderer>().sprite = ddSystem.humanAppearanceMgr.getRandomSprite(ddSystem.humanAppearanceMgr.woman_eyes);
				}
				if (random_hair && null != hair)
				{
					initialHairSprite = ddSystem.humanAppearanceMgr.getRandomSprite(ddSystem.humanAppearanceMgr.woman_haircuts);
					hair.GetComponent<SpriteRenderer>().sprite = initialHairSprite;
				}
				else if (null != hair)
				{
					initialHairSprite = hair.GetComponent<SpriteRenderer>().sprite;
				}
				if (random_faceFeature && null != faceFeature)
				{
					if (ddSystem.humanAppearanceMgr.isWomanHasFaceFeature())
					{
						faceFeature.GetComponent<SpriteRenderer>().sprite = ddSystem.humanAppearanceMgr.getRandomSprite(ddSystem.humanAppearanceMgr.woman_faceFeature);
						faceFeature.GetComponent<SpriteRenderer>().color = hair_color;
					}
					else
					{
						faceFeature.GetComponent<SpriteRenderer>().sprite = null;
					}
				}
			}

			//skinSprite不为空时确定头、身体、手的贴图
			if (skinSprite != null)
			{
				if (null != head)
				{
					head.GetComponent<SpriteRenderer>().sprite = skinSprite.head;
				}
				if (null != body)
				{
					body.GetComponent<SpriteRenderer>().sprite = skinSprite.body;
				}
				if (null != Lhand)
				{
					Lhand.GetComponent<SpriteRenderer>().sprite = skinSprite.hand;
				}
				if (null != Rhand)
				{
					Rhand.GetComponent<SpriteRenderer>().sprite = skinSprite.hand;
				}
			}

			//头发颜色随机开关为真时，若发型非空则根据DNA生成的随机值确定头发颜色
			if (isHairColorRandom && null != hair)
			{
				hair.GetComponent<SpriteRenderer>().color = hair_color;
			}

			//随机Npc服装
			if (isClothesRandom && null != clothes)
			{
				NpcCloth npcCloth = ddSystem.humanAppearanceMgr.GetRandomNpcCloth();
				clothes.GetComponent<SpriteRenderer>().sprite = npcCloth.cloth;
				clothes.GetComponent<SpriteRenderer>().color = npcCloth.cloth_color;
			}
		}

		/// <summary>
		/// 更换武器
		/// </summary>
		public void changeWeapon(GameObject main_hand_prefab, GameObject off_hand_prefab)
		{
			//1.删掉左武器children
			for (var i = 0; i < lWeapon.childCount; ++i)
			{
				// Children whose names contain Leffect are kept across weapon changes. Destroy
				// takes effect at the end of the frame, so childCount stays fixed and the index
				// loop still visits every child.
				var child = lWeapon.GetChild(i);
				if (!child.name.Contains("Leffect"))
				{
					Destroy(child.gameObject);
				}
			}
			//2.删掉右武器children
			for (var i = 0; i < rWeapon.childCount; ++i)
			{
				var child = rWeapon.GetChild(i);
				if (!child.name.Contains("Reffect"))
				{
					Destroy(child.gameObject);
				}
			}

			//3.instantiate右手武器,設置位置
			if (null != main_hand_prefab)
			{
				GameObject right = Instantiate(main_hand_prefab);
				// Removes the suffix Instantiate adds, so the weapon carries the prefab's name.
				right.transform.name = right.transform.name.Replace("(Clone)", string.Empty);
				right.transform.parent = rWeapon;
				// Centres the weapon on the hand anchor in x and y but keeps the prefab's z depth;
				// scale and local rotation are also copied from the prefab.
				Vector3 pos = right.transform.localPosition;
				pos.x = 0;
				pos.y = 0;
				pos.z = main_hand_prefab.transform.localPosition.z;
				right.transform.localPosition = pos;
				right.transform.rotation = right.transform.parent.rotation;
				right.transform.localScale = main_hand_prefab.transform.localScale;
				right.transform.localRotation = main_hand_prefab.transform.localRotation;
				if (right.transform.Find("particle") != null)
				{
					right.transform.Find("particle").gameObject.SetActive(false);
				}
				//设置角色weaponImbue_rHand引用武器上挂载脚本weaponImbue
				if (GetComponent<HeroBase>() != null)
				{
					GetComponent<HeroBase>().weaponImbue_rHand = right.GetComponent<WeaponImbue>();
				}
			}

			//4.instantiate左手武器,設置位置
			if (null != off_hand_prefab)
			{
				GameObject left = Instantiate(off_hand_prefab);
				left.transform.name = left.transform.name.Replace("(Clone)", string.Empty);
				left.transform.parent = lWeapon;
				Vector3 pos = left.transform.localPosition;
				pos.x = 0;
				pos.y = 0;
				pos.z = off_hand_prefab.transform.localPosition.z;
				left.transform.localPosition = pos;
				left.transform.rotation = left.transform.parent.rotation;
				left.transform.localScale = off_hand_prefab.transform.localScale;
				left.transform.localRotation = off_hand_prefab.transform.localRotation;
				//设置角色weaponImbue_lHand引用武器上挂载脚本weaponImbue
				if (GetComponent<HeroBase>() != null)
				{
					GetComponent<HeroBase>().weaponImbue_lHand = left.GetComponent<WeaponImbue>();
				}
			}
		}

		/// <summary>
		/// Helmet, clothes and shoulder take the given sprites as they are, so null clears them.
		/// For a null argument, hair falls back to initialHairSprite and hands to the skin hand
		/// sprite, while feet keep their current sprite.
		/// </summary>
		public void changeArmor(Sprite helmet_sprite, Sprite clothes_sprite, Sprite shoulder_sprite, Sprite haircut_sprite, Sprite hand_sprite, Sprite foot_sprite)
		{
			helmet.GetComponent<SpriteRenderer>().sprite = helmet_sprite;
			clothes.GetComponent<SpriteRenderer>().sprite = clothes_sprite;
			if (null != haircut_sprite)//如果盔甲配产头发，则替换为盔甲自己的头发
			{
				hair.GetComponent<SpriteRenderer>().sprite = haircut_sprite;
			}
			else if (initialHairSprite != null)
			{
				hair.GetComponent<SpriteRenderer>().sprite = initialHairSprite;
			}

			if (null != hand_sprite)
			{
				Lhand.GetComponent<SpriteRenderer>().sprite = hand_sprite;
				Rhand.GetComponent<SpriteRenderer>().sprite = hand_sprite;
			}
			else if (skinSprite != null)
			{
				Lhand.GetComponent<SpriteRenderer>().sprite = skinSprite.hand;
				Rhand.GetComponent<SpriteRenderer>().sprite = skinSprite.hand;
			}

			if (null != foot_sprite)
			{
				Lfoot.GetComponent<SpriteRenderer>().sprite = foot_sprite;
				Rfoot.GetComponent<SpriteRenderer>().sprite = foot_sprite;
			}

			if (null != shoulder)
			{
				shoulder.GetComponent<SpriteRenderer>().sprite = shoulder_sprite;
			}
		}

		//显示发型
		public void showHair()
		{
			hair.gameObject.SetActive(true);
		}

		//隐藏发型
		public void hideHair()
		{
			hair.gameObject.SetActive(false);
		}

		/// <summary>
		/// Also tints the face feature and stores the colour in hair_color; a later build
		/// overwrites it only when hair colour is random.
		/// </summary>
		public void ChangeHairColor(Color hairColor)
		{
			hair.GetComponent<SpriteRenderer>().color = hairColor;
			faceFeature.GetComponent<SpriteRenderer>().color = hairColor;
			hair_color = hairColor;
			//头像变化
			SendMessage("ChangeheadPortrait", SendMessageOptions.DontRequireReceiver);
		}

		private void CmdChangeAppearance(int dna)
		{
			// Builds the look at once with the new DNA; setting the flag keeps Update from
			// replacing it with the seed.
			isSetupAppearance = true;
			DNA = dna;
			var rnd_seed = Random.state;
			setupAppearance();
			Random.state = rnd_seed;
		}

		/// <summary>
		/// Toggles every child under both weapon anchors, effect children included; EntityHide uses
		/// this pair for heroes.
		/// </summary>
		public void ShowWeapon()
		{
			if (lWeapon != null)
			{
				for (var i = 0; i < lWeapon.childCount; i++)
				{
					lWeapon.GetChild(i).gameObject.SetActive(true);
				}
			}

			if (rWeapon != null)
			{
				for (var i = 0; i < rWeapon.childCount; i++)
				{
					rWeapon.GetChild(i).gameObject.SetActive(true);
				}
			}
		}

		public void HideWeapon()
		{
			if (lWeapon != null)
			{
				for (var i = 0; i < lWeapon.childCount; i++)
				{
					lWeapon.GetChild(i).gameObject.SetActive(false);
				}
			}

			if (rWeapon != null)
			{
				for (var i = 0; i < rWeapon.childCount; i++)
				{
					rWeapon.GetChild(i).gameObject.SetActive(false);
				}
			}
		}

		public void ShowHelmet()
		{
			helmet.gameObject.SetActive(true);
		}

		public void HideHelmet()
		{
			helmet.gameObject.SetActive(false);
		}

		/// <summary>
		/// 重置武器坐标初始值
		/// </summary>
		public void ResetWeaponPos()
		{
			// Only x and y are zeroed; each anchor keeps its z depth.
			Vector3 pos = lWeapon.localPosition;
			pos.x = 0;
			pos.y = 0;
			lWeapon.localPosition = pos;
			pos = rWeapon.localPosition;
			pos.x = 0;
			pos.y = 0;
			rWeapon.localPosition = pos;
		}
	}
}
