/*
 * Boosts the owner hero's next attack_num attacks while the same weapon stays equipped. It
 * observes CharacterDoActionEndSub. On each CharacterDoActionEnd for the owner, it scales the
 * owner's damageObject damage, sets its critical value, hides one bullet icon and counts down.
 * Update keeps the object under the hero, follows the hero's vertical body offset, and ends the
 * skill when the count reaches zero or the weapon changes. Only one Skill_Reload per parent is
 * kept, and the master client destroys it after 15 seconds in any case.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{

    /// <summary>
    /// 装弹
    /// </summary>
    public class Skill_Reload : ExtraObjInNet, Observer
    {
        //攻击次数
        public int attack_num;

        //攻击伤害的系数
        public float atk_damage_factor;

        //攻击伤害暴击率
        public int atk_critical_percent;

        public GameObject bullet_1;

        public GameObject bullet_2;

        public GameObject bullet_3;

        public GameObject bullet_4;

        public GameObject bullet_5;

        //是否结束
        private bool isOver;

        //记录英雄
        private HeroBase hero;

        private Equipment hero_weapon;

        //攻击计时
        private int attack_timer;

        /// <summary>
        /// Starting local y of the noumenon; Update adds the hero's height offset to this value.
        /// </summary>
        private float m_origin_height;

        protected override void Start()
        {
            base.Start();
            m_origin_height = transform.Find("noumenon").localPosition.y;
            if (PhotonNetwork.isMasterClient)
            {
                // Only the master client schedules the 15-second removal.
                StartCoroutine(DestroyDelayLong());
            }
        }

        private IEnumerator DestroyDelayLong()
        {
            yield return new WaitForSeconds(15f);
            Destroy(gameObject);
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            //监听英雄攻击信号
            CharacterDoActionEndSub.GetInstance().addObserver(this);

            hero = owner_net.GetComponent<HeroBase>();
            hero_weapon = hero.Weapon;
            //先射击
            attack_timer = attack_num;
            Vector3 pos = owner_net.transform.position;
            //将位置下沉，防止挡在人前面
            pos.y -= 0.01f;
            transform.position = pos;

            //此技能方向保持一直，防止发生变化
            changeDir(1);

            DeleteOtherReload();
        }

        /// <summary>
        /// 删除其他装弹技能
        /// </summary>
        private void DeleteOtherReload()
        {
            // All but the last Skill_Reload found under the parent are destroyed, and that can
            // include this one.
            Skill_Reload[] skill_Reload = transform.parent.GetComponentsInChildren<Skill_Reload>();
            if (skill_Reload.Length <= 1)
            {
                return;
            }
            for (int i = 0; i < skill_Reload.Length - 1; ++i)
            {
                Destroy(skill_Reload[i].gameObject);
            }
        }

        protected override void DestroyObj()
        {
            base.DestroyObj();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing here stops the subject from notifying a destroyed object.
            ClearSelfFromSub();
        }

        //从观察者列表中清除
        public void ClearSelfFromSub()
        {
            //解除订阅
            CharacterDoActionEndSub.GetInstance().removeObserver(this);
        }

        protected override void Update()
        {
            if (hero == null)
            {
                return;
            }
            //技能失效
            if (hero_weapon != hero.Weapon)
            {
                Destroy(this.gameObject);
                return;
            }

            base.Update();
            if (!IsInitOver)
            {
                return;
            }
            if (owner_net != null)
            {
                //位置保持一致
                Vector3 pos = owner_net.transform.position;
                pos.y -= 0.01f;
                transform.position = pos;
            }

            // For example, noumenon y 1.5 with BodyHeight 1 gives 0.5, which raises the icons by
            // that much above their starting height.
            float diff_height = hero.NoumenonTransform.localPosition.y - hero.BodyHeight;
            var pos_noumenon = transform.Find("noumenon").localPosition;
            pos_noumenon.y = m_origin_height + diff_height;
            transform.Find("noumenon").localPosition = pos_noumenon;

            if (isOver)
            {
                return;
            }
            if (hero_weapon == null)
            {
                isOver = true;
                destroy_timer = 1f;
            }
            else
            {
                if (hero_weapon != hero.Weapon)
                {
                    isOver = true;
                    destroy_timer = 1f;
                }
            }
            // After the last counted attack, the object lingers for one second and then is
            // removed.
            if (attack_timer <= 0)
            {
                isOver = true;
                destroy_timer = 1f;
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            if (isOver)
            {
                return;
            }
            if (owner_net == null)
            {
                return;
            }
            if (obEvent.type == ObEventType.CharacterDoActionEnd)
            {
                Transform obj = (Transform)obEvent.obj;
                // Events are matched by the transform's name, not by reference.
                if (obj != null && obj.name.Equals(owner_net.transform.name))
                {
                    DamageInfo di = owner_net.transform.Find("noumenon/damageObject")
                                .GetComponent<DamageInfo>();
                    // This multiplies the current damage and truncates the result; 100 with a
                    // factor of 1.5 becomes 150.
                    di.damage = (int)(di.damage * atk_damage_factor);
                    di.critical = atk_critical_percent;

                    // Icons are hidden by the count left: at 5 bullet_5 goes first, down to
                    // bullet_1 at 1. Counts above 5 hide nothing.
                    if (attack_timer == 5 && bullet_5 != null)
                    {
                        bullet_5.SetActive(false);
                    }
                    else if (attack_timer == 4 && bullet_4 != null)
                    {
                        bullet_4.SetActive(false);
                    }
                    else if (attack_timer == 3 && bullet_3 != null)
                    {
                        bullet_3.SetActive(false);
                    }
                    else if (attack_timer == 2 && bullet_2 != null)
                    {
                        bullet_2.SetActive(false);
                    }
                    else if (attack_timer == 1 && bullet_1 != null)
                    {
                        bullet_1.SetActive(false);
                    }
                    // When this reaches 0, Update ends the skill on its next run.
                    attack_timer--;
                }
            }
        }
    }
}
