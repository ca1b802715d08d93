/*
 * Gives the owning hero a timed flight. On init it attaches a wing animation object to the hero's
 * noumenon, starts flight for fly_time, and schedules the wings to close and be removed;
 * destroy_timer is set to fly_time + 1. Update stops that coroutine and removes the wings early if
 * the hero dies or falls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solvenex;
using static Solvenex.Debuff;




namespace Solvenex
{

    /// <summary>
    /// 技能：飞翔，图技巧术士【年年】
    /// </summary>
    public class Skill_Fly : ExtraObjInNet
    {

        /// <summary>
        /// 翅膀贴图预制体
        /// </summary>
        public GameObject wings_obj_preafb;


        /// <summary>
        /// 飞翔时间
        /// </summary>
        public float fly_time;



        public Skill_Fly()
        {

        }



        Animator wings_anim;


        /// <summary>
        /// 实例化额外网络同步物体
        /// 注：更加灵活，可以基于extra_obj实现其他功能
        /// 此处由于延迟问题，instance功能全在主机上单独实现
        /// </summary>
        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            // The wings and the flight are only set up when both owner_net and OwnerHero exist,
            // but destroy_timer is set either way.
            if (owner_net != null && OwnerHero != null)
            {
                //创建翅膀贴图
                GameObject wingObj = GameObject.Instantiate(wings_obj_preafb);
                wingObj.transform.parent = OwnerHero.NoumenonTransform;
                wingObj.transform.localPosition = new Vector3(-0.31f, -0.31f, 0);
                wingObj.GetComponent<Entity>().changeDir(1);

                wings_anim = wingObj.GetComponent<Animator>();
                wings_anim.gameObject.SetActive(true);
                wings_anim.Play("openWing");

                //让玩家开始飞翔
                OwnerHero.hadUsedSkill();
                OwnerHero.StartFly(fly_time);

                // The wing removal is tied to fly_time here, not to the hero's flight state.
                StartCoroutine(DestoryWings());
            }

            destroy_timer = this.fly_time + 1;
        }



        protected override void Update()

        {
            base.Update();
            if (OwnerHero == null)
            {
                return;
            }

            if (OwnerHero.IsDie || OwnerHero.IsFellDown)
            {
                StopAllCoroutines();
                if (wings_anim != null)
                {
                    Destroy(wings_anim.gameObject);
                }
            }
        }


        /// <summary>
        /// 销毁翅膀
        /// </summary>
        IEnumerator DestoryWings()
        {
            // The wings close after fly_time and are destroyed 0.5 s later, so with fly_time 3
            // they are gone 3.5 s after init. The null checks cover Update having destroyed them
            // first.
            yield return new WaitForSeconds(this.fly_time);

            if (wings_anim != null)
            {
                wings_anim.CrossFade("closeWing", 0.1f);
            }
            yield return new WaitForSeconds(0.5f);

            if (wings_anim != null)
            {
                Destroy(wings_anim.gameObject);
            }
        }

    }
}
