/*
 * When it initialises, turns on the hero's weapon effect and lays a fixed grid of burning ground
 * effects in front of the hero's starting position. Each effect is fetched by name from the
 * effects manager. It gets a DamageInfo with a per-frame damage and a burn debuff taken from the
 * hero's attack. The weapon effect is switched off again in OnDestroy, and destroy_timer is set to
 * one second right after the cast.
 */
using UnityEngine;

namespace Solvenex
{
	public class Skill_DragonBreathBullet : ExtraObjInNet
	{
		//声明默认伤害
		public float frameDamageFactor = 0.1f;

		//发送起始位置
		Vector3 startPosition = Vector3.zero;

	
		//声明每一个的间距
		float frameSpacing = 0.8f;

		//行列的数目
		const int frameRowNum = 5;

		//单个点燃特效的名称
		public string groundFrameEffectName = "ignition_fire_burstCharge";

		//不同工具的名称不同名称
		public string weaponPath = "noumenon/Rhand/Rweapon";
		//武器身上的特效名称
		public string weaponEffectPath = "skillEffect";

		Transform weaponEffect;
		//The damage for every frame
		private int frameDamage = 1;

		protected override void Start()
		{
			base.Start();
		}

		protected override void InitExtraObj()
		{
			base.InitExtraObj();
			startPosition = OwnerHero.transform.position;

			//因为英雄发射技能的时候，已经将武器切换成了技能的特效
			weaponEffect = FindEffectTransform(weaponPath, weaponEffectPath);
			//计算出来frame的damage
			frameDamage = (int)(OwnerHero.propertiesInspector.attack * frameDamageFactor);
			destroy_timer = 1f;
			SetOnFire();
		}

		protected override void Update()
		{
			base.Update();
		}

		protected override void OnDestroy()
		{
			if (weaponEffect != null)
			{
				weaponEffect.gameObject.SetActive(false);
			}
			base.OnDestroy();
		}
		//设置每一个帧的特效
		void SetOnFire()
		{
			// If a dependency or the weapon effect is missing, the whole pattern is skipped and no
			// ground effects appear.
			if (ddSystem == null || OwnerHero == null)
			{
				return;
			}
			if (weaponEffect == null)
			{
				return;
			}

			weaponEffect.gameObject.SetActive(true);

			// Columns 1 and frameRowNum get two effects each and inner columns get three. With 5
			// columns that is 2+3+3+3+2 = 13, plus one more at the centre.
			for (int everyRow = 1; everyRow <= frameRowNum; everyRow++)
			{
				switch (everyRow)
				{
					case 1:
					case frameRowNum:
						// End columns sit half a spacing above and below the centre line. Inner
						// columns sit at -spacing, 0 and +spacing.
						CreateFrame(new Vector3(everyRow * frameSpacing, frameSpacing * 0.5f, 0));
						CreateFrame(new Vector3(everyRow * frameSpacing, -frameSpacing * 0.5f, 0));
						break;
					default:
						CreateFrame(new Vector3(everyRow * frameSpacing, 0, 0));
						CreateFrame(new Vector3(everyRow * frameSpacing, frameSpacing, 0));
						CreateFrame(new Vector3(everyRow * frameSpacing, -frameSpacing, 0));
						break;
				}

			}

			//中间的
			CreateFrame(Vector3.zero);
		}
		/// <summary>
		/// 相对方位 一开始是左边来判断的，
		/// </summary>
		/// <param name="relativePosition"></param>
		void CreateFrame(Vector3 relativePosition)
		{
			GameObject curGameObj = ddSystem.effectsMgr.getEffectByName(groundFrameEffectName);

			// If the effects manager returns null, that cell is skipped. Otherwise the position is
			// startPosition plus getDir() times the whole offset, so a facing of -1 mirrors y as
			// well as x.
			if (curGameObj)
			{
				DamageInfoSettingFrame(curGameObj);
				//设置的是相对于英雄的坐标
				curGameObj.transform.position = startPosition + OwnerHero.getDir() * relativePosition;
			}
		}


		/// <summary>
		/// Damages the info setting frame. 设置帧的伤害值
		/// </summary>
		/// <param name="frameEffect">Frame effect.</param>
		void DamageInfoSettingFrame(GameObject frameEffect)
		{
            Creature owner = OwnerHero.GetComponent<Creature>();

			DamageInfo damageInfo = null;

			if (frameEffect.transform.Find("noumenon/damageObject") != null)
			{
				damageInfo = frameEffect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			}

			//设置伤害值
			damageInfo.damage = frameDamage;
			damageInfo.hard_value = 0;
			damageInfo.tag = "mDamage_collider";
			damageInfo.creature = OwnerHero.transform;
			damageInfo.atk_dir = ActionInfo.AttackDir.Both;
			// The burn debuff is built from the same frameDamage. For example, attack 55 with
			// factor 0.1 gives 5.
			damageInfo.debuff_obj = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Burned, frameDamage);
        }

		/// <summary>
		/// 目前只研究人物模型上自带的武器，不带手动添加其余的武器部分，
		/// 没有考虑到多个武器同时的情况，Owner 为当前施放此技能的本身
		/// </summary>
		/// <returns>The effects.</returns>
		/// <param name="objPath">Object.</param>
		Transform FindEffectTransform(string objPath, string effectPath)
		{
			// Finds the WeaponImbue among the children of the weapon node, then looks up the
			// effect under that component. A missing step at any point returns null.
			WeaponImbue weaponReff = null;
			if (OwnerHero.transform.Find(objPath) != null)
			{
				 weaponReff = OwnerHero.transform.Find(objPath).GetComponentInChildren<WeaponImbue>();
			}

			if (weaponReff == null)
			{
				return null;
			}

			return weaponReff.transform.Find(effectPath);

		}
	}
}
